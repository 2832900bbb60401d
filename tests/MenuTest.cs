/*
 * Drives the layout menu the way a user would: synthetic mouse messages through App.Mouse, hotkey
 * messages, key presses and jump calls. Each test then checks whether Pet.LayoutForm is visible,
 * compares its box titles with Lay.GetLayout for a process, and checks the calls recorded in
 * App.Log. App.Mouse returns true when the hook swallows a message and false when the message
 * passes on. App.Mark taken before an action makes App.Log(mark) show only the calls made after
 * it. The constructor and Dispose reset the shared menu and config, so the tests do not depend on
 * the order they run in.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MousePlus.Controls;
using Xunit;

namespace MousePlus.Tests
{
    /// <summary>
    /// Putting every test class in the "App" collection makes xUnit run them one after another, so
    /// they can share the single running app and its profile.
    /// </summary>
    [Collection("App")]
    public class MenuTest : IDisposable
    {
        const int Move = 0x200, RightDown = 0x204, RightUp = 0x205, MiddleDown = 0x207, MiddleUp = 0x208;
        /// <summary>
        /// The recorded keybd_event lines expected when the 复制 box's action runs: both keys go
        /// down, then come back up in reverse order, and flag 2 marks a release.
        /// </summary>
        const string CopyKeys = "keybd_event 17 0 0\nkeybd_event 67 0 0\nkeybd_event 67 0 2\nkeybd_event 17 0 2";
        /// <summary>
        /// Gestures start here, and drag distances are measured from this point.
        /// </summary>
        static readonly Point Start = new Point(640, 500);

        /// <summary>
        /// Presses a real key so that a modifier is held down when the next right press reaches the
        /// hook.
        /// </summary>
        [DllImport("user32.dll")]
        static extern void keybd_event(byte vk, byte scan, uint flags, UIntPtr extra);

        /// <summary>
        /// Hides the menu so every test starts with it closed, even if an earlier test left it
        /// open.
        /// </summary>
        public MenuTest()
        {
            App.Ui(() => Pet.LayoutForm.Hide());
        }

        /// <summary>
        /// A replayed click takes the hook off and puts it back once the replay is done.
        /// </summary>
        public void Dispose()
        {
            Lay.Base.Config.StateRight = (int)Pet.StateRights.Script;
            Lay.Base.Config.StateMiddle = (int)Pet.StateMiddles.Default;
            App.Ui(() => Pet.LayoutForm.Hide());
            // Waits until the last hook install in the log comes after the last unhook, so a right
            // click still being replayed can finish before the next test sends mouse input.
            Assert.True(App.Wait(() => App.Log().LastIndexOf("SetWindowsHookExW") > App.Log().LastIndexOf("UnhookWindowsHookEx")));
        }

        /// <summary>
        /// Form state is read on the UI thread through App.Ui, because the forms belong to that
        /// thread.
        /// </summary>
        static bool Shown => App.Ui(() => Pet.LayoutForm.Visible);

        /// <summary>
        /// The titles are sorted so the check against Layout does not depend on the order of the
        /// boxes.
        /// </summary>
        static string[] Titles => App.Ui(() => Pet.LayoutForm.GetUserBed().Controls.Cast<CellBox>().Select(x => x.Title).OrderBy(x => x).ToArray());

        static CellBox Box(string title) => App.Ui(() => App.Find<CellBox>(Pet.LayoutForm, x => x.Title == title));

        /// <summary>
        /// Expected titles come from the stored layout rows of the process and are sorted the same
        /// way as Titles.
        /// </summary>
        static string[] Layout(string process) => Lay.GetLayout(Lay.GetProcessID(process)).Select(x => x.FK_Title).OrderBy(x => x).ToArray();

        /// <summary>
        /// A process of the window table (notepad.exe) with a layout of its own.
        /// </summary>
        static void NotepadLayout()
        {
            // The guard lets several tests call this without adding the notepad.exe process (ID 7)
            // and its single layout row (ID 8, action 12) twice to the shared profile.
            if (Lay.GetProcessID("notepad.exe") != 0) return;
            Lay.Base.ListProcess.Add(new ClassProcess() { Process = "notepad.exe", ID = 7 });
            Lay.Base.ListLayout.Add(new ClassLayout() { ID = 8, ProcessID = 7, ActionID = 12, Location = new Point(10, 10) });
        }

        [Fact]
        public void RightDragOpensTheMenuAndReleaseOverABoxRunsItsAction()
        {
            // The press is swallowed. A move of 5 px on each axis is still too small to open the
            // menu, while a move to 20 px right of Start opens it with the mouseplus.exe layout.
            Assert.True(App.Mouse(RightDown, Start));
            App.Mouse(Move, new Point(645, 505));
            Assert.False(Shown);
            App.Mouse(Move, new Point(660, 500));
            Assert.True(Shown);
            Assert.Equal(Layout("mouseplus.exe"), Titles);
            var box = Box("复制");
            // The cursor is placed 10 px inside the box, and the wait lasts until hover selection
            // has set Pet.SelectActionID to that box's action, so the release runs this box.
            App.Ui(() => Cursor.Position = box.PointToScreen(new Point(10, 10)));
            Assert.True(App.Wait(() => Pet.SelectActionID == box.ActionID));
            var mark = App.Mark();
            Assert.True(App.Mouse(RightUp, Cursor.Position));
            Assert.False(Shown);
            Assert.True(App.Wait(() => App.Log(mark).Contains(CopyKeys)));
        }

        [Fact]
        public void RightClickWithoutDragIsReplayedAndModifiersOrStateZeroLetItThrough()
        {
            // A press and release at the same point are not a drag. The regex requires the hook to
            // come off, mouse_event 24 to be sent, and hook type 14 to be set again, in that
            // order.
            var mark = App.Mark();
            Assert.True(App.Mouse(RightDown, Start));
            Assert.True(App.Mouse(RightUp, Start));
            Assert.True(App.Wait(() => App.Log(mark).Contains("SetWindowsHookExW")));
            Assert.Matches("UnhookWindowsHookEx .*\n(.*\n)*mouse_event 24 0 0 0\n(.*\n)*SetWindowsHookExW 14", App.Log(mark));
            Assert.False(Shown);

            // With the key held, the press passes through. The key is released before the up, and
            // the up also passes because no press was taken.
            keybd_event(17, 0, 0, UIntPtr.Zero);
            Assert.False(App.Mouse(RightDown, Start));
            keybd_event(17, 0, 2, UIntPtr.Zero);
            Assert.False(App.Mouse(RightUp, Start));

            // StateRight 0 turns the right-button gesture off, so even a long drag passes through
            // and opens nothing.
            Lay.Base.Config.StateRight = 0;
            Assert.False(App.Mouse(RightDown, Start));
            Assert.False(App.Mouse(Move, new Point(700, 600)));
            Assert.False(App.Mouse(RightUp, Start));
            Assert.False(Shown);
        }

        [Fact]
        public void StateOneShowsTheLayoutOfTheProcessUnderTheCursor()
        {
            NotepadLayout();
            // StateRight 1 picks the layout from the process under the cursor; the assertion
            // expects notepad.exe's window at (700, 560).
            Lay.Base.Config.StateRight = 1;
            App.Mouse(RightDown, Start);
            App.Mouse(Move, new Point(700, 560));
            Assert.Equal(Layout("notepad.exe"), Titles);
            // The release ends the gesture so no press is still pending for the next test.
            App.Mouse(RightUp, new Point(700, 560));
        }

        [Fact]
        public void MiddleClickTogglesTheMenuWithTheActiveProcessLayout()
        {
            NotepadLayout();
            // With StateMiddle at its default, a middle click opens the menu with the active
            // process's layout and a second click closes it. StateMiddle 0 lets both halves pass
            // through.
            Assert.True(App.Mouse(MiddleDown, Start));
            Assert.True(App.Mouse(MiddleUp, Start));
            Assert.True(Shown);
            Assert.Equal(Layout("notepad.exe"), Titles);
            Assert.True(App.Mouse(MiddleDown, Start));
            Assert.True(App.Mouse(MiddleUp, Start));
            Assert.False(Shown);

            Lay.Base.Config.StateMiddle = 0;
            Assert.False(App.Mouse(MiddleDown, Start));
            Assert.False(App.Mouse(MiddleUp, Start));
            Assert.False(Shown);
        }

        [Fact]
        public void HotkeysOpenTheDefaultAndTheForegroundProcessLayoutsAtTheCursor()
        {
            NotepadLayout();
            Tool.SetActiveWindow((IntPtr)65552);
            // WndProc is protected, so it is called through reflection. Ids 200 and 100 are the
            // hotkey ids registered at start, which StartTest checks.
            var wndProc = typeof(FormLayout).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (var (id, process) in new[] { (200, "mouseplus.exe"), (100, "notepad.exe") })
            {
                App.Ui(() =>
                {
                    Cursor.Position = Start;
                    wndProc.Invoke(Pet.LayoutForm, new object[] { Message.Create(Pet.LayoutForm.Handle, 0x0312, (IntPtr)id, IntPtr.Zero) });
                });
                Assert.True(Shown);
                Assert.Equal(Layout(process), Titles);
            }
            // The menu is centred on the cursor: Left + Width/2 and Top + Height/2 must equal
            // Start.
            Assert.Equal(Start, App.Ui(() => new Point(Pet.LayoutForm.Left + Pet.LayoutForm.Width / 2, Pet.LayoutForm.Top + Pet.LayoutForm.Height / 2)));
        }

        [Fact]
        public void InTheMenuALetterOrAClickRunsABoxAndEscapeCloses()
        {
            App.Ui(() => Pet.Jump("mouseplus.exe"));
            var mark = App.Mark();
            // Pressing C while the menu is open closes it and runs the box whose action logs
            // CopyKeys.
            App.Ui(() => App.Raise(Pet.LayoutForm, "OnKeyDown", new KeyEventArgs(Keys.C)));
            Assert.False(Shown);
            Assert.True(App.Wait(() => App.Log(mark).Contains(CopyKeys)));

            App.Ui(() => Pet.Jump("mouseplus.exe"));
            mark = App.Mark();
            App.Ui(() => App.Click(Box("复制")));
            Assert.True(App.Wait(() => App.Log(mark).Contains(CopyKeys)));

            App.Ui(() => Pet.Jump("mouseplus.exe"));
            App.Ui(() => App.Raise(Pet.LayoutForm, "OnKeyDown", new KeyEventArgs(Keys.Escape)));
            Assert.False(Shown);
        }

        [Fact]
        public void JumpOpensTheNamedProcessLayoutAsANewPage()
        {
            NotepadLayout();
            // BaseRun finds its target from a "type,method" string, here Pet.Jump, and passes the
            // process name as the argument.
            Pet.BaseRun("MousePlus.Pet,Jump", "notepad.exe");
            Assert.True(Shown);
            Assert.Equal(Layout("notepad.exe"), Titles);
        }

        [Fact]
        public void ProcessListedWithoutLayoutLetsTheGestureThrough()
        {
            // Process "sh" (ID 9) has no layout rows. Gestures over its window at (5, 5) therefore
            // pass through, while a press at Start is still swallowed.
            Lay.Base.ListProcess.Add(new ClassProcess() { Process = "sh", ID = 9 });
            try
            {
                Assert.False(App.Mouse(RightDown, new Point(5, 5)));
                Assert.False(App.Mouse(MiddleDown, new Point(5, 5)));
                Assert.True(App.Mouse(RightDown, Start));
            }
            finally
            {
                // Removes the process row and releases the right button, so the profile and the
                // hook are back in their usual state whatever the result.
                Lay.Base.ListProcess.RemoveAll(x => x.ID == 9);
                App.Mouse(RightUp, Start);
            }
        }

        [Fact]
        public void MenuBoxesStayOnTheScreenNearItsEdges()
        {
            var screen = Screen.PrimaryScreen.Bounds;
            // One corner is 2 px inside the bottom-right edge and the other is at the top-left.
            // Every box rectangle, in screen coordinates, must fit inside the primary screen.
            foreach (var corner in new[] { new Point(screen.Right - 2, screen.Bottom - 2), new Point(1, 1) })
            {
                App.Mouse(MiddleDown, corner);
                App.Mouse(MiddleUp, corner);
                Assert.All(App.Ui(() => Pet.LayoutForm.GetUserBed().Controls.Cast<Control>().Select(x => x.RectangleToScreen(x.ClientRectangle)).ToList()),
                    box => Assert.True(screen.Contains(box), box + " off " + screen));
                App.Ui(() => Pet.LayoutForm.Hide());
            }
        }
    }
}
