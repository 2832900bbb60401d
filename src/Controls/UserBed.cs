using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MousePlus.Controls
{
    /// <summary>
    /// One process's layout: its action boxes at their places. The menu (FormLayout) and the
    /// editor (FormBed, Edit set) show it at the same size, so a place in the editor is the same
    /// place around the cursor.
    /// </summary>
    public class UserBed : Panel
    {
        public static readonly Size BedSize = new Size(600, 400);

        private bool edit = false;

        /// <summary>
        /// In the editor boxes are dropped in from the right area, moved and edited; in the menu
        /// they run their action.
        /// </summary>
        public bool Edit
        {
            get => edit;
            set { edit = value; AllowDrop = value; }
        }

        public UserBed()
        {
            Size = BedSize;
            DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(typeof(CellBox)) ? DragDropEffects.Move : DragDropEffects.None;
            DragDrop += (s, e) => Drop((CellBox)e.Data.GetData(typeof(CellBox)), PointToClient(new Point(e.X, e.Y)));
        }

        public void LoadBox(string process)
        {
            foreach (var control in Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }
            foreach (var item in Lay.GetLayout(Lay.GetProcessID(process)))
            {
                var action = Lay.Base.ListAction.First(x => x.ID == item.ActionID);
                var box = new CellBox()
                {
                    Title = item.FK_Title,
                    Letter = action.Letter,
                    Group = Lay.Base.ListGroup.FirstOrDefault(x => x.ID == action.GroupID)?.Group,
                    ActionID = item.ActionID,
                    ID = item.ID,
                    Location = item.Location,
                };
                if (Edit)
                {
                    box.EditLoad();
                }
                else
                {
                    box.MouseEnter += (s, e) => Pet.SelectActionID = box.ActionID;
                    box.MouseLeave += (s, e) => Pet.SelectActionID = 0;
                    box.Click += (s, e) =>
                    {
                        Pet.SelectActionID = box.ActionID;
                        Pet.Work();
                    };
                }
                Controls.Add(box);
            }
        }

        /// <summary>
        /// A box of this layout moves to the point; a box from the right area is placed there in
        /// the chosen process's layout. Either is saved.
        /// </summary>
        public void Drop(CellBox box, Point point)
        {
            var location = new Point(point.X - box.Width / 2, point.Y - box.Height / 2);
            if (box.Parent == this)
            {
                Lay.Base.ListLayout.First(x => x.ID == box.ID).Location = location;
            }
            else
            {
                Lay.Base.ListLayout.Add(new ClassLayout()
                {
                    ID = Tool.GetTimestamp(2),
                    ActionID = box.ActionID,
                    ProcessID = Lay.GetProcessID(Pet.ProcessName),
                    Location = location,
                });
            }
            Lay.ProfileSave(true);
            LoadBox(Pet.ProcessName);
        }
    }
}
