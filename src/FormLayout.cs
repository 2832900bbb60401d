using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MousePlus.Controls;

namespace MousePlus
{
    /// <summary>
    /// The pop-up menu: one process's layout around the cursor, on a background that is not
    /// drawn. The box under the cursor is selected; a click, the right-button release
    /// (Pet.Work) or the box's letter runs it, and Escape closes the menu.
    /// </summary>
    public class FormLayout : Form
    {
        private const int WM_HOTKEY = 0x0312;

        private readonly UserBed bed = new UserBed() { Dock = DockStyle.Fill };

        public FormLayout()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            KeyPreview = true;
            Font = new Font("微软雅黑", 12F);
            ClientSize = UserBed.BedSize;
            BackColor = TransparencyKey = Color.WhiteSmoke;
            Controls.Add(bed);
            // Alert, Tip and the hotkeys marshal through this handle before the menu is ever shown.
            CreateHandle();
            VisibleChanged += (s, e) =>
            {
                if (Visible)
                {
                    bed.LoadBox(GetProcess());
                }
            };
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    Hide();
                    return;
                }
                var key = Pet.GetKeyCode(e);
                var box = bed.Controls.OfType<CellBox>().FirstOrDefault(x => x.Letter == key);
                if (box != null)
                {
                    Pet.SelectActionID = box.ActionID;
                    Pet.Work();
                }
            };
        }

        /// <summary>
        /// The default process, or with StateSelf the process under FormHandle where it has a
        /// layout.
        /// </summary>
        private string GetProcess()
        {
            if (Pet.StateSelf)
            {
                var name = Tool.GetPathFromHandle(Pet.FormHandle, false)?.ToLower();
                if (Lay.GetLayout(Lay.GetProcessID(name)).Count > 0)
                {
                    return name;
                }
            }
            return Lay.Base.Config.BaseName;
        }

        public UserBed GetUserBed()
        {
            return bed;
        }

        /// <summary>
        /// The offset of the boxes' left, top, right or bottom edge from the form's Left and Top;
        /// the centre when the layout is empty.
        /// </summary>
        public int GetSite(Keys site)
        {
            var boxes = bed.Controls.Cast<Control>().ToList();
            if (boxes.Count == 0)
            {
                return site == Keys.L || site == Keys.R ? Width / 2 : Height / 2;
            }
            switch (site)
            {
                case Keys.L:
                    return bed.Left + boxes.Min(x => x.Left);
                case Keys.T:
                    return bed.Top + boxes.Min(x => x.Top);
                case Keys.R:
                    return bed.Left + boxes.Max(x => x.Right);
                default:
                    return bed.Top + boxes.Max(x => x.Bottom);
            }
        }

        /// <summary>
        /// Hotkey 200 opens the default process's layout at the cursor, 100 the layout of the
        /// foreground window's process.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY && (m.WParam.ToInt32() == Pet.BaseID || m.WParam.ToInt32() == Pet.SelfID))
            {
                Pet.StateSelf = m.WParam.ToInt32() == Pet.SelfID;
                Pet.FormHandle = Tool.GetForegroundWindow();
                Hide();
                Left = Cursor.Position.X - Width / 2;
                Top = Cursor.Position.Y - Height / 2;
                Show();
                Pet.CureLocation();
                Activate();
            }
            base.WndProc(ref m);
        }
    }
}
