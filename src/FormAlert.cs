using System.Drawing;
using System.Windows.Forms;
using MousePlus.Controls;

namespace MousePlus
{
    /// <summary>
    /// A message with OK and, unless Cancel is false, cancel. Callback decides whether to close.
    /// </summary>
    public class FormAlert : Form
    {
        public delegate void AlertCall(bool state, FormAlert form);

        public event AlertCall Callback;

        private readonly TextBox text = new TextBox()
        {
            Multiline = true,
            ReadOnly = true,
            TabStop = false,
            BorderStyle = BorderStyle.None,
            BackColor = Color.White,
            ScrollBars = ScrollBars.Vertical,
            Dock = DockStyle.Fill,
        };
        private readonly CellBox ok = new CellBox() { Title = "确定", Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly CellBox cancel = new CellBox() { Title = "取消", Anchor = AnchorStyles.Top | AnchorStyles.Right };

        public string Data
        {
            get => text.Text;
            set => text.Text = value;
        }

        public bool Cancel
        {
            get => cancel.Visible;
            set => cancel.Visible = value;
        }

        public FormAlert()
        {
            Text = "提示";
            Font = new Font("微软雅黑", 12F);
            BackColor = Color.White;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            Size = new Size(500, 240);
            var bottom = new Panel() { Dock = DockStyle.Bottom, Height = 56 };
            ok.Location = new Point(bottom.Width - 90, 8);
            cancel.Location = new Point(bottom.Width - 180, 8);
            bottom.Controls.Add(ok);
            bottom.Controls.Add(cancel);
            Controls.Add(text);
            Controls.Add(bottom);
            Padding = new Padding(15, 15, 15, 0);
            ok.Click += (s, e) => Callback?.Invoke(true, this);
            cancel.Click += (s, e) => Callback?.Invoke(false, this);
        }
    }
}
