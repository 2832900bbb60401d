using System;
using System.Drawing;
using System.Windows.Forms;

namespace MousePlus.Script
{
    /// <summary>
    /// The screen under the cursor, captured and shown full screen. A rectangle dragged on it
    /// becomes a FormShadow; a right-click or Escape leaves.
    /// </summary>
    public class FormScreen : Form
    {
        private readonly Bitmap image;
        private Point start;
        private Rectangle select = Rectangle.Empty;

        public FormScreen()
        {
            var bounds = Screen.FromPoint(Cursor.Position).Bounds;
            image = new Bitmap(bounds.Width, bounds.Height);
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            Bounds = bounds;
            Cursor = Cursors.Cross;
            DoubleBuffered = true;
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) Close();
            };
            MouseDown += (s, e) => start = e.Location;
            MouseMove += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    select = Rectangle.FromLTRB(Math.Min(start.X, e.X), Math.Min(start.Y, e.Y), Math.Max(start.X, e.X), Math.Max(start.Y, e.Y));
                    Invalidate();
                }
            };
            MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    Close();
                }
                else if (select.Width > 0 && select.Height > 0)
                {
                    Pin(select);
                }
            };
            FormClosed += (s, e) => image.Dispose();
        }

        /// <summary>
        /// That part of the capture becomes a FormShadow at its place on the screen.
        /// </summary>
        public void Pin(Rectangle part)
        {
            new FormShadow(image.Clone(part, image.PixelFormat)) { Location = new Point(Left + part.X, Top + part.Y) }.Show();
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(image, 0, 0);
            using (var pen = new Pen(Color.Red, 2))
            {
                e.Graphics.DrawRectangle(pen, select);
            }
        }
    }
}
