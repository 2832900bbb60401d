using System.Drawing;
using System.Windows.Forms;
using MousePlus.Controls;

namespace MousePlus
{
    /// <summary>
    /// The tray icon's right-click menu: open the editor, disable or enable, exit.
    /// </summary>
    public class FormFit : Form
    {
        private readonly CellBox open = new CellBox() { Title = "打开", Location = new Point(0, 0) };
        private readonly CellBox disable = new CellBox() { Location = new Point(0, 40) };
        private readonly CellBox exit = new CellBox() { Title = "退出", Location = new Point(0, 80) };

        public FormFit()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            Font = new Font("微软雅黑", 12F);
            ClientSize = new Size(120, 120);
            foreach (var cell in new[] { open, disable, exit })
            {
                cell.Size = new Size(120, 40);
                Controls.Add(cell);
            }
            open.Click += (s, e) =>
            {
                Hide();
                Pet.ShowForm(Pet.BedForm);
            };
            disable.Click += (s, e) =>
            {
                Hide();
                Pet.DisableChange();
            };
            exit.Click += (s, e) =>
            {
                Pet.Notify.Visible = false;
                Hook.UnInstallMouseHook();
                Application.Exit();
            };
            VisibleChanged += (s, e) => disable.Title = Pet.StateDisable ? "启用" : "禁用";
            Deactivate += (s, e) => Hide();
        }
    }
}
