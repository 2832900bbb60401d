using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MousePlus.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppStart>
    {
    }

    /// <summary>
    /// Starts the program once, through its entry point on a UI thread of its own, where no
    /// profile exists yet, before any test's code is compiled: Mono builds Pet's statics (its
    /// tray icon, and with it Windows Forms' context) on the thread that compiles the first
    /// method using them, which must be the UI thread.
    /// </summary>
    public class AppStart
    {
        public AppStart()
        {
            Environment.SetEnvironmentVariable("WIN32_STUB_LOG", App.Record);
            Environment.SetEnvironmentVariable("WIN32_STUB_WINDOWS",
                "65552|Notepad|记事本|/usr/bin/notepad.exe|4242|1|0|255|100,100,1280,1024;" +
                "65553|Shell_TrayWnd||/usr/bin/explorer.exe|4|1|0|255|0,1000,1280,1024;" +
                "65554|Chrome_WidgetWin_1|新标签页|/bin/sh|77|1|0|255|0,0,10,10;" +
                "65555|Dialog|对话框|/bin/ls|88|1|0|255|0,0,5,5");
            File.Delete(App.Profile);
            // The test host's folder is not the program's: the profile goes beside the test build.
            var profile = App.Profile;
            var thread = new Thread(() =>
            {
                typeof(Lay).GetField("ProfilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, profile);
                typeof(Pet).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            App.Wait(() => File.Exists(profile), 20000);
            App.Started();
        }
    }

    /// <summary>
    /// The Windows stand-in records each call in Record.
    /// </summary>
    static class App
    {
        public static readonly string Record = Path.GetTempFileName();
        public static readonly string Profile = Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "MousePlus.json");

        public static void Started() => Wait(() => Pet.BedForm != null && Ui(() => Pet.BedForm.Visible), 20000);

        public static void Ui(Action action) => Pet.LayoutForm.Invoke(action);

        public static T Ui<T>(Func<T> func) => (T)Pet.LayoutForm.Invoke(func);

        public static bool Wait(Func<bool> condition, int ms = 5000)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(50))
            {
                if (condition()) return true;
            }
            return condition();
        }

        /// <summary>
        /// What the stand-in recorded since mark (a length of the record taken before).
        /// </summary>
        public static string Log(long mark = 0) => File.ReadAllText(Record).Substring((int)mark);

        public static long Mark() => File.ReadAllText(Record).Length;

        [DllImport("user32.dll")]
        public static extern IntPtr StubMouse(int msg, int x, int y);

        /// <summary>
        /// Plays one mouse message at the point, with the cursor there, on the UI thread as the
        /// hook runs on Windows; true when the hook swallowed it.
        /// </summary>
        public static bool Mouse(int msg, Point point) => Ui(() =>
        {
            Cursor.Position = point;
            return StubMouse(msg, point.X, point.Y) != IntPtr.Zero;
        });

        /// <summary>
        /// Raises a control's protected On... event method, as a click or a mouse button does.
        /// </summary>
        public static void Raise(object target, string name, EventArgs e) =>
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });

        public static void Click(Control control) => Raise(control, "OnClick", EventArgs.Empty);

        public static void RightClick(object target) => Raise(target, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// The first control below root, depth first, that is a T and matches.
        /// </summary>
        public static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T found && match(found)) return found;
                var below = Find(child, match);
                if (below != null) return below;
            }
            return null;
        }

        public static bool Tipped(string text) => Wait(() => Ui(() => Application.OpenForms.OfType<Tip>().Any(x => Field<Label>(x, "label").Text == text)));

        public static T Open<T>() where T : Form => Ui(() => Application.OpenForms.OfType<T>().LastOrDefault());

        /// <summary>
        /// Starts what opens a modal FormAlert, then answers it with OK (or cancel).
        /// </summary>
        public static void Confirm(Action open, bool ok = true)
        {
            Pet.LayoutForm.BeginInvoke(open);
            Assert.True(Wait(() => Open<FormAlert>() != null));
            Ui(() => Click(Find<Controls.CellBox>(Open<FormAlert>(), x => x.Title == (ok ? "确定" : "取消"))));
            Wait(() => Open<FormAlert>() == null);
        }
    }
}
