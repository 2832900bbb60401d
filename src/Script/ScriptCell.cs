using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MousePlus.Controls;

namespace MousePlus.Script
{
    /// <summary>
    /// The row shared by the step editors: the step's kind, its fields left to right, and a
    /// button that removes the step. Name is the class name, which is saved as the step's Style.
    /// </summary>
    public class ScriptCell : UserControl
    {
        private int left = 10;

        /// <summary>
        /// Every step has a box for its Data; the multi-line ones set Multiline before adding it.
        /// </summary>
        protected readonly TextBox data = new TextBox() { AcceptsReturn = true, ScrollBars = ScrollBars.Vertical };

        public virtual string Data
        {
            get => data.Text;
            set => data.Text = value;
        }

        public virtual string Param { get; set; }

        protected ScriptCell(string title, int height = 44)
        {
            Name = GetType().Name;
            Size = new Size(980, height);
            Margin = new Padding(5);
            BackColor = Color.White;
            Add(new Label() { Text = title, TextAlign = ContentAlignment.MiddleLeft }, 90);
            var remove = new CellBox()
            {
                Title = "删除",
                Bounds = new Rectangle(Width - 70, 4, 60, 34),
            };
            remove.Click += (s, e) => Dispose();
            Controls.Add(remove);
        }

        protected T Add<T>(T control, int width) where T : Control
        {
            var multiline = control is TextBox text && text.Multiline;
            control.SetBounds(left, 6, width, multiline ? Height - 12 : control.Height);
            left += width + 10;
            Controls.Add(control);
            return control;
        }

        /// <summary>
        /// A list to choose from; chosen sends the choice the user made.
        /// </summary>
        protected ComboBox AddList(IEnumerable<string> items, int width, System.Action<string> chosen = null)
        {
            var list = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
            list.Items.AddRange(items.ToArray<object>());
            list.SelectionChangeCommitted += (s, e) => chosen?.Invoke((string)list.SelectedItem);
            return Add(list, width);
        }

        /// <summary>
        /// Shows the value as the list's choice, or none when the list lacks it.
        /// </summary>
        protected static void Choose(ComboBox list, string value)
        {
            list.SelectedIndex = list.Items.IndexOf(value ?? "");
        }
    }
}
