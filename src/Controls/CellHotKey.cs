using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Controls
{
    public class CellHotKey
    {
        private const uint MOD_ALT = 0x0001;
        private const uint MOD_CONTROL = 0x0002;
        private const uint MOD_SHIFT = 0x0004;

        /// <summary>
        /// (Re)registers the hotkey id on the handle. An empty key with a modifier is that
        /// modifier alone, so "Alt" fires on the Alt key by itself. The hint is the readable form,
        /// such as "Alt+Space".
        /// </summary>
        public static void KeyLoad(IntPtr handle, int id, bool ctrl, bool shift, bool alt, string key, out string hint)
        {
            API.UnregisterHotKey(handle, id);
            uint modifiers = 0;
            var names = new List<string>();
            var vk = Keys.None;
            if (ctrl)
            {
                modifiers |= MOD_CONTROL;
                names.Add("Ctrl");
                vk = Keys.ControlKey;
            }
            if (shift)
            {
                modifiers |= MOD_SHIFT;
                names.Add("Shift");
                vk = Keys.ShiftKey;
            }
            if (alt)
            {
                modifiers |= MOD_ALT;
                names.Add("Alt");
                vk = Keys.Menu;
            }
            if (!string.IsNullOrEmpty(key))
            {
                vk = (Keys)Enum.Parse(typeof(Keys), key);
                names.Add(key);
            }
            hint = names.Count == 0 ? "无" : string.Join("+", names);
            if (vk != Keys.None)
            {
                API.RegisterHotKey(handle, id, modifiers, (uint)vk);
            }
        }
    }
}
