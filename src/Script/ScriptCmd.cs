using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// Lines for cmd.exe; presets from Pet.CmdLoad.
    /// </summary>
    public class ScriptCmd : ScriptCell
    {
        public ScriptCmd() : base("Cmd命令", 90)
        {
            var presets = new Dictionary<string, string[]>();
            Pet.CmdLoad(presets);
            AddList(presets.Keys, 160, name => data.Text = string.Join(Pet.LineFeed, presets[name]));
            data.Multiline = true;
            Add(data, 600);
        }
    }
}
