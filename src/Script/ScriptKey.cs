using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// Keys pressed together, such as "ControlKey+C": chosen from Pet.KeyLoad, or pressed in the
    /// box.
    /// </summary>
    public class ScriptKey : ScriptCell
    {
        public ScriptKey() : base("组合键")
        {
            var presets = new Dictionary<string, Keys[]>();
            Pet.KeyLoad(presets);
            AddList(presets.Keys, 160, name => data.Text = string.Join("+", presets[name]));
            Add(data, 400);
            data.KeyDown += (s, e) =>
            {
                e.SuppressKeyPress = true;
                var keys = new List<string>();
                if (e.Control) keys.Add(Keys.ControlKey.ToString());
                if (e.Shift) keys.Add(Keys.ShiftKey.ToString());
                if (e.Alt) keys.Add(Keys.Menu.ToString());
                if (e.KeyCode != Keys.ControlKey && e.KeyCode != Keys.ShiftKey && e.KeyCode != Keys.Menu)
                {
                    keys.Add(e.KeyCode.ToString());
                }
                data.Text = string.Join("+", keys);
            };
        }
    }
}
