using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// Text put out in the way Param names, one of Pet.TextLoad.
    /// </summary>
    public class ScriptText : ScriptCell
    {
        private readonly ComboBox param;

        public ScriptText() : base("输出文本", 90)
        {
            var presets = new Dictionary<string, string>();
            Pet.TextLoad(presets);
            param = AddList(presets.Keys, 140);
            param.SelectedIndex = 0;
            data.Multiline = true;
            Add(data, 600);
        }

        public override string Param
        {
            get => (string)param.SelectedItem;
            set => Choose(param, value);
        }
    }
}
