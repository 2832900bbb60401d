using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MousePlus.Script;

namespace MousePlus.Controls
{
    /// <summary>
    /// FormAction's script area: the palette of steps on the left and the action's steps. A
    /// palette button adds its step at the end when clicked, or where it is dropped.
    /// </summary>
    public class CellMain : UserControl
    {
        private readonly UserScript script = new UserScript() { Dock = DockStyle.Fill, AllowDrop = true };
        private readonly FlowLayoutPanel palette = new FlowLayoutPanel() { Dock = DockStyle.Left, Width = 130, FlowDirection = FlowDirection.TopDown };

        public CellMain()
        {
            Controls.Add(script);
            Controls.Add(palette);
            foreach (var title in new[] { "组合键", "输出文本", "等待毫秒", "运行", "内置功能", "网络请求", "窗口操作", "Cmd命令" })
            {
                var button = new CellButton()
                {
                    Title = title,
                    Size = new Size(110, 40),
                    Margin = new Padding(10, 10, 0, 0),
                };
                button.Click += (s, e) => Pet.AddBox(script, button, out _);
                button.MouseMove += (s, e) =>
                {
                    if (e.Button == MouseButtons.Left && !button.ClientRectangle.Contains(e.Location))
                    {
                        button.DoDragDrop(button, DragDropEffects.Copy);
                    }
                };
                palette.Controls.Add(button);
            }
            script.DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(typeof(CellButton)) ? DragDropEffects.Copy : DragDropEffects.None;
            script.DragDrop += (s, e) => Pet.AddBox(script, (CellButton)e.Data.GetData(typeof(CellButton)), out _);
        }

        public void LoadBox(string group, string title)
        {
            Pet.LoadBox(group, title, script);
        }

        public void SaveScript(string group, string title)
        {
            Pet.SaveScript(group, title, script);
        }

        /// <summary>
        /// Runs the steps as they stand on screen, saved or not.
        /// </summary>
        public void RunScript()
        {
            var list = script.Flow.Controls.OfType<ScriptCell>().Select((cell, i) => new ClassScript()
            {
                Index = i,
                Style = cell.Name,
                Data = cell.Data,
                Param = cell.Param,
                Way = (cell as ScriptForm)?.Way,
            }).ToList();
            Pet.RunScript(list, true);
        }
    }
}
