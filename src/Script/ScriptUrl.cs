using System.Collections.Generic;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// A web request; Param, one of Pet.UrlLoad, says what becomes of the answer.
    /// </summary>
    public class ScriptUrl : ScriptCell
    {
        private readonly ComboBox param;

        public ScriptUrl() : base("网络请求")
        {
            var presets = new Dictionary<string, string>();
            Pet.UrlLoad(presets);
            param = AddList(presets.Keys, 160);
            param.SelectedIndex = 0;
            Add(data, 560);
        }

        public override string Param
        {
            get => (string)param.SelectedItem;
            set => Choose(param, value);
        }
    }
}
