/*
 * Enforces a single running instance. The filter's constructor takes the named mutex and, if
 * another instance already holds it, posts a private message to the first thread of every process
 * with this executable's name and then exits. PreFilterMessage answers that message by showing the
 * bed form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace MousePlus
{
    partial class Pet
    {
        public class MsgFilter : IMessageFilter
        {
            public static uint Msg = 33008;
            public MsgFilter()
            {
                Pet.MutexLoad();
                if (!Pet.Flag)
                {
                    var processes = Process.GetProcessesByName(System.IO.Path.GetFileName(Application.ExecutablePath).Replace(".exe", ""));
                    foreach (var process in processes)
                    {
                        API.PostThreadMessage(process.Threads[0].Id, Msg, IntPtr.Zero, IntPtr.Zero);
                    }
                    Environment.Exit(Environment.ExitCode);
                }
            }
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == Msg)
                {
                    Pet.ShowForm(Pet.BedForm);
                    // Returning true consumes the message, so it is not dispatched any further.
                    return true;
                }
                return false;
            }
        }
    }
}
