/*
 * Lets the user add, edit or delete one action in a group: a name field, a one-letter shortcut
 * field, a read-only group field, and a script editor that fills the lower panel. Load chooses the
 * mode from Old, so Old (for editing) or Father (for adding) must be set before the form is shown.
 * Saving first checks that the name and shortcut are unique within the group in
 * Lay.Base.ListAction. It then updates that list and the matching box control, writes the profile,
 * and saves the script under the group and action name.
 */
using MousePlus.Controls;
using MousePlus.Script;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MousePlus
{
    public partial class FormAction : Form, ISaveCore
    {
        /// <summary>
        /// Group a new action is added under; read only when Old is null, and then it must not be
        /// null.
        /// </summary>
        public CellGroup Father;
        /// <summary>
        /// Box of the action being edited; null means the form adds a new action instead.
        /// </summary>
        public CellBox Old;

        /// <summary>
        /// Script editor: filled from Old's group and title when editing, saved under the group and
        /// final name by Add or Alter.
        /// </summary>
        private readonly CellMain MainCell = new CellMain();

        public FormAction()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            this.Text = "添加动作";
            this.Load += FormAction_Load;

            cellBox1.ColorBack = cellBox2.ColorBack = cellBox3.ColorBack = Pet.ColorBack;
            cellBox1.ColorBorder = cellBox2.ColorBorder = cellBox3.ColorBorder = Pet.ColorBorder;

            panel2.Controls.Add(MainCell);
            MainCell.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Enter in the name field and the save button both arrive here, so both follow the same
        /// add-or-edit choice.
        /// </summary>
        private void EnterLoad()
        {
            if (this.Old == null)
                this.Add();
            else
                this.Alter();
        }

        private void FormAction_Load(object sender, EventArgs args)
        {
            this.cellText1.TextUp += (e =>
            {
                if (e.KeyCode == Keys.Escape)
                    this.Close();
                else if (e.KeyCode == Keys.Enter)
                    this.EnterLoad();
            });

            // Waits two seconds on a worker thread before running, then uses Invoke to run the
            // script back on the UI thread; an exception from Invoke is caught on the worker and
            // shown as a warning.
            this.cellBox3.Click += (s, e) =>
            {
                Clipboard.GetText();
                Tip.ShowOk("延迟2秒执行");
                Task.Run(() =>
                {
                    Thread.Sleep(2000);
                    try
                    {
                        this.Invoke(new Action(() =>
                        {
                            MainCell.RunScript();
                        }));
                    }
                    catch (Exception ex)
                    {
                        Tip.ShowWarning(ex.Message);
                    }
                });
            };

            this.cellText3.ImeMode = ImeMode.Disable;
            // Keeps a key name only if Pet.GetKeyCode returns exactly one character; a name of any
            // other length clears the field.
            this.cellText3.TextUp += (e =>
            {
                string key = Pet.GetKeyCode(e);
                if (key.Length == 1)
                    this.cellText3.Value = key;
                else
                    this.cellText3.Value = null;
            });

            // Edit mode copies Old into the fields and loads its script; add mode shows Father's
            // title and hides the delete button.
            if (this.Old != null)
            {
                this.Text = Old.Title;
                this.cellText1.Value = Old.Title;
                this.cellText2.Value = Old.Group;
                this.cellText3.Value = Old.Letter;
                this.cellText1.Tail();

                MainCell.LoadBox(Old?.Group, Old?.Title);
            }
            else
            {
                this.Text = "添加进程";
                this.cellText2.Value = Father.Title;
                this.cellBox2.Hide();
            }

            this.cellBox1.Click += (s, e) =>
            {
                this.cellText1.Focus();
                EnterLoad();
            };

            // The count of script rows sharing Old's ActionID is shown in the prompt, since Delete
            // removes them all; nothing happens unless the alert reports true.
            this.cellBox2.Click += (s, e) =>
            {
                int count = Lay.Base.ListScript.Count(x => x.ActionID == Old.ActionID);
                FormAlert alert = new FormAlert()
                {
                    Data = "该脚本有" + count + "个记录将被同时全部删除，是否继续",
                    TopMost = Tool.GetTopmost(Pet.BedForm.Handle),
                };
                alert.Callback += (bool state, FormAlert form) =>
                {
                    if (state)
                    {
                        form.Close();
                        this.Delete();
                    }
                };
                alert.ShowDialog();
            };
        }

        public void Refresh(bool delete) { }

        public void Add()
        {
            // A name already used in Father's group stops the save and leaves the form open.
            ClassAction FirstTitle = Lay.Base.ListAction.FirstOrDefault(x => x.GroupID == Father.ID && x.Title == this.cellText1.Value);
            if (FirstTitle != null)
            {
                Tip.ShowWarning("同一分组下名称不能重复");
                return;
            }

            // An empty shortcut skips this check, so any number of actions in a group may have no
            // letter.
            if (!string.IsNullOrEmpty(this.cellText3.Value) && Lay.Base.ListAction.FirstOrDefault(x => x.GroupID == Father.ID && x.Letter == this.cellText3.Value) != null)
            {
                this.cellText3.Focus();
                Tip.ShowWarning("同一分组下字母不能重复");
                return;
            }

            ClassAction action = new ClassAction()
            {
                Title = this.cellText1.Value,
                Letter = this.cellText3.Value,
                GroupID = Father.ID,
                FK_Group = Father.Title,
                ID = Tool.GetTimestamp(2),
            };
            Control control;
            // After adding, the new box is moved to the action's index in
            // Lay.GetAction(Father.ID), so the on-screen order follows that list.
            this.Father.AddBox(action, out control); Lay.Base.ListAction.Add(action);
            int find = Lay.GetAction(Father.ID).FindIndex(c => c.Title == this.cellText1.Value);
            control.Parent.Controls.SetChildIndex(control, find);

            Lay.ProfileSave(true);
            Pet.BedForm.BoxScrollValue = Pet.BedForm.GetUserBox().ScrollValue;

            MainCell.SaveScript(this.Father.Title, this.cellText1.Value);
            this.Close();
        }

        public void Alter()
        {
            long groupid = Lay.GetGroupID(this.Old.Group);

            // Comparing against Old.Title lets an unchanged name pass: keeping "A" always passes,
            // while renaming "A" to "B" fails if "B" is already in the group.
            ClassAction FirstTitle = Lay.Base.ListAction.FirstOrDefault(x => x.GroupID == groupid && this.cellText1.Value != this.Old.Title && x.Title == this.cellText1.Value);
            if (FirstTitle != null)
            {
                Tip.ShowWarning("同一分组下名称不能重复");
                return;
            }

            if (!string.IsNullOrEmpty(this.cellText3.Value) && Lay.Base.ListAction.FirstOrDefault(x => x.GroupID == groupid && this.cellText3.Value != this.Old.Letter && x.Letter == this.cellText3.Value) != null)
            {
                this.cellText3.Focus();
                Tip.ShowWarning("同一分组下字母不能重复");
                return;
            }

            // Looked up by the old title before renaming, then changed in place.
            ClassAction action = Lay.Base.ListAction.FirstOrDefault(x => x.Title == this.Old.Title && x.GroupID == groupid);
            action.Title = this.cellText1.Value;
            action.Letter = this.cellText3.Value;

            Lay.ProfileSave(true);

            // Moves the box to the index its new title has in the group's action list.
            int find = Lay.GetAction(groupid).FindIndex(c => c.Title == this.cellText1.Value);
            Old.Parent.Controls.SetChildIndex(Old, find);

            Old.Title = this.cellText1.Value;
            Old.Letter = this.cellText3.Value;

            if (Old.Parent is UserBed)
            {
                Old.BringToFront();
            }

            // Both views reload so the renamed action shows in them.
            Pet.BedForm.GetUserBed().LoadBox(Pet.ProcessName);
            Pet.BedForm.BoxScrollValue = Pet.BedForm.GetUserBox().ScrollValue;
            Pet.BedForm.GetUserBox().LoadBox(null);
            MainCell.SaveScript(this.Old.Group, this.cellText1.Value);
            this.Close();
        }

        public void Delete()
        {
            // Removes the action and every script row with its ActionID before saving, then
            // disposes the box and reloads both views.
            Lay.Base.ListAction.RemoveAll(x => x.ID == this.Old.ActionID);
            Lay.Base.ListScript.RemoveAll(x => x.ActionID == this.Old.ActionID);

            Lay.ProfileSave(true);
            this.Old.Dispose();
            Pet.BedForm.GetUserBed().LoadBox(Pet.ProcessName);
            Pet.BedForm.BoxScrollValue = Pet.BedForm.GetUserBox().ScrollValue;
            Pet.BedForm.GetUserBox().LoadBox(null);
            this.Close();
        }

        public void SaveData(string name, Control control, string group = null) { }
    }
}
