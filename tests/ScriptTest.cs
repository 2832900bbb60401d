/*
 * Exercises the action editor FormAction: steps are added with palette buttons, edited, deleted
 * and inserted at the cursor, then saved through cellBox1 and read back with Lay.GetScript. The
 * saved action is reopened by setting Old to its box, and run from the editor with cellBox3.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MousePlus.Controls;
using MousePlus.Script;
using Xunit;

namespace MousePlus.Tests
{
    [Collection("App")]
    public class ScriptTest
    {
        /// <summary>
        /// The titles of the eight palette buttons, pressed in this order to add one step of each
        /// kind.
        /// </summary>
        static readonly string[] Palette = { "组合键", "输出文本", "等待毫秒", "运行", "内置功能", "网络请求", "窗口操作", "Cmd命令" };

        static UserScript Steps(FormAction form) => App.Find<UserScript>(form, x => true);

        static void Press(FormAction form, string title) => App.Click(App.Find<CellButton>(form, x => x.Title == title));

        /// <summary>
        /// The group 常用 in the editor's user box. New actions are created under it, and saved
        /// actions are looked up there.
        /// </summary>
        static CellGroup Common() => App.Find<CellGroup>(Pet.BedForm.GetUserBox(), x => x.Title == "常用");

        /// <summary>
        /// Opens the editor on an existing box, which loads that action's stored steps.
        /// </summary>
        static FormAction Edit(string title) => App.Ui(() =>
        {
            var form = new FormAction() { Old = App.Find<CellBox>(Common(), x => x.Title == title) };
            form.Show();
            return form;
        });

        [Fact]
        public void StepsOfEachKindAreAddedRemovedSavedInScreenOrderAndLoadedBack()
        {
            var form = App.Ui(() =>
            {
                // With the cursor at the origin, each palette press appends its step at the end.
                Cursor.Position = Point.Empty;
                var f = new FormAction() { Father = Common() };
                f.Show();
                App.Field<CellText>(f, "cellText1").Value = "八步";
                foreach (var title in Palette) Press(f, title);
                var steps = Steps(f).Flow.Controls.Cast<ScriptCell>().ToList();
                for (var i = 0; i < steps.Count; i++)
                {
                    // Data d0 to d7 marks each step's original place. After the insert at the
                    // front, saved[2] is original step 1 (d1) and saved[7] is original step 6
                    // (d6).
                    steps[i].Data = "d" + i;
                }
                ((ScriptText)steps[1]).Param = "模拟输出";
                ((ScriptRun)steps[3]).Param = "-a";
                ((ScriptForm)steps[6]).Way = "置顶";
                ((ScriptForm)steps[6]).Param = "Notepad";
                // Deleting step 7 leaves seven steps. Pressing 等待毫秒 with the cursor 10 px into the
                // first step then inserts a new ScriptSleep in front, which gives the eight names
                // checked below.
                App.Click(App.Find<CellBox>(steps[7], x => x.Title == "删除"));
                Cursor.Position = Steps(f).PointToScreen(new Point(50, steps[0].Top + 10));
                Press(f, "等待毫秒");
                return f;
            });
            Assert.Equal(new[] { "ScriptSleep", "ScriptKey", "ScriptText", "ScriptSleep", "ScriptRun", "ScriptBase", "ScriptUrl", "ScriptForm" },
                App.Ui(() => Steps(form).Flow.Controls.Cast<Control>().Select(x => x.Name).ToArray()));
            App.Ui(() => App.Click(App.Field<CellBox>(form, "cellBox1")));

            var id = Lay.GetActionID("八步", Lay.GetGroupID("常用"));
            var saved = Lay.GetScript(id);
            // Saving stores the steps in screen order with indexes 0 to 7 and no gaps.
            Assert.Equal(Enumerable.Range(0, 8), saved.Select(x => x.Index));
            Assert.Equal(("ScriptText", "d1", "模拟输出"), (saved[2].Style, saved[2].Data, saved[2].Param));
            Assert.Equal(("ScriptForm", "d6", "Notepad", "置顶"), (saved[7].Style, saved[7].Data, saved[7].Param, saved[7].Way));

            // A stored row with style ScriptGone matches no step kind. Since the reloaded list
            // must equal the eight saved rows, the editor leaves that row out.
            Lay.Base.ListScript.Add(new ClassScript() { ActionID = id, Index = 9, Style = "ScriptGone", Data = "x" });
            var reopened = Edit("八步");
            var loaded = App.Ui(() => Steps(reopened).Flow.Controls.Cast<ScriptCell>()
                .Select(x => (x.Name, x.Data, x.Param, (x as ScriptForm)?.Way)).ToList());
            Assert.Equal(saved.Select(x => (x.Style, x.Data, x.Param, x.Way)), loaded);
            App.Ui(() => reopened.Close());
        }

        [Fact]
        public void RunButtonRunsTheStepsOnScreenAndStoredStepsRunTheSame()
        {
            var form = App.Ui(() =>
            {
                Cursor.Position = Point.Empty;
                var f = new FormAction() { Father = Common() };
                f.Show();
                App.Field<CellText>(f, "cellText1").Value = "全选";
                Press(f, "组合键");
                Steps(f).Flow.Controls.Cast<ScriptCell>().Single().Data = "ControlKey+A";
                return f;
            });
            var mark = App.Mark();
            App.Ui(() => App.Click(App.Field<CellBox>(form, "cellBox3")));
            // Nothing is typed for 1500 ms after Run is clicked. The Ctrl+A sequence appears
            // later, followed by the 执行结束 tip.
            Assert.False(App.Wait(() => App.Log(mark).Contains("keybd_event 65 0 0"), 1500));
            Assert.True(App.Wait(() => App.Log(mark).Contains("keybd_event 17 0 0\nkeybd_event 65 0 0\nkeybd_event 65 0 2\nkeybd_event 17 0 2")));
            Assert.True(App.Tipped("执行结束"));

            App.Ui(() => App.Click(App.Field<CellBox>(form, "cellBox1")));
            var stored = Lay.GetScript(Lay.GetActionID("全选", Lay.GetGroupID("常用"))).Single();
            Assert.Equal(("ScriptKey", "ControlKey+A"), (stored.Style, stored.Data));
            mark = App.Mark();
            // The saved row run through Pet.RunScript produces the same key sequence as the
            // on-screen run.
            Pet.RunScript(Lay.GetScript(stored.ActionID));
            Assert.True(App.Wait(() => App.Log(mark).Contains("keybd_event 17 0 0\nkeybd_event 65 0 0\nkeybd_event 65 0 2\nkeybd_event 17 0 2")));
        }
    }
}
