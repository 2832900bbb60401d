using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// Lines for cmd.exe; presets from Pet.CmdLoad.
    /// </summary>
    public class ScriptCmd : ScriptCell
    {
        private readonly TextBox data = new TextBox() { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical };

        public ScriptCmd() : base("Cmd命令", 90)
        {
            var presets = new Dictionary<string, string[]>();
            Pet.CmdLoad(presets);
            AddList(presets.Keys, 160, name => data.Text = string.Join(Pet.LineFeed, presets[name]));
            Add(data, 600);
        }

        public override string Data
        {
            get => data.Text;
            set => data.Text = value;
        }
    }
}
