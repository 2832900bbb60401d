using System;
using System.Runtime.InteropServices;

namespace MousePlus
{
    /// <summary>
    /// A low-level mouse hook. Each handler may set Cancel to swallow the event.
    /// </summary>
    class Hook
    {
        public enum MouseButtonStates
        {
            None,
            RightDown,
            RightUp,
            MiddleDown,
            MiddleUp
        }

        public class MouseHookEventArgs
        {
            public bool Cancel { get; set; }
        }

        public delegate void MouseAction(MouseHookEventArgs e);

        public static event MouseAction MouseRightDownAction;
        public static event MouseAction MouseRightUpAction;
        public static event MouseAction MouseMoveAction;
        public static event MouseAction MouseMiddleDownAction;
        public static event MouseAction MouseMiddleUpAction;

        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        // The delegate is kept in a static field so the collector never frees the procedure
        // while Windows still calls it.
        private static readonly HookProc Procedure = HookCallback;
        private static IntPtr HookID = IntPtr.Zero;

        public static void InstallMouseHook()
        {
            if (HookID == IntPtr.Zero)
            {
                HookID = SetWindowsHookEx(WH_MOUSE_LL, Procedure, Marshal.GetHINSTANCE(typeof(Hook).Module), 0);
            }
        }

        public static void UnInstallMouseHook()
        {
            if (HookID != IntPtr.Zero)
            {
                UnhookWindowsHookEx(HookID);
                HookID = IntPtr.Zero;
            }
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var e = new MouseHookEventArgs();
                switch ((int)wParam)
                {
                    case WM_RBUTTONDOWN:
                        MouseRightDownAction?.Invoke(e);
                        break;
                    case WM_RBUTTONUP:
                        MouseRightUpAction?.Invoke(e);
                        break;
                    case WM_MOUSEMOVE:
                        MouseMoveAction?.Invoke(e);
                        break;
                    case WM_MBUTTONDOWN:
                        MouseMiddleDownAction?.Invoke(e);
                        break;
                    case WM_MBUTTONUP:
                        MouseMiddleUpAction?.Invoke(e);
                        break;
                }
                if (e.Cancel)
                {
                    return (IntPtr)1;
                }
            }
            return CallNextHookEx(HookID, nCode, wParam, lParam);
        }
    }
}
