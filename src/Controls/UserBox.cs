using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MousePlus.Controls
{
    /// <summary>
    /// The editor's right area: every group with its actions, rebuilt from the profile.
    /// </summary>
    public class UserBox : FlowLayoutPanel
    {
        public UserBox()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
        }

        public int ScrollValue
        {
            get => -AutoScrollPosition.Y;
            set => AutoScrollPosition = new Point(0, value);
        }

        /// <summary>
        /// Rebuilds the groups, then returns to the editor's kept scroll position, or to the named
        /// group when one is given.
        /// </summary>
        public void LoadBox(string group)
        {
            SuspendLayout();
            foreach (var control in Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }
            foreach (var item in Lay.GetGroup())
            {
                var cell = new CellGroup() { Title = item.Group, ID = item.ID };
                cell.SetWidth(ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 20);
                foreach (var action in Lay.GetAction(item.ID))
                {
                    cell.AddBox(action, out _);
                }
                Controls.Add(cell);
            }
            ResumeLayout();
            ScrollValue = Pet.BedForm.BoxScrollValue;
            var named = Controls.OfType<CellGroup>().FirstOrDefault(x => x.Title == group);
            if (named != null)
            {
                ScrollControlIntoView(named);
            }
        }
    }
}
