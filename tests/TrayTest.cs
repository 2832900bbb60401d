/*
 * Checks the tray-driven features: the tray icon's clicks, the disable switch with its hook and
 * hotkeys, the speed window, the colour picker, screen pins, hiding a window to the tray, alerts
 * and tips shown from any thread, and the message filter for a second launch. Every form is read
 * or driven on the UI thread through App.Ui. Event handlers are reached through App.Raise because
 * no real input is sent.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using MousePlus.Controls;
using MousePlus.Script;
using Xunit;

namespace MousePlus.Tests
{
    [Collection("App")]
    public class TrayTest
    {
        static int Count<T>() => App.Ui(() => Application.OpenForms.OfType<T>().Count());

        [Fact]
        public void TrayLeftClickOpensTheEditorAndRightClickOneMenuAboveTheCursor()
        {
            App.Ui(() => Pet.BedForm.Hide());
            // A left button up on the tray icon shows the editor. Two right clicks still leave
            // only one FormFit open.
            App.Ui(() => App.Raise(Pet.Notify, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            Assert.True(App.Ui(() => Pet.BedForm.Visible));
            App.Ui(() => Cursor.Position = new Point(600, 900));
            App.Ui(() => App.RightClick(Pet.Notify));
            App.Ui(() => App.RightClick(Pet.Notify));
            Assert.Equal(1, Count<FormFit>());
            var fit = App.Open<FormFit>();
            // FormFit is centred horizontally on the cursor with its bottom edge at the cursor: x
            // = 600 - Width/2, y = 900 - Height.
            Assert.Equal(new Point(600 - fit.Width / 2, 900 - fit.Height), App.Ui(() => fit.Location));
            App.Ui(() => fit.Hide());
        }

        [Fact]
        public void DisableTakesOffTheHookAndBothHotkeysAndEnablePutsThemBack()
        {
            var handle = App.Ui(() => Pet.LayoutForm.Handle.ToInt64());
            var mark = App.Mark();
            // DisableChange is a toggle. The first call unhooks and unregisters ids 200 and 100 in
            // that order; the second puts the hook back, then registers both ids again.
            App.Ui(() => Pet.DisableChange());
            Assert.True(Pet.StateDisable);
            Assert.Matches("UnhookWindowsHookEx .*\nUnregisterHotKey " + handle + " 200\nUnregisterHotKey " + handle + " 100", App.Log(mark));
            mark = App.Mark();
            App.Ui(() => Pet.DisableChange());
            Assert.False(Pet.StateDisable);
            Assert.Matches("SetWindowsHookExW 14 (.*\n)*RegisterHotKey " + handle + " 200 (.*\n)*RegisterHotKey " + handle + " 100 ", App.Log(mark));
        }

        [Fact]
        public void SpeedWindowShowsBothSpeedsAndKeepsItsPlaceWhenMoved()
        {
            App.Ui(() => Pet.SpeedLoad());
            var labels = App.Ui(() => Pet.SpeedForm.Controls.Cast<Label>().ToList());
            // Both labels must show a speed ending in K/s or M/s within 2500 ms.
            Assert.True(App.Wait(() => App.Ui(() => labels.All(x => x.Text.EndsWith("K/s") || x.Text.EndsWith("M/s"))), 2500));
            App.Ui(() =>
            {
                // Simulates a drag of 40 px across and 30 px down by moving the cursor and raising
                // the down, move and up handlers in that order.
                Cursor.Position = new Point(Pet.SpeedForm.Left + 5, Pet.SpeedForm.Top + 5);
                App.Raise(Pet.SpeedForm, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Cursor.Position = new Point(Cursor.Position.X + 40, Cursor.Position.Y + 30);
                App.Raise(Pet.SpeedForm, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 45, 35, 0));
                App.Raise(Pet.SpeedForm, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 45, 35, 0));
            });
            // After the drag, the new location is in the config and written to the profile file.
            Assert.Equal(App.Ui(() => Pet.SpeedForm.Location), Lay.Base.Config.SpeedLocation);
            Assert.Contains("\"SpeedLocation\":{\"x\":" + Lay.Base.Config.SpeedLocation.X, System.IO.File.ReadAllText(App.Profile));
            // SpeedLoad toggles the window, so this second call hides it.
            App.Ui(() => Pet.SpeedLoad());
            Assert.False(App.Ui(() => Pet.SpeedForm.Visible));
        }

        [Fact]
        public void ColourPickerShowsTheColourUnderTheCursorOnceAndCopiesItsCode()
        {
            App.Ui(() => Cursor.Position = new Point(1, 1));
            App.Ui(() => Pet.HoverColor());
            // Calling HoverColor a second time does not open another picker.
            App.Ui(() => Pet.HoverColor());
            Assert.Equal(1, Count<FormColor>());
            var form = App.Open<FormColor>();
            var code = App.Field<Label>(form, "code");
            // The code is a "#" followed by six characters, seven in all.
            Assert.True(App.Wait(() => App.Ui(() => code.Text.StartsWith("#") && code.Text.Length == 7)));
            App.Ui(() => App.Click(App.Field<CellBox>(form, "copy")));
            Assert.Equal(App.Ui(() => code.Text), API.GetText(13));
            App.Ui(() => form.Close());
        }

        [Fact]
        public void ScreenPinBecomesAShadowOnTopThatIsShownAgain()
        {
            App.Ui(() => Pet.HoverImage());
            var screen = App.Open<FormScreen>();
            Assert.NotNull(screen);
            // Pinning an area replaces FormScreen with a top-most FormShadow of exactly that
            // rectangle.
            App.Ui(() => screen.Pin(new Rectangle(10, 20, 30, 40)));
            var shadow = App.Open<FormShadow>();
            Assert.Equal((new Rectangle(10, 20, 30, 40), true), App.Ui(() => (shadow.Bounds, shadow.TopMost)));
            Assert.Equal(0, Count<FormScreen>());
            App.Ui(() => shadow.Hide());
            // When the shadow is hidden, HoverImage shows it again instead of opening a new
            // FormScreen, and a right click closes it.
            App.Ui(() => Pet.HoverImage());
            Assert.True(App.Ui(() => shadow.Visible));
            Assert.Equal(0, Count<FormScreen>());
            App.Ui(() => App.RightClick(shadow));
            Assert.Equal(0, Count<FormShadow>());
        }

        [Fact]
        public void HideToTrayHidesTheForegroundWindowUntilItsIconIsClicked()
        {
            var window = (IntPtr)65554;
            Tool.SetActiveWindow(window);
            // HideToTray hides the foreground window and adds a NotifyIcon. The icon's Tag holds
            // the window handle and its Text holds the window's title.
            App.Ui(() => Pet.HideToTray());
            Assert.False(Tool.IsWindowVisible(window));
            // Without a tray under Xvfb the icon's window is reached through Mono's window table.
            var windows = (System.Collections.Hashtable)typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd").GetField("windows", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var icon = App.Ui(() => windows.Keys.Cast<IntPtr>().Select(Control.FromHandle).Where(x => x?.GetType().Name == "NotifyIconWindow")
                .Select(x => App.Field<NotifyIcon>(x, "owner")).First(x => Equals(x.Tag, window)));
            Assert.Equal("新标签页", icon.Text);
            // Clicking the icon shows the window again and makes it the foreground window.
            App.Ui(() => App.Raise(icon, "OnClick", EventArgs.Empty));
            Assert.True(Tool.IsWindowVisible(window));
            Assert.Equal(window, Tool.GetForegroundWindow());
        }

        [Fact]
        public async Task AlertAndTipShowTextHandedOverFromAnyThread()
        {
            // The calls come from thread-pool threads, yet the alert and the tip appear with the
            // text they were given.
            await Task.Run(() => Pet.Alert("来自线程"));
            await Task.Run(() => Tip.ShowWarning("注意"));
            Assert.True(App.Tipped("注意"));
            var alert = App.Open<FormAlert>();
            Assert.Equal("来自线程", alert.Data);
            // Clicking 确定 disposes the alert.
            App.Ui(() => App.Click(App.Find<CellBox>(alert, x => x.Title == "确定")));
            Assert.True(App.Ui(() => alert.IsDisposed));
        }

        [Fact]
        public void SecondLaunchMessageBringsTheEditorForwardAndOthersPass()
        {
            // The filter is created without running its constructor, so only PreFilterMessage is
            // exercised.
            var filter = (Pet.MsgFilter)FormatterServices.GetUninitializedObject(typeof(Pet.MsgFilter));
            App.Ui(() => Pet.BedForm.Hide());
            var message = Message.Create(IntPtr.Zero, 33008, IntPtr.Zero, IntPtr.Zero);
            // Message 33008 is taken by the filter, which returns true and shows the editor. Any
            // other message, such as 33009, gets false and passes on.
            Assert.True(App.Ui(() => filter.PreFilterMessage(ref message)));
            Assert.True(App.Ui(() => Pet.BedForm.Visible));
            message.Msg = 33009;
            Assert.False(App.Ui(() => filter.PreFilterMessage(ref message)));
        }
    }
}
