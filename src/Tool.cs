/*
 * Static helpers built on user32 and kernel32 calls: they inspect and change windows, send
 * synthetic keyboard and mouse input, and run built-in actions. Most of those actions take their
 * arguments as text, for example "x,y" pairs or "+"-joined key names, split through Splits.
 * Several of them act on whatever window is in the foreground when they run. Bad text is not
 * caught here: int.Parse, Enum.Parse and reflection errors go straight to the caller. The only
 * state held between calls is the last timestamp, guarded by its own lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace MousePlus
{
    class Tool
    {
        #region 窗口
        /// <summary>
        /// These values are passed unchanged to ShowWindow as its show command.
        /// </summary>
        public enum ShowWindow_Cmd
        {
            SW_HIDE = 0,
            SW_SHOWMAXIMIZED = 3,
            SW_SHOW = 5,
            SW_SHOWMINNOACTIVE = 7,
            SW_RESTORE = 9,
        }

        /// <summary>
        /// The sequential layout lets GetWindowRect fill the four fields in order with the window's
        /// edges in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOPMOST = 0x0008;
        private const int WS_EX_LAYERED = 0x80000;
        private const uint LWA_ALPHA = 0x2;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        /// <summary>
        /// This limited access right is enough for QueryFullProcessImageName and can be granted
        /// where full query access is refused.
        /// </summary>
        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(Point point);
        [DllImport("user32.dll", EntryPoint = "GetClassNameW", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindow_Cmd nCmdShow);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);
        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
        [DllImport("kernel32.dll")]
        private static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);
        [DllImport("kernel32.dll", EntryPoint = "QueryFullProcessImageNameW", CharSet = CharSet.Unicode)]
        private static extern bool QueryFullProcessImageName(IntPtr hProcess, uint dwFlags, StringBuilder lpExeName, ref uint lpdwSize);
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        public static IntPtr GetHandleFromPoint(Point point)
        {
            return WindowFromPoint(point);
        }

        public static string GetClassName(IntPtr handle)
        {
            // Class names longer than the 256-character buffer come back cut short.
            var builder = new StringBuilder(256);
            GetClassName(handle, builder, builder.Capacity);
            return builder.ToString();
        }

        public static string GetWindowText(IntPtr handle, int max)
        {
            // nMaxCount counts the terminating null, so at most max - 1 characters of the title
            // are returned. The extra slot in the builder leaves room for it.
            var builder = new StringBuilder(max + 1);
            GetWindowText(handle, builder, max);
            return builder.ToString();
        }

        /// <summary>
        /// The path of the window's executable, or its file name when full is false; null when
        /// the process cannot be read.
        /// </summary>
        public static string GetPathFromHandle(IntPtr handle, bool full = true)
        {
            // An invalid handle leaves id at 0, OpenProcess then fails, and the method returns
            // null.
            GetWindowThreadProcessId(handle, out uint id);
            var process = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, id);
            if (process == IntPtr.Zero)
            {
                return null;
            }
            var builder = new StringBuilder(1024);
            // size goes in as the buffer's capacity and comes back as the number of characters
            // written. A path longer than 1024 characters makes the call fail, so null is
            // returned.
            uint size = (uint)builder.Capacity;
            var ok = QueryFullProcessImageName(process, 0, builder, ref size);
            // The process handle is closed before the result is checked, so it is released on both
            // the success and the failure path.
            CloseHandle(process);
            if (!ok)
            {
                return null;
            }
            // With full false, a path such as C:\Apps\tool.exe becomes tool.exe.
            return full ? builder.ToString() : Path.GetFileName(builder.ToString());
        }

        /// <summary>
        /// Win32's SetActiveWindow only reaches this thread's windows, so a foreign window is
        /// brought forward.
        /// </summary>
        public static void SetActiveWindow(IntPtr handle)
        {
            SetForegroundWindow(handle);
        }

        /// <summary>
        /// 1 sets topmost, -1 clears it and 0 toggles it.
        /// </summary>
        public static void SetTopMost(IntPtr handle, int state)
        {
            if (state == 0)
            {
                // A toggle reads the current extended style and flips it: a topmost window becomes
                // -1, any other becomes 1.
                state = GetTopmost(handle) ? -1 : 1;
            }
            // As the insert-after handle, -1 moves the window into the topmost band and -2 moves
            // it out. NOMOVE and NOSIZE keep its position and size.
            SetWindowPos(handle, (IntPtr)(state == 1 ? -1 : -2), 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
        }

        public static bool GetTopmost(IntPtr handle)
        {
            return (GetWindowLong(handle, GWL_EXSTYLE) & WS_EX_TOPMOST) != 0;
        }

        public static void SetOpacity(int handle, int alpha)
        {
            var h = (IntPtr)handle;
            // The layered bit is added with OR, so the window's other extended styles stay as they
            // are; alpha only takes effect once the bit is set.
            SetWindowLong(h, GWL_EXSTYLE, GetWindowLong(h, GWL_EXSTYLE) | WS_EX_LAYERED);
            // Alpha runs from 0 (invisible) to 255 (opaque). The byte cast wraps values outside
            // that range, so 300 becomes 44.
            SetLayeredWindowAttributes(h, 0, (byte)alpha, LWA_ALPHA);
        }

        /// <summary>
        /// The top-level windows whose class name is param and whose title is data; an empty one
        /// of the two matches any.
        /// </summary>
        public static IntPtr[] GetAllFormHandle(string param, string data)
        {
            var list = new List<IntPtr>();
            // EnumWindows calls the lambda for each top-level window before it returns. Returning
            // true keeps it going through all of them.
            EnumWindows((handle, l) =>
            {
                // The && short-circuits, so a window's title is read only after its class has
                // matched.
                if ((string.IsNullOrEmpty(param) || GetClassName(handle) == param) &&
                    (string.IsNullOrEmpty(data) || GetWindowText(handle, 512) == data))
                {
                    list.Add(handle);
                }
                return true;
            }, IntPtr.Zero);
            return list.ToArray();
        }

        /// <summary>
        /// Opens Explorer with the file selected.
        /// </summary>
        public static void Locate(string path)
        {
            // The path is wrapped in quotes so paths with spaces stay one /select argument.
            Process.Start("explorer.exe", "/select,\"" + path + "\"");
        }
        #endregion

        #region 输入
        public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const int MOUSEEVENTF_LEFTUP = 0x0004;
        public const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        public const int MOUSEEVENTF_RIGHTUP = 0x0010;
        public const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        public const int MOUSEEVENTF_MIDDLEUP = 0x0040;
        public const int VK_SHIFT = 0x10;
        public const int VK_CONTROL = 0x11;
        public const int VK_MENU = 0x12;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, UIntPtr dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);
        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        /// Presses the keys in order, then releases them in reverse.
        /// </summary>
        public static void KeysLoad(params Keys[] keys)
        {
            // Only the low byte of each Keys value is sent, so modifier flags such as Keys.Control
            // become 0. Key-code members such as ControlKey are the ones that work.
            foreach (var key in keys)
            {
                keybd_event((byte)key, 0, 0, UIntPtr.Zero);
            }
            // For Control, Shift and S the order is Ctrl down, Shift down, S down, then S up,
            // Shift up, Ctrl up.
            foreach (var key in keys.Reverse())
            {
                keybd_event((byte)key, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            }
        }

        /// <summary>
        /// A key step's text names the keys joined by "+", such as "ControlKey+C".
        /// </summary>
        public static void KeyEvent(string data)
        {
            // "ControlKey+C" becomes [ControlKey, C]. Enum.Parse is case-sensitive here, and an
            // unknown name throws ArgumentException.
            KeysLoad(Splits(data, "+").Select(x => (Keys)Enum.Parse(typeof(Keys), x.Trim())).ToArray());
        }

        public static void MouseLoad(int flags)
        {
            // dx and dy are 0, so the buttons act at the current cursor position. LEFTDOWN |
            // LEFTUP makes a single left click.
            mouse_event(flags, 0, 0, 0, UIntPtr.Zero);
        }

        public static bool GetPressState(int vk)
        {
            // The high bit is set while the key is held down at the moment of the call.
            return (GetAsyncKeyState(vk) & 0x8000) != 0;
        }

        /// <summary>
        /// Puts the text on the clipboard and, when paste is set, presses Ctrl+V.
        /// </summary>
        public static void TextPaste(string text, bool paste = true)
        {
            // The clipboard is filled before Ctrl+V is pressed, so the focused window pastes the
            // new text.
            API.SetText(text);
            if (paste)
            {
                KeysLoad(Keys.ControlKey, Keys.V);
            }
        }
        #endregion

        #region 内置功能
        private static Point ToPoint(string data)
        {
            // "120, 45" gives (120,45). Fewer than two parts throws, parts after the second are
            // ignored, and non-numeric text makes int.Parse throw.
            var parts = Splits(data, ",");
            return new Point(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
        }

        public static void MonitorOff()
        {
            SendMessage((IntPtr)0xFFFF, 0x0112, 0xF170, 2);
        }

        public static void ControlTaskbar()
        {
            var handle = FindWindow("Shell_TrayWnd", null);
            // The tray window is hidden when visible and shown when hidden. If FindWindow finds
            // nothing, the calls act on a zero handle.
            ShowWindow(handle, IsWindowVisible(handle) ? ShowWindow_Cmd.SW_HIDE : ShowWindow_Cmd.SW_SHOW);
        }

        public static void CursorPos(string data)
        {
            var point = ToPoint(data);
            SetCursorPos(point.X, point.Y);
        }

        public static void CursorPosForm(string data)
        {
            var point = ToPoint(data);
            // The offset is measured from the foreground window's top-left corner: a window at
            // (100,100) with data "20,30" puts the cursor at (120,130).
            GetWindowRect(GetForegroundWindow(), out RECT rect);
            SetCursorPos(rect.Left + point.X, rect.Top + point.Y);
        }

        public static void SetPositon(string data)
        {
            var point = ToPoint(data);
            // NOSIZE and NOZORDER make this call only move the window's top-left corner to the
            // given screen point.
            SetWindowPos(GetForegroundWindow(), IntPtr.Zero, point.X, point.Y, 0, 0, SWP_NOSIZE | SWP_NOZORDER);
        }

        public static void SetSize(string data)
        {
            // ToPoint is reused for the size: X is the new width and Y the new height, and NOMOVE
            // keeps the position.
            var size = ToPoint(data);
            SetWindowPos(GetForegroundWindow(), IntPtr.Zero, 0, 0, size.X, size.Y, SWP_NOMOVE | SWP_NOZORDER);
        }

        /// <summary>
        /// data is "Namespace.Type,Method". The static method is called with param converted to
        /// its one parameter, or with none. The method's own exception is thrown to the caller.
        /// </summary>
        public static void Invoke(string data, string param)
        {
            var parts = Splits(data, ",");
            // Type.GetType with true throws when the type is not found. A name without an assembly
            // is looked up in the calling assembly and the core library. GetMethod returns null
            // when no method has that name.
            var method = Type.GetType(parts[0].Trim(), true).GetMethod(parts[1].Trim(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            var parameters = method.GetParameters();
            try
            {
                // Convert.ChangeType turns the text into the first parameter's type, for example
                // "5" into an int. Only methods with zero or one parameter fit this call.
                method.Invoke(null, parameters.Length == 0 ? null : new object[] { Convert.ChangeType(param, parameters[0].ParameterType) });
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing through ExceptionDispatchInfo passes on the target's own exception
                // and keeps its stack trace, instead of the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Feeds the lines to cmd.exe and waits for it to finish.
        /// </summary>
        public static void RunCmd(string[] lines, bool hide)
        {
            // Standard input can only be redirected with UseShellExecute off. hide decides whether
            // a console window appears.
            var info = new ProcessStartInfo("cmd.exe")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                CreateNoWindow = hide,
            };
            using (var process = Process.Start(info))
            {
                foreach (var line in lines)
                {
                    process.StandardInput.WriteLine(line);
                }
                // The final exit ends cmd, which lets WaitForExit return. Without it the call
                // would block for as long as cmd keeps waiting for input.
                process.StandardInput.WriteLine("exit");
                process.WaitForExit();
            }
        }
        #endregion

        #region 其他
        public static string[] Splits(string data, string separator)
        {
            // Empty entries are kept: "a++b" split on "+" gives "a", "" and "b".
            return data.Split(new[] { separator }, StringSplitOptions.None);
        }

        public static double GetDistance(Point a, Point b)
        {
            // For (0,0) and (3,4) the distance is 5.
            return Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
        }

        /// <summary>
        /// LastStamp is shared by every thread that asks for an id. It is read and written only
        /// under StampLock.
        /// </summary>
        private static long LastStamp = 0;
        private static readonly object StampLock = new object();

        /// <summary>
        /// A new id: the current Unix time in milliseconds followed by digits more digits, raised
        /// past the last id given so two calls never return the same value.
        /// </summary>
        public static long GetTimestamp(int digits)
        {
            lock (StampLock)
            {
                // With digits 3, a time of 1000 ms gives 1000000, and a second call in the same
                // millisecond gives 1000001. With current Unix-millisecond values, digits above 6
                // overflow a long.
                var stamp = DateTimeOffset.Now.ToUnixTimeMilliseconds() * (long)Math.Pow(10, digits);
                LastStamp = Math.Max(stamp, LastStamp + 1);
                return LastStamp;
            }
        }

        public static string ColorToCode(Color color)
        {
            // Alpha is dropped: a colour with R 255, G 0 and B 128 gives "#FF0080".
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        public static Color CodeToColor(string code)
        {
            // Accepts HTML colour text such as "#FF0080" or a named colour, and throws on text it
            // cannot read.
            return ColorTranslator.FromHtml(code);
        }

        public static Bitmap GetIcon(string exe, int size)
        {
            // The icon associated with the file is drawn into a size-by-size square.
            return ResizeImage(Icon.ExtractAssociatedIcon(exe).ToBitmap(), size, size);
        }

        /// <summary>
        /// Read through memory, so the file is not kept locked.
        /// </summary>
        public static Image GetImage(string file)
        {
            // The MemoryStream stays open because an image loaded from a stream needs that stream
            // for as long as the image lives.
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
        }

        public static Bitmap ResizeImage(Bitmap image, int width, int height)
        {
            // A new bitmap is returned and the source is left alone, so the caller owns both.
            var result = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(result))
            {
                // Bicubic interpolation keeps shrunken icons smooth; the image is stretched to the
                // exact size without keeping its aspect ratio.
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }
        #endregion
    }
}
