using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// The steps of an action, one editor each, in run order. The panel is its own Flow, so the
    /// child under the cursor and the insertion share one collection.
    /// </summary>
    public class UserScript : FlowLayoutPanel
    {
        public FlowLayoutPanel Flow => this;

        public UserScript()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
        }
    }
}
