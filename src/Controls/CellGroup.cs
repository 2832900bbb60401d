using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MousePlus.Controls
{
    /// <summary>
    /// One group of the editor's right area: a caption with an add button, and the boxes of the
    /// group's actions. A right-click on the caption deletes the group.
    /// </summary>
    public class CellGroup : UserControl
    {
        private readonly Label label = new Label() { Location = new Point(5, 8), AutoSize = true };
        private readonly CellBox add = new CellBox() { Title = "添加动作", Size = new Size(100, 32) };
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel() { Location = new Point(0, 40), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };

        public long ID { get; set; }

        public string Title
        {
            get => label.Text;
            set => label.Text = value;
        }

        public CellGroup()
        {
            AutoSize = true;
            BackColor = Color.WhiteSmoke;
            Margin = new Padding(5);
            Controls.Add(label);
            Controls.Add(add);
            Controls.Add(panel);
            add.Click += (s, e) => new FormAction() { Father = this }.ShowDialog();
            label.MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right)
                {
                    Delete();
                }
            };
        }

        /// <summary>
        /// The width of a row of boxes; the group grows downwards.
        /// </summary>
        public void SetWidth(int width)
        {
            panel.MaximumSize = new Size(width, 0);
            panel.MinimumSize = new Size(width, 0);
            add.Left = width - add.Width - 5;
            add.Top = 4;
        }

        public void AddBox(ClassAction action, out Control control)
        {
            var box = new CellBox()
            {
                Title = action.Title,
                Letter = action.Letter,
                Group = Title,
                ActionID = action.ID,
                ID = action.ID,
                Margin = new Padding(5),
            };
            box.EditLoad();
            panel.Controls.Add(box);
            control = box;
        }

        /// <summary>
        /// Once confirmed, the group goes with its actions and their scripts.
        /// </summary>
        private void Delete()
        {
            var actions = Lay.Base.ListAction.Where(x => x.GroupID == ID).Select(x => x.ID).ToList();
            var alert = new FormAlert()
            {
                Data = "分组" + Title + "的" + actions.Count + "个动作将被同时全部删除，是否继续",
                TopMost = Tool.GetTopmost(Pet.BedForm.Handle),
            };
            alert.Callback += (bool state, FormAlert form) =>
            {
                if (state)
                {
                    Lay.Base.ListScript.RemoveAll(x => actions.Contains(x.ActionID));
                    Lay.Base.ListAction.RemoveAll(x => x.GroupID == ID);
                    Lay.Base.ListGroup.RemoveAll(x => x.ID == ID);
                    Lay.ProfileSave(true);
                    Pet.BedForm.GetUserBed().LoadBox(Pet.ProcessName);
                    Pet.BedForm.BoxScrollValue = Pet.BedForm.GetUserBox().ScrollValue;
                    Pet.BedForm.GetUserBox().LoadBox(null);
                }
                form.Close();
            };
            alert.ShowDialog();
        }
    }
}
