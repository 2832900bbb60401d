using System.Drawing;
using System.Windows.Forms;

namespace MousePlus
{
    /// <summary>
    /// A small window on top of the others with the upload and download speed, refreshed by Speed
    /// while it is visible. It is dragged with the mouse, and its place is kept in the profile.
    /// </summary>
    public class FormSpeed : Form
    {
        private readonly Label up = new Label() { Location = new Point(5, 5), AutoSize = true };
        private readonly Label down = new Label() { Location = new Point(5, 28), AutoSize = true };
        private Point offset;
        private bool moved = false;

        public FormSpeed()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Pet.ColorBack;
            Font = new Font("微软雅黑", 10F);
            Size = new Size(120, 52);
            Controls.Add(up);
            Controls.Add(down);
            foreach (var control in new Control[] { this, up, down })
            {
                control.MouseDown += (s, e) =>
                {
                    offset = new Point(Cursor.Position.X - Left, Cursor.Position.Y - Top);
                    moved = false;
                };
                control.MouseMove += (s, e) =>
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        Location = new Point(Cursor.Position.X - offset.X, Cursor.Position.Y - offset.Y);
                        moved = true;
                    }
                };
                control.MouseUp += (s, e) =>
                {
                    if (moved)
                    {
                        Lay.Base.Config.SpeedLocation = Location;
                        Lay.ProfileSave(false);
                    }
                };
            }
            VisibleChanged += (s, e) =>
            {
                if (Visible)
                {
                    Location = Lay.Base.Config.SpeedLocation;
                    Speed.SpeedEvent += SpeedShow;
                    Speed.Start();
                }
                else
                {
                    Speed.Stop();
                    Speed.SpeedEvent -= SpeedShow;
                }
            };
            FormClosing += Pet.Form_FormClosing;
        }

        private void SpeedShow(string upload, string download)
        {
            up.Text = "↑ " + upload;
            down.Text = "↓ " + download;
        }
    }
}
