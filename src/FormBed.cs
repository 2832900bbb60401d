using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MousePlus.Controls;

namespace MousePlus
{
    /// <summary>
    /// The editor: processes on the left, the chosen process's layout in the middle, the groups
    /// of actions on the right. Closing it only hides it.
    /// </summary>
    public class FormBed : Form
    {
        /// <summary>
        /// The right area's scroll position, restored after each of its reloads.
        /// </summary>
        public int BoxScrollValue = 0;

        private readonly UserBed bed = new UserBed() { Edit = true, Location = new Point(10, 40), BackColor = Color.WhiteSmoke };
        private readonly UserBox box = new UserBox() { Location = new Point(0, 120) };
        private readonly FlowLayoutPanel processes = new FlowLayoutPanel()
        {
            Location = new Point(0, 120),
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoScroll = true,
        };
        private readonly Label caption = new Label() { Location = new Point(10, 10), AutoSize = true };
        private readonly CellText processText = new CellText() { Key = "进程名称", Location = new Point(5, 0), Size = new Size(190, 60) };
        private readonly CellBox processAdd = new CellBox() { Title = "添加进程", Location = new Point(5, 70), Size = new Size(190, 40) };
        private readonly CellText groupText = new CellText() { Key = "分组名称", Location = new Point(5, 0), Size = new Size(300, 60) };
        private readonly CellBox groupAdd = new CellBox() { Title = "添加分组", Location = new Point(5, 70), Size = new Size(300, 40) };

        public FormBed()
        {
            Text = Pet.Name;
            Icon = Properties.Resources.MousePlus;
            Font = new Font("微软雅黑", 12F);
            BackColor = Color.White;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(200 + UserBed.BedSize.Width + 20 + 380, UserBed.BedSize.Height + 130);
            // The panels start at their docked size, so the lists anchored to their bottom keep it.
            var left = new Panel() { Dock = DockStyle.Left, Size = new Size(200, ClientSize.Height) };
            var middle = new Panel() { Dock = DockStyle.Left, Width = UserBed.BedSize.Width + 20 };
            var right = new Panel() { Dock = DockStyle.Fill, Size = new Size(380, ClientSize.Height) };
            processes.Size = new Size(200, ClientSize.Height - 120);
            processes.Anchor = box.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            box.Size = new Size(380, ClientSize.Height - 120);
            left.Controls.AddRange(new Control[] { processText, processAdd, processes });
            middle.Controls.AddRange(new Control[] { caption, bed });
            right.Controls.AddRange(new Control[] { groupText, groupAdd, box });
            Controls.AddRange(new Control[] { right, middle, left });
            processAdd.Click += (s, e) => ProcessAdd(processText.Value, Pet.Import());
            groupAdd.Click += (s, e) => GroupAdd(groupText.Value);
            FormClosing += Pet.Form_FormClosing;
            Load += (s, e) =>
            {
                ProcessLoad();
                box.LoadBox(null);
            };
        }

        public UserBed GetUserBed()
        {
            return bed;
        }

        public UserBox GetUserBox()
        {
            return box;
        }

        /// <summary>
        /// Lists the processes with their pictures, and keeps a chosen one: the default process,
        /// else the first.
        /// </summary>
        private void ProcessLoad()
        {
            foreach (var control in processes.Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }
            foreach (var item in Lay.GetProcess())
            {
                var button = new Button()
                {
                    Text = item.Process,
                    Size = new Size(175, 72),
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    FlatStyle = FlatStyle.Flat,
                };
                if (!string.IsNullOrEmpty(item.Picture))
                {
                    button.Image = Image.FromStream(new MemoryStream(Convert.FromBase64String(item.Picture)));
                }
                button.Click += (s, e) => ProcessSelect(item.Process);
                button.MouseUp += (s, e) =>
                {
                    if (e.Button == MouseButtons.Right)
                    {
                        ProcessDelete(item);
                    }
                };
                processes.Controls.Add(button);
            }
            if (Lay.GetProcessID(Pet.ProcessName) == 0)
            {
                var first = Lay.GetProcessID(Lay.Base.Config.BaseName) != 0 ? Lay.Base.Config.BaseName : Lay.GetProcess().FirstOrDefault()?.Process;
                Pet.ProcessName = first ?? "";
            }
            ProcessSelect(Pet.ProcessName);
        }

        public void ProcessSelect(string name)
        {
            Pet.ProcessName = name;
            caption.Text = "布局：" + name;
            foreach (Control button in processes.Controls)
            {
                button.BackColor = button.Text == name ? Pet.ColorBack : Color.White;
            }
            bed.LoadBox(name);
        }

        /// <summary>
        /// Process names are kept in lower case, as the gestures look them up.
        /// </summary>
        public void ProcessAdd(string name, Bitmap picture)
        {
            name = name.Trim().ToLower();
            if (name == "")
            {
                return;
            }
            if (Lay.GetProcessID(name) != 0)
            {
                Tip.ShowWarning("进程已存在");
                return;
            }
            string data = null;
            if (picture != null)
            {
                using (var stream = new MemoryStream())
                {
                    picture.Save(stream, ImageFormat.Png);
                    data = Convert.ToBase64String(stream.ToArray());
                }
            }
            Lay.Base.ListProcess.Add(new ClassProcess() { Process = name, Picture = data, ID = Tool.GetTimestamp(2) });
            Lay.ProfileSave(true);
            Pet.ProcessName = name;
            ProcessLoad();
        }

        /// <summary>
        /// Once confirmed, the process goes with its layout.
        /// </summary>
        private void ProcessDelete(ClassProcess process)
        {
            var alert = new FormAlert()
            {
                Data = "进程" + process.Process + "及其布局将被删除，是否继续",
                TopMost = TopMost,
            };
            alert.Callback += (bool state, FormAlert form) =>
            {
                if (state)
                {
                    Lay.Base.ListProcess.RemoveAll(x => x.ID == process.ID);
                    Lay.Base.ListLayout.RemoveAll(x => x.ProcessID == process.ID);
                    Lay.ProfileSave(true);
                    ProcessLoad();
                }
                form.Close();
            };
            alert.ShowDialog();
        }

        public void GroupAdd(string name)
        {
            name = name.Trim();
            if (name == "")
            {
                return;
            }
            if (Lay.GetGroupID(name) != 0)
            {
                Tip.ShowWarning("分组已存在");
                return;
            }
            Lay.Base.ListGroup.Add(new ClassGroup() { Group = name, ID = Tool.GetTimestamp(2) });
            Lay.ProfileSave(true);
            BoxScrollValue = box.ScrollValue;
            box.LoadBox(name);
        }
    }
}
