/*
 * Drives the running program's editor window through its public methods and checks three things
 * after each change: the in-memory lists in Lay.Base, the controls on screen, and the profile
 * file's text. All form work is marshalled to the UI thread through App.Ui. Steps that open a
 * modal window are posted with BeginInvoke, so the test thread stays free to answer them. The
 * tests share one running program and one profile, so each works with names of its own and relies
 * only on the built-in 常用 group and the mouseplus.exe process.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MousePlus.Controls;
using Xunit;

namespace MousePlus.Tests
{
    [Collection("App")]
    public class EditorTest
    {
        /// <summary>
        /// Searches only the right-hand area returned by GetUserBox, where the groups live.
        /// </summary>
        static CellGroup Group(string title) => App.Find<CellGroup>(Pet.BedForm.GetUserBox(), x => x.Title == title);

        static CellBox Box(Control area, string title) => App.Find<CellBox>(area, x => x.Title == title);

        /// <summary>
        /// Fills FormAction's name and letter and presses 保存.
        /// </summary>
        static FormAction Save(FormAction form, string title, string letter)
        {
            // The form is shown before its fields are filled and 保存 is pressed. A refused save
            // leaves it open, and the duplicate test checks exactly that.
            form.Show();
            App.Field<CellText>(form, "cellText1").Value = title;
            App.Field<CellText>(form, "cellText3").Value = letter;
            App.Click(App.Field<CellBox>(form, "cellBox1"));
            return form;
        }

        [Fact]
        public void ProcessIsAddedChosenAndDeletedOnceConfirmed()
        {
            // The name is trimmed and lower-cased, so " Editor.EXE " is stored and selected as
            // "editor.exe".
            App.Ui(() => Pet.BedForm.ProcessAdd(" Editor.EXE ", null));
            Assert.Equal("editor.exe", Pet.ProcessName);
            Assert.Contains("\"editor.exe\"", File.ReadAllText(App.Profile));
            // A newly added process has no layout entries, so its area starts empty.
            Assert.Empty(App.Ui(() => Pet.BedForm.GetUserBed().Controls.Count == 0 ? "" : "boxes"));
            App.Ui(() => App.Find<Button>(Pet.BedForm, x => x.Text == "mouseplus.exe").PerformClick());
            Assert.Equal("mouseplus.exe", Pet.ProcessName);
            // Selecting mouseplus.exe puts one box in the area for each of its layout entries.
            Assert.Equal(Lay.GetLayout(Lay.GetProcessID("mouseplus.exe")).Count, App.Ui(() => Pet.BedForm.GetUserBed().Controls.Count));
            // Answering with cancel must keep the process, so its ID stays non-zero.
            App.Confirm(() => App.RightClick(App.Find<Button>(Pet.BedForm, x => x.Text == "editor.exe")), false);
            Assert.NotEqual(0, Lay.GetProcessID("editor.exe"));
            App.Confirm(() => App.RightClick(App.Find<Button>(Pet.BedForm, x => x.Text == "editor.exe")));
            Assert.Equal(0, Lay.GetProcessID("editor.exe"));
            Assert.DoesNotContain("editor.exe", File.ReadAllText(App.Profile));
            Assert.Null(App.Ui(() => App.Find<Button>(Pet.BedForm, x => x.Text == "editor.exe")));
        }

        [Fact]
        public void IconFileIsImportedAsAProcessPicture()
        {
            var ico = Path.Combine(Path.GetTempPath(), "picture.ICO");
            using (var file = File.Create(ico)) Properties.Resources.Mouse.Save(file);
            Bitmap image = null;
            // Import opens a modal file dialog, so it is posted, and the test thread fills in and
            // presses the dialog.
            Pet.LayoutForm.BeginInvoke((MethodInvoker)(() => image = Pet.Import()));
            Assert.True(App.Wait(() => App.Open<Form>().GetType().Name == "DialogForm"));
            App.Ui(() =>
            {
                // The dialog's file-name box is found as its combo box that is still empty.
                App.Find<ComboBox>(App.Open<Form>(), x => x.Text == "").Text = ico;
                App.Find<Button>(App.Open<Form>(), x => x.Text == "Open").PerformClick();
            });
            Assert.True(App.Wait(() => image != null));
            // Whatever the icon's own size, the imported picture comes back at 64x64.
            Assert.Equal(new Size(64, 64), image.Size);
        }

        [Fact]
        public void GroupIsAddedAndDeletedWithItsActionsOnceConfirmed()
        {
            App.Ui(() => Pet.BedForm.GroupAdd("工具"));
            var group = App.Ui(() => Group("工具"));
            // An empty letter is accepted and does not count as a repeat.
            App.Ui(() => Save(new FormAction() { Father = group }, "临时", ""));
            var action = Lay.GetActionID("临时", group.ID);
            Assert.NotEqual(0, action);
            // Right-clicking the group's title label and confirming removes the group together
            // with its actions.
            App.Confirm(() => App.RightClick(App.Find<Label>(Group("工具"), x => x.Text == "工具")));
            Assert.Equal(0, Lay.GetGroupID("工具"));
            Assert.DoesNotContain(Lay.Base.ListAction, x => x.ID == action);
            Assert.Null(App.Ui(() => Group("工具")));
            Assert.DoesNotContain("工具", File.ReadAllText(App.Profile));
        }

        [Fact]
        public void ActionIsAddedRenamedAndRefusedWhenItsTitleOrLetterRepeats()
        {
            App.Ui(() => Pet.BedForm.GroupAdd("编辑"));
            var group = App.Ui(() => Group("编辑"));
            App.Ui(() => Save(new FormAction() { Father = group }, "打开", "O"));
            Assert.Equal("O", Lay.Base.ListAction.Single(x => x.Title == "打开").Letter);
            Assert.Contains("打开", File.ReadAllText(App.Profile));
            Assert.NotNull(App.Ui(() => Box(Group("编辑"), "打开")));

            // A repeated title with a free letter, and a new title with a repeated letter, are
            // both refused. The form stays open and no second action is stored.
            foreach (var (title, letter) in new[] { ("打开", ""), ("关闭", "O") })
            {
                var form = App.Ui(() => Save(new FormAction() { Father = Group("编辑") }, title, letter));
                Assert.True(App.Ui(() => form.Visible));
                App.Ui(() => form.Close());
            }
            Assert.Single(Lay.Base.ListAction, x => x.GroupID == group.ID);

            // Setting Old instead of Father edits the existing action in place, so the group still
            // holds only one.
            App.Ui(() => Save(new FormAction() { Old = Box(Group("编辑"), "打开") }, "打开文件", "F"));
            var action = Lay.Base.ListAction.Single(x => x.GroupID == group.ID);
            Assert.Equal(("打开文件", "F"), (action.Title, action.Letter));
            Assert.NotNull(App.Ui(() => Box(Group("编辑"), "打开文件")));
        }

        [Fact]
        public void DeletingFromALayoutBoxRemovesTheActionWithItsScripts()
        {
            var group = App.Ui(() => Group("常用"));
            App.Ui(() => Save(new FormAction() { Father = group }, "待删", ""));
            var id = Lay.GetActionID("待删", group.ID);
            // The script is added straight to the list, to show that deleting the action also
            // removes its scripts.
            Lay.Base.ListScript.Add(new ClassScript() { ActionID = id, Style = "ScriptSleep", Data = "1" });
            App.Ui(() => Pet.BedForm.ProcessSelect("mouseplus.exe"));
            App.Ui(() => Pet.BedForm.GetUserBed().Drop(Box(Group("常用"), "待删"), new Point(50, 50)));
            // The right-click opens FormAction and waits for it, so it is posted rather than run
            // through Ui.
            Pet.LayoutForm.BeginInvoke((MethodInvoker)(() => App.RightClick(Box(Pet.BedForm.GetUserBed(), "待删"))));
            Assert.True(App.Wait(() => App.Open<FormAction>() != null));
            var form = App.Open<FormAction>();
            // The form is opened from the layout box, whose ID belongs to the layout entry and not
            // to the action.
            Assert.NotEqual(id, form.Old.ID);
            // cellBox2 starts the delete, which asks for confirmation first.
            App.Confirm(() => App.Click(App.Field<CellBox>(form, "cellBox2")));
            Assert.True(App.Wait(() => App.Open<FormAction>() == null));
            Assert.DoesNotContain(Lay.Base.ListAction, x => x.ID == id);
            Assert.DoesNotContain(Lay.Base.ListScript, x => x.ActionID == id);
            Assert.Null(App.Ui(() => Box(Pet.BedForm.GetUserBed(), "待删")));
        }

        [Fact]
        public void BoxDroppedFromTheRightIsPlacedInTheChosenLayoutAndMovedWithinIt()
        {
            App.Ui(() => Pet.BedForm.ProcessSelect("mouseplus.exe"));
            var bed = Pet.BedForm.GetUserBed();
            App.Ui(() => bed.Drop(Box(Group("常用"), "粘贴"), new Point(100, 100)));
            var layout = Lay.Base.ListLayout.Last();
            // A drop at (100,100) is stored at (60,80): the drop point is moved by (-40,-20).
            Assert.Equal((Lay.GetProcessID("mouseplus.exe"), new Point(60, 80)), (layout.ProcessID, layout.Location));
            App.Ui(() => bed.Drop(App.Find<CellBox>(bed, x => x.ID == layout.ID), new Point(200, 300)));
            // Moving the box within the area uses the same offset: (200,300) becomes (160,280),
            // both in the list and on screen.
            Assert.Equal(new Point(160, 280), Lay.Base.ListLayout.Single(x => x.ID == layout.ID).Location);
            Assert.Equal(new Point(160, 280), App.Ui(() => App.Find<CellBox>(bed, x => x.ID == layout.ID).Location));
            Assert.Contains("\"x\":160,\"y\":280", File.ReadAllText(App.Profile));
        }

        [Fact]
        public void ClosingTheEditorHidesItAndTheRightAreaKeepsItsScrollAcrossReloads()
        {
            // Closing only hides the editor, so it can be shown again without being rebuilt.
            App.Ui(() => Pet.BedForm.Close());
            Assert.False(App.Ui(() => Pet.BedForm.Visible || Pet.BedForm.IsDisposed));
            App.Ui(() => Pet.ShowForm(Pet.BedForm));
            // Five extra groups make the right area tall enough to scroll.
            for (var i = 0; i < 5; i++)
            {
                App.Ui(() => Pet.BedForm.GroupAdd("滚动" + i));
            }
            var box = Pet.BedForm.GetUserBox();
            App.Ui(() => box.ScrollValue = 120);
            // The scroll value may be clamped, so the value actually kept is read back and used
            // for the comparison.
            var kept = App.Ui(() => box.ScrollValue);
            Assert.True(kept > 0);
            // Saving an action reloads the right area, and the scroll position must survive that
            // reload.
            App.Ui(() => Save(new FormAction() { Old = Box(Group("常用"), "复制") }, "复制", "C"));
            Assert.Equal(kept, App.Ui(() => box.ScrollValue));
        }
    }
}
