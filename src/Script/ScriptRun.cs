using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// A program or address (Data) started with its arguments (Param); presets from Pet.RunLoad.
    /// </summary>
    public class ScriptRun : ScriptCell
    {
        private readonly TextBox param = new TextBox();

        public ScriptRun() : base("运行")
        {
            var presets = new Dictionary<string, string[]>();
            Pet.RunLoad(presets);
            AddList(presets.Keys, 140, name =>
            {
                data.Text = presets[name][0];
                param.Text = presets[name][1];
            });
            Add(new Label() { Text = "路径" }, 40);
            Add(data, 320);
            Add(new Label() { Text = "参数" }, 40);
            Add(param, 220);
        }

        public override string Param
        {
            get => param.Text;
            set => param.Text = value;
        }
    }
}
