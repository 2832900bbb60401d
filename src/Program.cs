using System;
using System.Windows.Forms;

namespace MousePlus
{
    static class Program
    {
        /// <summary>
        /// The tray program: one instance, the profile, the three forms, the tray icon, the mouse
        /// hook and the hotkeys, then the message loop without a main form.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.AddMessageFilter(new Pet.MsgFilter());
            Lay.ProfileReload(args);
            Pet.LayoutForm = new FormLayout();
            Pet.BedForm = new FormBed();
            Pet.SpeedForm = new FormSpeed();
            Pet.NotifyLoad();
            Pet.MouseHook();
            Lay.ProfileUse();
            if (Lay.BoolHelp)
            {
                Lay.ShowHelp();
            }
            if (!Pet.StateStartup)
            {
                Pet.ShowForm(Pet.BedForm);
            }
            Application.Run();
        }
    }
}
