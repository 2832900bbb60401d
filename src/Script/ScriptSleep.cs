using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// A wait in milliseconds.
    /// </summary>
    public class ScriptSleep : ScriptCell
    {
        private readonly TextBox data = new TextBox() { Text = "1000" };

        public ScriptSleep() : base("等待毫秒")
        {
            Add(data, 160);
        }

        public override string Data
        {
            get => data.Text;
            set => data.Text = value;
        }
    }
}
