using System.Drawing;
using System.Windows.Forms;
using MousePlus.Controls;

namespace MousePlus.Script
{
    /// <summary>
    /// The colour picker: the colour under the cursor and its code, followed while the cursor is
    /// outside the window, so the last one stays for copying.
    /// </summary>
    public class FormColor : Form
    {
        private readonly Panel swatch = new Panel() { Bounds = new Rectangle(10, 10, 60, 60), BorderStyle = BorderStyle.FixedSingle };
        private readonly Label code = new Label() { Location = new Point(80, 12), AutoSize = true };
        private readonly CellBox copy = new CellBox() { Title = "复制", Bounds = new Rectangle(80, 40, 80, 32) };
        private readonly Timer timer = new Timer() { Interval = 100 };

        public FormColor()
        {
            Text = "取色器";
            Font = new Font("微软雅黑", 12F);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(180, 80);
            Controls.AddRange(new Control[] { swatch, code, copy });
            timer.Tick += (s, e) =>
            {
                if (!Bounds.Contains(Cursor.Position))
                {
                    var color = GetColor(Cursor.Position);
                    swatch.BackColor = color;
                    code.Text = Tool.ColorToCode(color);
                }
            };
            copy.Click += (s, e) =>
            {
                API.SetText(code.Text);
                Tip.ShowOk("已复制" + code.Text);
            };
            VisibleChanged += (s, e) => timer.Enabled = Visible;
            FormClosed += (s, e) => timer.Dispose();
        }

        private static Color GetColor(Point point)
        {
            using (var image = new Bitmap(1, 1))
            {
                using (var graphics = Graphics.FromImage(image))
                {
                    graphics.CopyFromScreen(point, Point.Empty, new Size(1, 1));
                }
                return image.GetPixel(0, 0);
            }
        }
    }
}
