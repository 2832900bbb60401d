using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// A window operation (Way, one of Pet.FormLoad) on the windows whose title is Data and class
    /// Param; with both empty, on the foreground window.
    /// </summary>
    public class ScriptForm : ScriptCell
    {
        private readonly ComboBox way;
        private readonly TextBox param = new TextBox();

        public ScriptForm() : base("窗口操作")
        {
            var presets = new Dictionary<string, string>();
            Pet.FormLoad(presets);
            way = AddList(presets.Keys, 160);
            way.SelectedIndex = 0;
            Add(new Label() { Text = "标题" }, 40);
            Add(data, 260);
            Add(new Label() { Text = "类名" }, 40);
            Add(param, 200);
        }

        public string Way
        {
            get => (string)way.SelectedItem;
            set => Choose(way, value);
        }

        public override string Param
        {
            get => param.Text;
            set => param.Text = value;
        }
    }
}
