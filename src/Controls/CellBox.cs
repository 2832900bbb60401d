using System.Drawing;
using System.Windows.Forms;

namespace MousePlus.Controls
{
    /// <summary>
    /// A coloured button drawn by itself, so a click anywhere on it is its own Click.
    /// </summary>
    public class CellBox : UserControl
    {
        private string title;
        private string letter;
        // A box takes the profile's colours when it is made.
        private Color colorBack = Pet.ColorBack;
        private Color colorBorder = Pet.ColorBorder;
        private bool hover = false;
        private Point pressPoint;

        public string Group { get; set; }
        public long ActionID { get; set; }
        public long ID { get; set; }

        public string Title
        {
            get => title;
            set { title = value; Invalidate(); }
        }

        public string Letter
        {
            get => letter;
            set { letter = value; Invalidate(); }
        }

        public Color ColorBack
        {
            get => colorBack;
            set { colorBack = value; Invalidate(); }
        }

        public Color ColorBorder
        {
            get => colorBorder;
            set { colorBorder = value; Invalidate(); }
        }

        public CellBox()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            Size = new Size(80, 40);
            Padding = new Padding(2);
            Cursor = Cursors.Hand;
            MouseEnter += (s, e) => { hover = true; Invalidate(); };
            MouseLeave += (s, e) => { hover = false; Invalidate(); };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(ColorBorder);
            using (var brush = new SolidBrush(hover ? ColorBorder : ColorBack))
            {
                e.Graphics.FillRectangle(brush, Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            }
            var text = string.IsNullOrEmpty(Letter) ? Title : Title + "(" + Letter + ")";
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        /// <summary>
        /// In the editor a box opens FormAction on right-click and is dragged with the left button.
        /// </summary>
        public void EditLoad()
        {
            MouseDown += (s, e) => pressPoint = e.Location;
            MouseMove += (s, e) =>
            {
                if (e.Button == MouseButtons.Left && Tool.GetDistance(pressPoint, e.Location) > 5)
                {
                    DoDragDrop(this, DragDropEffects.Move);
                }
            };
            MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    new FormAction() { Old = this }.ShowDialog();
                }
            };
        }
    }
}
