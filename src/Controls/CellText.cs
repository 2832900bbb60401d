using System;
using System.Windows.Forms;

namespace MousePlus.Controls
{
    /// <summary>
    /// A text box with its caption above it.
    /// </summary>
    public class CellText : UserControl
    {
        private readonly Label label = new Label() { Dock = DockStyle.Top, Height = 24 };
        private readonly TextBox text = new TextBox() { Dock = DockStyle.Top };

        public event Action<KeyEventArgs> TextUp;

        public CellText()
        {
            Controls.Add(text);
            Controls.Add(label);
            text.KeyUp += (s, e) => TextUp?.Invoke(e);
        }

        public string Key
        {
            get => label.Text;
            set => label.Text = value;
        }

        /// <summary>
        /// Null clears the text.
        /// </summary>
        public string Value
        {
            get => text.Text;
            set => text.Text = value ?? "";
        }

        public int MaxLength
        {
            get => text.MaxLength;
            set => text.MaxLength = value;
        }

        public bool ReadOnly
        {
            get => text.ReadOnly;
            set => text.ReadOnly = value;
        }

        /// <summary>
        /// Puts the caret after the last character.
        /// </summary>
        public void Tail()
        {
            text.SelectionStart = text.TextLength;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            text.Focus();
        }
    }
}
