/*
 * Holds the shared static state and helpers for the tool: the tray icon, the single-instance
 * mutex, default catalogues for each kind of script step, and the runners that execute those
 * steps. The mouse hook handlers in MouseHook decide whether a right or middle press is swallowed
 * and show LayoutForm near the cursor. On release they call Work, which takes the selected
 * action's rows from Lay.Base.ListScript, orders them by Index and hands them to RunScript.
 * RunScript runs on a worker task, so Alert and BaseRun marshal onto LayoutForm's thread;
 * LayoutForm must therefore exist with a handle first. LoadBox fills a script panel from the
 * stored rows, and SaveScript rewrites the rows from the panel's control order.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MousePlus
{
    partial class Pet
    {
        /// <summary>
        /// Row key of the action to run on the next Work call; 0 means none. Work resets it to 0
        /// before running, so one selection runs only once.
        /// </summary>
        static public long SelectActionID = 0;
        /// <summary>
        /// Written by CheckState: true only after a state value of 1 was checked, and cleared on
        /// every call.
        /// </summary>
        static public bool StateSelf = false;
        static public bool StateStartup = false;
        static public string ProcessName = "";
        /// <summary>
        /// Window under the cursor at the last right or middle press the hook handlers got past
        /// CheckState. It is recorded before the Avoid check.
        /// </summary>
        static public IntPtr FormHandle = IntPtr.Zero;
        static public Panel PanelBed = null;
        static public Color ColorBack = Color.SkyBlue;
        static public Color ColorBorder = Color.DeepSkyBlue;
        /// <summary>
        /// At its value of 5 it cancels the literal +5 in CureLocation. Any other value would move
        /// the clamped edge by the difference.
        /// </summary>
        static readonly int ScreenMargin = 5;

        #region 文件样式
        public class FileStyle
        {
            /// <summary>
            /// Extensions are lowercase with the leading dot, so callers must lowercase whatever
            /// they compare against them, as Import does.
            /// </summary>
            public const string Icon = ".ico";
            public const string Png = ".png";
            public const string Jpg = ".jpg";
            public const string Gif = ".gif";
            public const string Exe = ".exe";
            /// <summary>
            /// Builds the pattern part of a file dialog filter. For example, (".png", ".jpg") gives
            /// "*.png;*.jpg;" with a trailing semicolon, and no extensions give an empty string.
            /// </summary>
            public static string GetFilter(params string[] collection)
            {
                var data = "";
                foreach (var s in collection)
                {
                    data += "*" + s + ";";
                }
                return data;
            }
        }
        #endregion

        #region 通知图标
        /// <summary>
        /// The program's one tray icon. NotifyLoad wires its mouse handler and shows it, and
        /// DisableChange swaps its icon to reflect the enabled state.
        /// </summary>
        static public NotifyIcon Notify = new NotifyIcon();
        static public void NotifyLoad()
        {
            // A left release brings up the bed form; a right release opens or reuses a FormFit
            // just above the cursor.
            Pet.Notify.MouseUp += (object s, MouseEventArgs e) =>
            {
                switch (e.Button)
                {
                    case MouseButtons.Left:
                        ShowForm(Pet.BedForm);
                        break;
                    case MouseButtons.Right:
                        var left = 0;
                        // An open FormFit is reused and repositioned, and the return leaves the
                        // handler so a second one is never created.
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form is FormFit)
                            {
                                // Centers the form on the cursor but pins it to the screen's right
                                // side when the cursor is too close. On a 1920-wide screen with a
                                // 300-wide form and the cursor at X 1800, 1800 > 1620, so the
                                // centered 1650 is replaced by 1620.
                                left = Cursor.Position.X - form.Width / 2;
                                if (Cursor.Position.X > Screen.FromPoint(Cursor.Position).Bounds.Width - form.Width)
                                {
                                    left = Screen.FromPoint(Cursor.Position).Bounds.Width - form.Width;
                                }
                                form.TopMost = true;
                                form.Show();
                                form.Left = left;
                                // The form's bottom edge sits at the cursor, so it opens above it.
                                form.Top = Cursor.Position.Y - form.Height;
                                form.Activate();
                                return;
                            }
                        }
                        // A manual start position keeps the Left and Top assigned below, instead
                        // of letting the form pick its own placement on Show.
                        var fit = new FormFit() { StartPosition = FormStartPosition.Manual, TopMost = true };
                        left = Cursor.Position.X - fit.Width / 2;
                        if (Cursor.Position.X > Screen.FromPoint(Cursor.Position).Bounds.Width - fit.Width)
                        {
                            left = Screen.FromPoint(Cursor.Position).Bounds.Width - fit.Width;
                        }   
                        fit.Left = left;
                        fit.Top = Cursor.Position.Y - fit.Height;
                        fit.Show();
                        fit.Activate();
                        break;
                }
            };
            // The tooltip shows the Token constant, the same string that names the single-instance
            // mutex.
            Notify.Text = Token;
            Notify.Icon = Properties.Resources.MousePlus;
            Notify.Visible = true;
        }
        /// <summary>
        /// True while the hook is removed; only DisableChange flips it.
        /// </summary>
        static public bool StateDisable = false;
        /// <summary>
        /// Toggles the program between active and idle. Disabling removes the mouse hook and
        /// unregisters the hotkeys with IDs BaseID and SelfID from LayoutForm. Enabling reinstalls
        /// the hook and calls Lay.ProfileUse, and does not register those hotkeys here.
        /// </summary>
        static public void DisableChange()
        {
            if (Pet.StateDisable)
            {
                Pet.StateDisable = false;
                Notify.Icon = Properties.Resources.MousePlus;
                Hook.InstallMouseHook();
                Lay.ProfileUse();
            }
            else
            {
                Pet.StateDisable = true;
                Notify.Icon = Properties.Resources.Mouse;
                Hook.UnInstallMouseHook();
                API.UnregisterHotKey(LayoutForm.Handle, BaseID);
                API.UnregisterHotKey(LayoutForm.Handle, SelfID);
            }
        }
        #endregion

        #region 默认功能
        public const string Startup = "-s";
        /// <summary>
        /// Placeholder replaced with clipboard text, double quotes removed, in UrlRun, RunRun and
        /// Cmd steps of RunScript.
        /// </summary>
        public const string ClipboardName = "{剪切板}";
        public const string Name = "MousePlus";
        public const string Section = "mouseplus.exe";
        public const string Token = "mouseplus(author@mail.example)";
        public const string UrlHome = "https://git.example/owner/mouseplus";
        public const string UrlVersion = "https://git.example/owner/mouseplus/raw/master/version.md";
        /// <summary>
        /// Hotkey IDs that DisableChange unregisters from LayoutForm's handle.
        /// </summary>
        public const int SelfID = 100;
        public const int BaseID = 200;
        /// <summary>
        /// CRLF used to split multi-line step data into lines and to join clipboard texts.
        /// </summary>
        public const string LineFeed = "\r\n";
        #endregion

        #region 快捷集合
        /// <summary>
        /// Main popup shown near the cursor. Alert and BaseRun marshal work onto its thread, so it
        /// must be created before any script runs.
        /// </summary>
        static public FormLayout LayoutForm;
        static public FormBed BedForm;
        static public FormSpeed SpeedForm;
        /// <summary>
        /// Brings a form back even when it is hidden or minimized: it is made visible first, then
        /// restored if Tool.IsIconic reports it minimized, then activated.
        /// </summary>
        static public void ShowForm(Form form)
        {
            form.Visible = true;
            if (Tool.IsIconic(form.Handle))
            {
                Tool.ShowWindow(form.Handle, Tool.ShowWindow_Cmd.SW_RESTORE);
            }
            form.Activate();
        }
        /// <summary>
        /// Returns a 64×64 bitmap taken from an executable's icon or an image file. Returns null
        /// when the dialog is cancelled, the image cannot be loaded, or the extension matches none
        /// of the cases. The match ignores case.
        /// </summary>
        static public Bitmap Import()
        {
            // The filter offers one pattern group covering all five extensions:
            // "*.exe;*.ico;*.png;*.jpg;*.gif;".
            using (var dialog = new OpenFileDialog() { Filter = "支持类型|" + Pet.FileStyle.GetFilter(Pet.FileStyle.Exe, Pet.FileStyle.Icon, Pet.FileStyle.Png, Pet.FileStyle.Jpg, Pet.FileStyle.Gif) })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var FileName = dialog.FileName;
                    var Ext = Path.GetExtension(FileName);
                    switch (Ext.ToLower())
                    {
                        case Pet.FileStyle.Exe:
                            // Executables yield their icon at 64 pixels instead of being loaded as
                            // an image.
                            return Tool.GetIcon(FileName, 64);
                        case Pet.FileStyle.Icon:
                        case Pet.FileStyle.Png:
                        case Pet.FileStyle.Jpg:
                        case Pet.FileStyle.Gif:
                            // An image that does not load as a Bitmap falls through to the break
                            // and ends in null.
                            var result = Tool.GetImage(FileName) as Bitmap;
                            if (result != null)
                            {
                                return Tool.ResizeImage(result, 64, 64);
                            }
                            break;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Named with Token, so every copy of the program opens the same mutex. It is kept in a
        /// static field so it stays referenced after MutexLoad returns.
        /// </summary>
        static public Mutex MutexOnly;
        /// <summary>
        /// True only when this process created the mutex in MutexLoad; false means another instance
        /// already had it.
        /// </summary>
        static public bool Flag = false;
        static public void MutexLoad()
        {
            // Passing true for initiallyOwned requests ownership, and createdNew reports through
            // Flag whether the mutex was new.
            MutexOnly = new Mutex(true, Token, out Flag);
        }
        /// <summary>
        /// Close handler for forms that must survive a user close. The close button only hides the
        /// form, while closes for other reasons, such as application exit or system shutdown, go
        /// through.
        /// </summary>
        static public void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                (sender as Form).Hide();
            }
            else
            {
                e.Cancel = false;
            }
        }
        /// <summary>
        /// Shows a non-modal topmost alert on LayoutForm's thread, so worker tasks can call it;
        /// Invoke blocks the caller until the alert is shown. Height and width replace the form's
        /// size only when given, and the callback closes the alert.
        /// </summary>
        static public void Alert(string msg, string title = "提示", int? height = null, int? width = null)
        {
            LayoutForm.Invoke(new Action(delegate
            {
                var formAlert = new FormAlert
                {
                    Cancel = false,
                    Text = title,
                    Data = msg,
                    TopMost = true
                };
                if (height != null)
                {
                    formAlert.Height = (int)height;
                }
                if (width != null)
                {
                    formAlert.Width = (int)width;
                }
                formAlert.Callback += (state,form)=>
                {
                    form.Close();
                };
                formAlert.Show();
            }));
        }
        /// <summary>
        /// Hides the foreground window and gives it its own tray icon that restores the window on
        /// click.
        /// </summary>
        static public void HideToTray()
        {
            var handle = Tool.GetForegroundWindow();
            var name = Tool.GetClassName(handle);
            // The taskbar, tray overflow and the listed core window class are left alone, so shell
            // windows are not hidden.
            if (name== "Shell_TrayWnd" || name == "NotifyIconOverflowWindow" || name == "Windows.UI.Core.CoreWindow")
            {
                return;
            }
            var file = Tool.GetPathFromHandle(handle);
            // A window whose executable path cannot be found is skipped, because the tray icon is
            // extracted from that file.
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            Tool.ShowWindow(handle, Tool.ShowWindow_Cmd.SW_HIDE);
            // Each hidden window gets a separate NotifyIcon holding its handle in Tag. The icon is
            // hidden and disposed on its first click, so each hide allows one restore.
            var notify = new NotifyIcon() { Tag = handle };
            notify.Icon = Icon.ExtractAssociatedIcon(file);
            // The tooltip is the window title, read with a 64-character cap.
            notify.Text = Tool.GetWindowText(handle, 64);
            notify.Click += (s, e) =>
            {
                var h = (IntPtr)notify.Tag;
                Tool.ShowWindow(h, Tool.ShowWindow_Cmd.SW_RESTORE);
                Tool.SetActiveWindow(h);
                notify.Visible = false;
                notify.Dispose();
            };
            notify.Visible = true;
        }
        /// <summary>
        /// The old clipboard text is read before Ctrl+C, and the code waits 100 ms for the
        /// copy to land. The old and new text are then joined with a CRLF.
        /// </summary>
        static public void AppendCopyText()
        {
            // Runs on a worker task so the 100 ms wait does not stall the calling thread.
            Task.Run(new Action(() => {
                var oldText = API.GetText(13);
                Tool.KeysLoad(Keys.ControlKey, Keys.C);
                Thread.Sleep(100);
                var newText = API.GetText(13);
                API.SetText(oldText + Pet.LineFeed + newText);
            }));
        }
        #endregion

        #region 窗口
        /// <summary>
        /// Registers the window-operation names offered to the user. Each key must match a case in
        /// FormRunCore exactly, and the values are unused nulls. Dictionary.Add throws on a
        /// duplicate key, so the dictionary must not already hold these names.
        /// </summary>
        static public void FormLoad(Dictionary<string, string> BaseData)
        {
            BaseData.Add("复制标题", null);
            BaseData.Add("复制类名", null);
            BaseData.Add("置顶", null);
            BaseData.Add("取消置顶", null);
            BaseData.Add("置顶或取消置顶", null);
            BaseData.Add("隐藏", null);
            BaseData.Add("显示", null);
            BaseData.Add("隐藏或显示", null);
            BaseData.Add("最小化", null);
            BaseData.Add("最大化", null);
            BaseData.Add("恢复", null);
            BaseData.Add("关闭", null);
            BaseData.Add("定位", null);
            BaseData.Add("透明度0%", null);
            BaseData.Add("透明度10%", null);
            BaseData.Add("透明度20%", null);
            BaseData.Add("透明度30%", null);
            BaseData.Add("透明度40%", null);
            BaseData.Add("透明度50%", null);
            BaseData.Add("透明度60%", null);
            BaseData.Add("透明度70%", null);
            BaseData.Add("透明度80%", null);
            BaseData.Add("透明度90%", null);
            BaseData.Add("透明度100%", null);
        }

        /// <summary>
        /// Applies one named operation to a window handle; a name with no matching case does
        /// nothing.
        /// </summary>
        static public void FormRunCore(IntPtr handle, string way)
        {
            switch (way)
            {
                // Both copy cases read the foreground window, not the handle passed in.
                case "复制标题":
                    API.SetText(Tool.GetWindowText(Tool.GetForegroundWindow(), 512));
                    break;
                case "复制类名":
                    API.SetText(Tool.GetClassName(Tool.GetForegroundWindow()));
                    break;
                // The pin, unpin and toggle cases pass 1, -1 and 0 to SetTopMost.
                case "置顶":
                    Tool.SetTopMost(handle, 1);
                    break;
                case "取消置顶":
                    Tool.SetTopMost(handle, -1);
                    break;
                case "置顶或取消置顶":
                    Tool.SetTopMost(handle, 0);
                    break;
                case "隐藏":
                    Tool.ShowWindow(handle, Tool.ShowWindow_Cmd.SW_HIDE);
                    break;
                case "显示":
                    Tool.ShowWindow(handle, Tool.ShowWindow_Cmd.SW_SHOW);
                    break;
                case "隐藏或显示":
                    // The toggle recurses into the plain hide or show case, chosen by the window's
                    // current visibility.
                    if (Tool.IsWindowVisible(handle))
                    {
                        Pet.FormRunCore(handle, "隐藏");
                    }
                    else
                    {
                        Pet.FormRunCore(handle, "显示");
                    }
                    break;
                case "最小化":
                    // Minimizes without activating the window.
                    Tool.ShowWindow(handle, Tool.ShowWindow_Cmd.SW_SHOWMINNOACTIVE);
                    break;
                case "最大化":
                    Tool.ShowWindow(handle, Tool.ShowWindow_Cmd.SW_SHOWMAXIMIZED);
                    break;
                case "恢复":
                    Tool.ShowWindow(handle, Tool.ShowWindow_Cmd.SW_RESTORE);
                    break;
                case "关闭":
                    Tool.SendMessage(handle, 274, 61536, 0);
                    break;
                case "定位":
                    Tool.Locate(Tool.GetPathFromHandle(handle));
                    break;
                // Each transparency step lowers the value by about 25.5, following 255 × (1 −
                // p/100) truncated. For example, 30% gives 178.5, passed as 178, and 100% gives 0.
                case "透明度0%":
                    Tool.SetOpacity((int)handle, 255);
                    break;
                case "透明度10%":
                    Tool.SetOpacity((int)handle, 229);
                    break;
                case "透明度20%":
                    Tool.SetOpacity((int)handle, 204);
                    break;
                case "透明度30%":
                    Tool.SetOpacity((int)handle, 178);
                    break;
                case "透明度40%":
                    Tool.SetOpacity((int)handle, 153);
                    break;
                case "透明度50%":
                    Tool.SetOpacity((int)handle, 127);
                    break;
                case "透明度60%":
                    Tool.SetOpacity((int)handle, 102);
                    break;
                case "透明度70%":
                    Tool.SetOpacity((int)handle, 76);
                    break;
                case "透明度80%":
                    Tool.SetOpacity((int)handle, 51);
                    break;
                case "透明度90%":
                    Tool.SetOpacity((int)handle, 25);
                    break;
                case "透明度100%":
                    Tool.SetOpacity((int)handle, 0);
                    break;
            }
        }
        /// <summary>
        /// With neither a match string nor a parameter, the operation targets the foreground
        /// window. Otherwise it runs once for each handle Tool.GetAllFormHandle returns, and not at
        /// all if that array is empty.
        /// </summary>
        static public void FormRun(string data, string param, string way)
        {
            if (string.IsNullOrEmpty(data) && string.IsNullOrEmpty(param))
            {
                FormRunCore(Tool.GetForegroundWindow(), way);
            }
            else
            {
                var forms = Tool.GetAllFormHandle(param, data);
                for (int i = 0; i < forms.Length; i++)
                {
                    FormRunCore(forms[i], way);
                }
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Seeds example command steps. Each value lists the lines one step runs, and the
        /// ClipboardName placeholder in them is filled with clipboard text when a Cmd step
        /// executes.
        /// </summary>
        static public void CmdLoad(Dictionary<string, string[]> BaseData)
        {
            BaseData.Add("Everything搜索", new string[] { "\"C:\\Program Files\\Everything\\Everything.exe\" -s \"{剪切板}\"" });
            BaseData.Add("创建文件", new string[] { "echo 我是内容>c:\\a.txt", "echo 我是内容>c:\\b.txt" });
            BaseData.Add("复制文件", new string[] { "copy c:\\a.txt c:\\a1.txt /y", "copy c:\\a.txt c:\\a2.txt /y" });
            BaseData.Add("重命名文件", new string[] { "rename c:\\a.txt a1.txt" });
            BaseData.Add("移动文件", new string[] { "move c:\\a1.txt d:\\" });
            BaseData.Add("移动所有txt文件", new string[] { "move c:\\*.txt d:\\" });
            BaseData.Add("删除文件", new string[] { "del c:\\a1.txt", "del c:\\a2.txt" });
            BaseData.Add("删除所有txt文件", new string[] { "del c:\\*.txt" });
            BaseData.Add("创建文件夹", new string[] { "md c:\\test" });
            BaseData.Add("复制文件夹", new string[] { "xcopy c:\\test\\ d:\\test\\ /y" });
            BaseData.Add("重命名文件夹", new string[] { "rename c:\\test\\ test2" });
            BaseData.Add("删除文件夹", new string[] { "rmdir c:\\test\\ /q /s" });
            BaseData.Add("移动文件夹", new string[] { "xcopy c:\\test\\ d:\\test\\", "rmdir c:\\test\\ /q /s" });
            BaseData.Add("一个小时后自动关机", new string[] { "shutdown -s -t 3600" });
            BaseData.Add("取消倒计时关机", new string[] { "shutdown -a" });
        }
        #endregion

        #region 文本
        /// <summary>
        /// Names the four text output modes; each key must match a case in TextRun.
        /// </summary>
        static public void TextLoad(Dictionary<string, string> BaseData)
        {
            BaseData.Add("通过剪切板", null);
            BaseData.Add("模拟输出", null);
            BaseData.Add("弹窗显示", null);
            BaseData.Add("悬浮显示", null);
        }
        /// <summary>
        /// Delivers text by the chosen mode: paste it through the clipboard, type it line by line
        /// after splitting on CRLF, show it in an alert, or show a floating tip for 4000 ms. Any
        /// other mode does nothing.
        /// </summary>
        static public void TextRun(string data, string param)
        {
            switch (param)
            {
                case "通过剪切板":
                    Tool.TextPaste(data);
                    break;
                case "模拟输出":
                    Keyboard.SendText(Tool.Splits(data, LineFeed));
                    break;
                case "弹窗显示":
                    Alert(data, "提示");
                    break;
                case "悬浮显示":
                    Tip.ShowOk(data, 4000);
                    break;
            }
        }
        #endregion

        #region 请求
        /// <summary>
        /// Names what to do with a request's response. The first entry has no case in UrlRun, so
        /// the request still runs and its result is dropped.
        /// </summary>
        static public void UrlLoad(Dictionary<string, string> BaseData)
        {
            BaseData.Add("无", null);
            BaseData.Add("写入剪切板并粘贴", null);
            BaseData.Add("写入剪切板", null);
            BaseData.Add("弹窗显示", null);
            BaseData.Add("悬浮显示", null);
        }
        /// <summary>
        /// Fills the placeholder in the address with clipboard text, sends the request, and routes
        /// the response much like TextRun's modes.
        /// </summary>
        static public void UrlRun(string data, string param)
        {
            var text = API.GetText(13);
            // Double quotes are removed from the clipboard text before it is substituted.
            text = text.Replace("\"", "");
            data = data.Replace(ClipboardName, text);
            var result = UrlCall.Request(data);
            // Only one leading CRLF is removed; any further blank lines stay.
            if (result.IndexOf(LineFeed) == 0)
            {
                result = result.Remove(0,LineFeed.Length);
            }
            // Lines are counted after that trim, so the removed break does not enlarge the popup.
            var jump = result.Count(c => c == '\n');
            switch (param)
            {
                case "写入剪切板并粘贴":
                    Tool.TextPaste(result);
                    break;
                case "写入剪切板":
                    // Passing false puts the text on the clipboard without pasting it, unlike the
                    // case above.
                    Tool.TextPaste(result, false);
                    break;
                case "弹窗显示":
                    // The popup grows 20 per line on a base of 200. For example, 3
                    // newlines give a height of 260 at a width of 600.
                    Alert(result, "提示", jump * 20 + 200, 600);
                    break;
                case "悬浮显示":
                    Tip.ShowOk(result, 4000);
                    break;
            }
        }
        #endregion

        #region 基础
        /// <summary>
        /// Opens LayoutForm centered on the cursor, loads the named box into the user bed, then
        /// pulls the form back onto the screen.
        /// </summary>
        static public void Jump(string name)
        {
            LayoutForm.Show();
            LayoutForm.Left = Cursor.Position.X - LayoutForm.Width / 2;
            LayoutForm.Top = Cursor.Position.Y - LayoutForm.Height / 2;
            LayoutForm.TopMost = true;
            LayoutForm.GetUserBed().LoadBox(name);
            Pet.CureLocation();
        }
        /// <summary>
        /// Catalogue of built-in steps. The first element is a "Type,Method" string for
        /// Tool.Invoke, and the optional second element is a default parameter.
        /// </summary>
        static public void BaseLoad(Dictionary<string, string[]> BaseData)
        {
            // The jump entry's default parameter is a process name, which is passed to Jump.
            BaseData.Add("跳转脚本", new string[] { "MousePlus.Pet,Jump", "进程名称" });
            BaseData.Add("贴图", new string[] { "MousePlus.Pet,HoverImage" });
            BaseData.Add("取色器", new string[] { "MousePlus.Pet,HoverColor" });
            BaseData.Add("显示网速", new string[] { "MousePlus.Pet,SpeedLoad" });
            BaseData.Add("隐藏到托盘", new string[] { "MousePlus.Pet,HideToTray" });
            BaseData.Add("关闭显示器", new string[] { "MousePlus.Tool,MonitorOff" });
            BaseData.Add("隐藏或显示任务栏", new string[] { "MousePlus.Tool,ControlTaskbar" });
            BaseData.Add("设置鼠标屏幕位置", new string[] { "MousePlus.Tool,CursorPos", "0,0" });
            BaseData.Add("设置鼠标窗口位置", new string[] { "MousePlus.Tool,CursorPosForm", "0,0" });
            BaseData.Add("鼠标左键按下", new string[] { "MousePlus.Tool,MouseLoad", Tool.MOUSEEVENTF_LEFTDOWN.ToString() });
            BaseData.Add("鼠标左键松开", new string[] { "MousePlus.Tool,MouseLoad", Tool.MOUSEEVENTF_LEFTUP.ToString() });
            // Click entries pass the sum of the down and up constants, so a single MouseLoad call
            // carries both.
            BaseData.Add("鼠标左键点击", new string[] { "MousePlus.Tool,MouseLoad", (Tool.MOUSEEVENTF_LEFTDOWN + Tool.MOUSEEVENTF_LEFTUP).ToString() });
            BaseData.Add("鼠标右键按下", new string[] { "MousePlus.Tool,MouseLoad", Tool.MOUSEEVENTF_RIGHTDOWN.ToString() });
            BaseData.Add("鼠标右键松开", new string[] { "MousePlus.Tool,MouseLoad", Tool.MOUSEEVENTF_RIGHTUP.ToString() });
            BaseData.Add("鼠标右键点击", new string[] { "MousePlus.Tool,MouseLoad", (Tool.MOUSEEVENTF_RIGHTDOWN + Tool.MOUSEEVENTF_RIGHTUP).ToString() });
            BaseData.Add("鼠标中键按下", new string[] { "MousePlus.Tool,MouseLoad", Tool.MOUSEEVENTF_MIDDLEDOWN.ToString() });
            BaseData.Add("鼠标中键松开", new string[] { "MousePlus.Tool,MouseLoad", Tool.MOUSEEVENTF_MIDDLEUP.ToString() });
            BaseData.Add("鼠标中键点击", new string[] { "MousePlus.Tool,MouseLoad", (Tool.MOUSEEVENTF_MIDDLEDOWN + Tool.MOUSEEVENTF_MIDDLEUP).ToString() });
            BaseData.Add("设置活动窗口位置", new string[] { "MousePlus.Tool,SetPositon", "0,0" });
            BaseData.Add("设置活动窗口大小", new string[] { "MousePlus.Tool,SetSize", "800,560" });
            BaseData.Add("追加复制文本", new string[] { "MousePlus.Pet,AppendCopyText" });
        }
        /// <summary>
        /// Runs a built-in step on LayoutForm's thread, so targets that open forms, such as
        /// HoverColor, run on the UI thread. An exception becomes an alert naming the command,
        /// parameter and reason; it never reaches RunScript, so the script continues.
        /// </summary>
        static public void BaseRun(string data, string param)
        {
            LayoutForm.Invoke(new Action(delegate
                {
                    try 
                    {
                        Tool.Invoke(data, param);
                    }
                    catch (Exception e)
                    {
                        Alert("命令：" + data + "\r\n\r\n参数：" + param + "\r\n\r\n原因：" + e.Message, "运行失败");
                    }
                }));
        }
        #endregion

        #region 应用
        /// <summary>
        /// Default run entries pair a program or address with its arguments, and either may contain
        /// the clipboard placeholder.
        /// </summary>
        static public void RunLoad(Dictionary<string, string[]> BaseData)
        {
            BaseData.Add("百度搜索", new string[] { "https://www.baidu.com/s?wd={剪切板}", "" });
            BaseData.Add("百度翻译", new string[] { "https://fanyi.baidu.com/#zh/en/{剪切板}", "" });
            BaseData.Add("Everything搜索", new string[] { "C:\\Program Files\\Everything\\Everything.exe", "-s \"{剪切板}\"" });
            BaseData.Add("指定浏览器搜索", new string[] { "C:\\Program Files (x86)\\Microsoft\\Edge\\Application\\msedge.exe", "https://www.baidu.com/s?wd={剪切板}" });
            BaseData.Add("结束资源管理器", new string[] { "taskkill.exe", "/f /im explorer.exe" });
            BaseData.Add("锁屏", new string[] { "rundll32.exe", "user32.dll LockWorkStation" });
            BaseData.Add("记事本", new string[] { "notepad", "" });
            BaseData.Add("计算器", new string[] { "calc", "" });
            BaseData.Add("远程桌面", new string[] { "mstsc", "" });
            BaseData.Add("屏幕键盘", new string[] { "osk", "" });
        }
        /// <summary>
        /// Starts a program, filling the placeholder in both path and arguments unless copy is
        /// false. Quotes are removed from the clipboard text so it cannot close the quotes that
        /// entries put around the placeholder. A null param stays null.
        /// </summary>
        static public void RunRun(string path, string param = null, bool copy = true)
        {
            if (copy)
            {
                var text = API.GetText(13);
                text = text.Replace("\"", "");
                path = path.Replace(Pet.ClipboardName, text);
                param = param?.Replace(Pet.ClipboardName, text);
            }
            Process.Start(path, param);
        }
        #endregion

        #region 按键
        /// <summary>
        /// Named key sequences, listed modifier first. Keys.Menu is the Alt key and Keys.Next is
        /// Page Down.
        /// </summary>
        static public void KeyLoad(Dictionary<string, Keys[]> BaseData)
        {
            BaseData.Add("播放上一首", new Keys[] { Keys.MediaPreviousTrack });
            BaseData.Add("播放下一首", new Keys[] { Keys.MediaNextTrack });
            BaseData.Add("播放或暂停", new Keys[] { Keys.MediaPlayPause });
            BaseData.Add("静音", new Keys[] { Keys.VolumeMute });
            BaseData.Add("复制", new Keys[] { Keys.ControlKey, Keys.C });
            BaseData.Add("粘贴", new Keys[] { Keys.ControlKey, Keys.V });
            BaseData.Add("剪切", new Keys[] { Keys.ControlKey, Keys.X });
            BaseData.Add("新建标签", new Keys[] { Keys.ControlKey, Keys.T });
            BaseData.Add("上个标签", new Keys[] { Keys.ControlKey, Keys.ShiftKey, Keys.Tab });
            BaseData.Add("下个标签", new Keys[] { Keys.ControlKey, Keys.Tab });
            BaseData.Add("关闭标签", new Keys[] { Keys.ControlKey, Keys.W });
            BaseData.Add("上个窗口", new Keys[] { Keys.Menu, Keys.ShiftKey, Keys.Escape });
            BaseData.Add("下个窗口", new Keys[] { Keys.Menu, Keys.Escape });
            BaseData.Add("关闭窗口", new Keys[] { Keys.Menu, Keys.F4 });
            BaseData.Add("上个桌面", new Keys[] { Keys.ControlKey, Keys.LWin, Keys.Left });
            BaseData.Add("下个桌面", new Keys[] { Keys.ControlKey, Keys.LWin, Keys.Right });
            BaseData.Add("显示桌面", new Keys[] { Keys.LWin, Keys.D });
            BaseData.Add("任务视图", new Keys[] { Keys.LWin, Keys.Tab });
            BaseData.Add("任务管理器", new Keys[] { Keys.ControlKey, Keys.ShiftKey, Keys.Escape });
            BaseData.Add("资源管理器", new Keys[] { Keys.LWin, Keys.E });
            BaseData.Add("页首", new Keys[] { Keys.ControlKey, Keys.Home });
            BaseData.Add("页尾", new Keys[] { Keys.ControlKey, Keys.End });
            BaseData.Add("行首", new Keys[] { Keys.Home });
            BaseData.Add("行尾", new Keys[] { Keys.End });
            BaseData.Add("向上翻页", new Keys[] { Keys.PageUp });
            BaseData.Add("向下翻页", new Keys[] { Keys.Next });
            BaseData.Add("调高音量", new Keys[] { Keys.VolumeUp });
            BaseData.Add("调低音量", new Keys[] { Keys.VolumeDown });
            BaseData.Add("浏览器后退", new Keys[] { Keys.BrowserBack });
            BaseData.Add("浏览器前进", new Keys[] { Keys.BrowserForward });
            BaseData.Add("浏览器刷新", new Keys[] { Keys.BrowserRefresh });
        }
        #endregion

        #region 脚本
        /// <summary>
        /// Executes script rows in list order on a worker task and returns at once. Before each row
        /// it waits 50 ms and records the row's data and parameter, so an exception names the
        /// failing row in the alert. Any exception ends the remaining rows, and hint adds a
        /// completion tip only when every row finishes.
        /// </summary>
        static public void RunScript(List<ClassScript> list, bool hint = false)
        {
            Task.Run(new Action(delegate
            {
                var data="";
                var param="";
                try
                {
                    foreach (var i in list)
                    {
                        Console.WriteLine("反射执行=[Style]" + i.Style + "[Data]" + i.Data + "[Param]" + i.Param);
                        Thread.Sleep(50);
                        data = i.Data;
                        param = i.Param;
                        // Rows are matched by the class name of their step control; a style with
                        // no case is skipped silently.
                        switch (i.Style)
                        {
                            case nameof(Script.ScriptKey):
                                Tool.KeyEvent(i.Data);
                                break;
                            case nameof(Script.ScriptText):
                                TextRun(i.Data, i.Param);
                                break;
                            case nameof(Script.ScriptSleep):
                                // int.Parse throws on non-numeric data, which stops the script
                                // through the catch; waits of zero or less are skipped.
                                var time = int.Parse(i.Data);
                                if (time > 0)
                                    Thread.Sleep(time);
                                break;
                            case nameof(Script.ScriptRun):
                                RunRun(i.Data, i.Param);
                                break;
                            case nameof(Script.ScriptBase):
                                BaseRun(i.Data, i.Param);
                                break;
                            case nameof(Script.ScriptUrl):
                                UrlRun(i.Data, i.Param);
                                break;
                            case nameof(Script.ScriptCmd):
                                // Cmd data has the placeholder filled with quote-stripped
                                // clipboard text, then is split on CRLF into the lines passed to
                                // RunCmd.
                                Tool.RunCmd(Tool.Splits(i.Data.Replace(ClipboardName, API.GetText(13).Replace("\"", "")), Pet.LineFeed), true);
                                break;
                            case nameof(Script.ScriptForm):
                                FormRun(i.Data, i.Param, i.Way);
                                break;
                        }
                    }
                    if (hint)
                    {
                        Tip.ShowOk("执行结束");
                    }
                }
                catch (Exception e)
                {
                    Alert("命令：" + data + "\r\n\r\n参数：" + param + "\r\n\r\n原因：" + e.Message, "运行失败");
                }
            }));
        }
        /// <summary>
        /// Rebuilds a script panel from the stored rows of the action named by group and title. It
        /// adds one control per row, in the order Lay.GetScript returns them. Each control's Text
        /// shows the row's Index, and only form steps carry Way.
        /// </summary>
        static public void LoadBox(string group,string title, Script.UserScript bed)
        {
            var groupid = Lay.GetGroupID(group);
            var actionid = Lay.GetActionID(title, groupid);
            var list = Lay.GetScript(actionid);
            foreach (var i in list)
            {
                switch (i.Style)
                {
                    case nameof(Script.ScriptKey):
                        bed.Flow.Controls.Add(new Script.ScriptKey() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                    case nameof(Script.ScriptText):
                        bed.Flow.Controls.Add(new Script.ScriptText() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                    case nameof(Script.ScriptSleep):
                        bed.Flow.Controls.Add(new Script.ScriptSleep() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                    case nameof(Script.ScriptRun):
                        bed.Flow.Controls.Add(new Script.ScriptRun() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                    case nameof(Script.ScriptBase):
                        bed.Flow.Controls.Add(new Script.ScriptBase() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                    case nameof(Script.ScriptUrl):
                        bed.Flow.Controls.Add(new Script.ScriptUrl() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                    case nameof(Script.ScriptForm):
                        bed.Flow.Controls.Add(new Script.ScriptForm() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param, Way= i.Way });
                        break;
                    case nameof(Script.ScriptCmd):
                        bed.Flow.Controls.Add(new Script.ScriptCmd() { Text = i.Index.ToString(), Data = i.Data, Param = i.Param });
                        break;
                }
            }
        }
        /// <summary>
        /// Adds a new step control for the palette button's title and moves it to the child index
        /// under the cursor, or to 99 when the cursor is over no child. The new control is then
        /// scrolled into view and focused.
        /// </summary>
        static public void AddBox(Script.UserScript bed, Script.CellButton item, out Control cell)
        {
            var child = bed.GetChildAtPoint(bed.PointToClient(Cursor.Position));
            var index = 99;
            if (child != null)
            {
                index = bed.Controls.GetChildIndex(child);
            }
            cell = null;
            switch (item.Title)
            {
                case "组合键":
                    cell = new Script.ScriptKey();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "输出文本":
                    cell = new Script.ScriptText();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "等待毫秒":
                    cell = new Script.ScriptSleep();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "运行":
                    cell = new Script.ScriptRun();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "内置功能":
                    cell = new Script.ScriptBase();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "网络请求":
                    cell = new Script.ScriptUrl();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "窗口操作":
                    cell = new Script.ScriptForm();
                    bed.Flow.Controls.Add(cell);
                    break;
                case "Cmd命令":
                    cell = new Script.ScriptCmd();
                    bed.Flow.Controls.Add(cell);
                    break;
            }
            bed.Flow.Controls.SetChildIndex(cell, index);
            bed.Flow.ScrollControlIntoView(cell);
            cell.Focus();
        }
        /// <summary>
        /// Replaces every stored row of the action with one row per panel control, so the on-screen
        /// order becomes the saved Index, then saves the profile.
        /// </summary>
        static public void SaveScript(string group, string title, Script.UserScript bed)
        {
            var groupid = Lay.GetGroupID(group);
            var actionid = Lay.GetActionID(title, groupid);
            // Removing first means deleted controls leave no rows behind, and an empty panel saves
            // the action with no steps.
            Lay.Base.ListScript.RemoveAll(x => x.ActionID ==actionid);
            for (int i = 0;i<bed.Flow.Controls.Count;i++)
            {
                Control item = bed.Flow.Controls[i];
                // Controls of other types are skipped while i still advances, so Index values can
                // have gaps; Work only sorts by them.
                switch (item)
                {
                    // Style is taken from the control's Name, while RunScript and LoadBox match it
                    // against class names. A control whose Name differs from its class name is
                    // saved but never runs.
                    case Script.ScriptKey o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                    case Script.ScriptText o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                    case Script.ScriptSleep o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                    case Script.ScriptRun o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                    case Script.ScriptBase o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                    case Script.ScriptUrl o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                    case Script.ScriptForm o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                            Way = o.Way,
                        });
                        break;
                    case Script.ScriptCmd o:
                        Lay.Base.ListScript.Add(new ClassScript()
                        {
                            ActionID = actionid,
                            Index = i,
                            Style = item.Name,
                            Data = o.Data,
                            Param = o.Param,
                        });
                        break;
                }
            }
            // The profile is written once, after all rows have been rebuilt.
            Lay.ProfileSave();
        }
        #endregion

        #region 网速
        /// <summary>
        /// Each call flips the speed form between shown and hidden.
        /// </summary>
        static public void SpeedLoad()
        {
            SpeedForm.Visible = !SpeedForm.Visible;
        }
        #endregion

        #region 工具
        /// <summary>
        /// Turns a key code into a short label. NumPad3 becomes 3 and D7 becomes 7, while
        /// two-character names without a D, such as F5, stay unchanged.
        /// </summary>
        static public string GetKeyCode(KeyEventArgs e)
        {
            var data = e.KeyCode.ToString();
            data = data.Replace("NumPad", "");
            if (data.Length == 2)
            {
                data = data.Replace("D", "");
            }
            return data;
        }
        #endregion

        #region 布局鼠标动作
        /// <summary>
        /// Runs the selected action when a popup selection ends. The layout form is hidden first,
        /// whether or not anything is selected.
        /// </summary>
        static public void Work()
        {
            LayoutForm.Hide();
            if (Pet.SelectActionID == 0)
            {
                return;
            }
            var list = Lay.Base.ListScript.FindAll(x => x.ActionID == Pet.SelectActionID);
            // Cleared before running, so a later release does not repeat the same action.
            Pet.SelectActionID = 0;
            //重新排序
            list = list.OrderBy(c => c.Index).ToList();
            //执行
            Pet.RunScript(list);
        }
        #endregion

        #region 贴图和取色器
        /// <summary>
        /// Reuses an open color picker if there is one; otherwise it opens a new topmost one.
        /// </summary>
        static public void HoverColor()
        {
            foreach (Form form in Application.OpenForms)
            {
                var open = form as Script.FormColor;
                if (open != null)
                {
                    open.Show();
                    return;
                }
            }
            var color = new Script.FormColor() { TopMost = true };
            color.Show();
        }
        /// <summary>
        /// An open FormShadow is shown again; otherwise a new topmost FormScreen is opened.
        /// </summary>
        static public void HoverImage()
        {
            foreach (Form form in Application.OpenForms)
            {
                var open = form as Script.FormShadow;
                if (open != null)
                {
                    open.Show();
                    return;
                }
            }
            var screen = new Script.FormScreen() { TopMost = true };
            screen.Show();
        }
        #endregion

        #region 状态
        /// <summary>
        /// Returns true when the caller should ignore the event: every value other than -1 and 1,
        /// such as 0, turns the feature off. Both -1 and 1 return false, and 1 also sets StateSelf.
        /// </summary>
        static public bool CheckState(int state)
        {
            StateSelf = false;
            switch (state)
            {
                default:
                    return true;
                case -1:
                    break;
                case 1:
                    StateSelf = true;
                    break;
            }
            return false;
        }
        #endregion

        #region 鼠标按钮事件
        /// <summary>
        /// Registers the hook handlers and installs the hook unless both the right and middle
        /// features are off. The handlers share MouseStates and PointLast through the closure, so a
        /// release is swallowed only when it follows a press these handlers swallowed.
        /// </summary>
        static public void MouseHook()
        {

            var MouseStates = Hook.MouseButtonStates.None;
            var PointLast = new Point();
            // Distance the cursor must move from the right-press point before the layout form
            // opens: with the limit of 10, a 12-unit drag opens it and an 8-unit drag does not.
            var Limit = 10;
            Hook.MouseRightUpAction += e =>
            {
                if (CheckState(Lay.Base.Config.StateRight))
                {
                    return;
                }
                // A release that does not follow an accepted press passes through untouched.
                if (MouseStates == Hook.MouseButtonStates.RightDown)
                {
                    MouseStates = Hook.MouseButtonStates.RightUp;
                    e.Cancel = true;
                }
                else
                {
                    MouseStates = Hook.MouseButtonStates.RightUp;
                    return;
                }
                //弹窗关闭状态模拟右键
                if (LayoutForm?.Visible == false)
                {
                    // The hook is removed before the synthetic right click is sent, so the click
                    // is not caught again, and it is reinstalled when the task completes.
                    var task = Task.Run(new Action(() =>
                    {
                        Hook.UnInstallMouseHook();
                        Tool.MouseLoad(Tool.MOUSEEVENTF_RIGHTDOWN + Tool.MOUSEEVENTF_RIGHTUP);
                    }));
                    task.GetAwaiter().OnCompleted(() =>
                    {
                        task.Dispose();
                        Hook.InstallMouseHook();
                    });
                    return;
                }
                //弹窗打开状态需要关闭弹窗
                Work();
                System.GC.Collect();
            };
            Hook.MouseRightDownAction += e =>
            {
                // A right press with Ctrl, Shift or Alt held is left to the target window.
                if (Tool.GetPressState(Tool.VK_CONTROL) || Tool.GetPressState(Tool.VK_SHIFT) || Tool.GetPressState(Tool.VK_MENU))
                {
                    return;
                }
                if (CheckState(Lay.Base.Config.StateRight))
                {
                    return;
                }
                FormHandle = Tool.GetHandleFromPoint(Cursor.Position);
                // Windows whose process is listed with an empty layout keep their normal press.
                if (Avoid(FormHandle))
                {
                    return;
                }
                PointLast = Cursor.Position;
                MouseStates = Hook.MouseButtonStates.RightDown;
                // The press is swallowed; the matching release decides whether to replay it as a
                // click.
                e.Cancel = true;
            };
            Hook.MouseMoveAction += e =>
            {
                if (CheckState(Lay.Base.Config.StateRight))
                {
                    return;
                }
                if (MouseStates == Hook.MouseButtonStates.RightDown)
                {
                    // Only the first move past Limit while the form is hidden opens it; later
                    // moves find it visible and skip.
                    if (!LayoutForm.Visible && Tool.GetDistance(PointLast, Cursor.Position) > Limit)
                    {
                        LayoutForm.Left = Cursor.Position.X - LayoutForm.Width / 2;
                        LayoutForm.Top = Cursor.Position.Y - LayoutForm.Height / 2;
                        LayoutForm.Show();
                        Pet.CureLocation();
                        LayoutForm.TopMost = true;
                    }
                }
            };
            Hook.MouseMiddleDownAction += e =>
            {
                // While Caps Lock is on, middle-button handling is switched off entirely.
                if (Console.CapsLock)
                {
                    return;
                }
                if (CheckState(Lay.Base.Config.StateMiddle))
                {
                    return;
                }
                FormHandle = Tool.GetHandleFromPoint(Cursor.Position);
                if (Avoid(FormHandle))
                {
                    return;
                }
                MouseStates = Hook.MouseButtonStates.MiddleDown;
                e.Cancel = true;
                // The position is set only when the form is about to be shown, so a second middle
                // press hides the form where it is.
                if (!LayoutForm.Visible)
                {
                    LayoutForm.Left = Cursor.Position.X - LayoutForm.Width / 2;
                    LayoutForm.Top = Cursor.Position.Y - LayoutForm.Height / 2;
                }
                LayoutForm.Visible = !LayoutForm.Visible;
                LayoutForm.Activate();
                Pet.CureLocation();
            };
            Hook.MouseMiddleUpAction += e =>
            {
                if (Console.CapsLock)
                {
                    return;
                }
                if (CheckState(Lay.Base.Config.StateMiddle))
                {
                    return;
                }
                // The release is swallowed only after a swallowed press, as the down handler
                // records.
                if (MouseStates == Hook.MouseButtonStates.MiddleDown)
                {
                    MouseStates = Hook.MouseButtonStates.MiddleUp;
                    e.Cancel = true;
                }
                else
                {
                    MouseStates = Hook.MouseButtonStates.MiddleUp;
                    return;
                }
            };
            // With both features at 0, the handlers are registered but the hook is not installed;
            // DisableChange can install it later when re-enabling.
            if (Lay.Base.Config.StateRight == 0 && Lay.Base.Config.StateMiddle== 0)
            {
                return;
            }
            Hook.InstallMouseHook();
        }
        /// <summary>
        /// Pulls LayoutForm back so the edges GetSite reports stay on the cursor's screen. Bottom
        /// and right are checked first, and the top and left rules apply only when those do not.
        /// The Height and Width terms and the margin with +5 cancel out: with Bottom 1080 and
        /// GetSite(B) 400, a Top of 700 becomes 1080 − 400 = 680.
        /// </summary>
        static public void CureLocation()
        {
            var _screen = Screen.FromPoint(Cursor.Position).Bounds;
            if (LayoutForm.Top + LayoutForm.GetSite(Keys.B) > _screen.Bottom)
            {
                LayoutForm.Top = _screen.Bottom - LayoutForm.Height - Pet.ScreenMargin - LayoutForm.GetSite(Keys.B) + LayoutForm.Height + 5;
            }
            else
            {
                // This puts the top site edge exactly on the screen top: with screen Top 0, a Top
                // of −50 and GetSite(T) 30, −20 < 0, so Top becomes −30.
                if (LayoutForm.Top + LayoutForm.GetSite(Keys.T) < _screen.Top)
                {
                    LayoutForm.Top = _screen.Top - LayoutForm.GetSite(Keys.T);
                }
            }
            if (LayoutForm.Left + LayoutForm.GetSite(Keys.R) > _screen.Right)
            {
                // The same cancellation applies here, so Left becomes Right − GetSite(R).
                LayoutForm.Left = _screen.Right - LayoutForm.Width - Pet.ScreenMargin - LayoutForm.GetSite(Keys.R) + LayoutForm.Width + 5;
            }
            else
            {
                if (LayoutForm.Left + LayoutForm.GetSite(Keys.L) < _screen.Left)
                {
                    LayoutForm.Left = _screen.Left - LayoutForm.GetSite(Keys.L);
                }
            }
        }
        /// <summary>
        /// True when the window's process name, lowercased, is in the process list but its layout
        /// has no entries; the hook handlers then leave the press alone. Processes that are not
        /// listed return false.
        /// </summary>
        static public bool Avoid(IntPtr handle)
        {
            var name = Tool.GetPathFromHandle(handle,false)?.ToLower();
            if (Lay.Base.ListProcess.Exists(x => x.Process == name) && Lay.GetLayout(Lay.GetProcessID(name)).Count == 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
