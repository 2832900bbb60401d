using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// A built-in of Pet.BaseLoad: Data is its "Type,Method", Param its parameter.
    /// </summary>
    public class ScriptBase : ScriptCell
    {
        private readonly Dictionary<string, string[]> presets = new Dictionary<string, string[]>();
        private readonly ComboBox list;
        private readonly TextBox param = new TextBox();

        public ScriptBase() : base("内置功能")
        {
            Pet.BaseLoad(presets);
            data.ReadOnly = true;
            list = AddList(presets.Keys, 160, name =>
            {
                data.Text = presets[name][0];
                param.Text = presets[name].Length > 1 ? presets[name][1] : "";
            });
            Add(data, 260);
            Add(new Label() { Text = "参数" }, 40);
            Add(param, 200);
        }

        public override string Data
        {
            get => data.Text;
            set
            {
                base.Data = value;
                Choose(list, presets.FirstOrDefault(x => x.Value[0] == value).Key);
            }
        }

        public override string Param
        {
            get => param.Text;
            set => param.Text = value;
        }
    }
}
