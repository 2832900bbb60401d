
namespace MousePlus.Script
{
    /// <summary>
    /// A wait in milliseconds.
    /// </summary>
    public class ScriptSleep : ScriptCell
    {
        public ScriptSleep() : base("等待毫秒")
        {
            data.Text = "1000";
            Add(data, 160);
        }
    }
}
