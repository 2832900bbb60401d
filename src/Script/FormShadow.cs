using System.Drawing;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// A pinned picture of part of the screen, on top of the others: dragged to move it, closed
    /// by a right-click or Escape.
    /// </summary>
    public class FormShadow : Form
    {
        private Point offset;

        public FormShadow(Bitmap image)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackgroundImage = image;
            ClientSize = image.Size;
            MouseDown += (s, e) => offset = new Point(Cursor.Position.X - Left, Cursor.Position.Y - Top);
            MouseMove += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    Location = new Point(Cursor.Position.X - offset.X, Cursor.Position.Y - offset.Y);
                }
            };
            MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right) Close();
            };
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) Close();
            };
        }
    }
}
