/*
 * Shows a short coloured notice that closes itself, centred near the bottom of the screen the
 * cursor is on. The three public entry points differ only in colour and how long the notice stays.
 * The shared Show method posts all form work to the thread that owns Pet.LayoutForm, so callers on
 * any thread return at once. There it sizes the borderless form to its label, places it, shows it
 * and starts a one-shot timer that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MousePlus
{
    /// <summary>
    /// A short floating notice near the bottom of the screen that closes itself. It may be called
    /// from any thread: the notice is created on the UI thread through Pet.LayoutForm.
    /// </summary>
    class Tip : Form
    {
        public static void ShowOk(string msg, int ms = 1500)
        {
            Show(msg, Color.SeaGreen, ms);
        }

        public static void ShowWarning(string msg)
        {
            Show(msg, Color.DarkOrange, 2500);
        }

        public static void ShowError(string msg)
        {
            Show(msg, Color.Firebrick, 4000);
        }

        private static void Show(string msg, Color color, int ms)
        {
            // BeginInvoke queues the delegate and returns without waiting, and it needs
            // Pet.LayoutForm's handle to exist already.
            Pet.LayoutForm.BeginInvoke(new Action(delegate
            {
                var tip = new Tip();
                tip.label.Text = msg;
                tip.BackColor = color;
                var area = Screen.FromPoint(Cursor.Position).WorkingArea;
                // The label sits at (20,10), so adding (40,20) leaves 20 pixels each side and 10
                // above and below; a 200x22 label gives a 240x42 notice.
                tip.Size = tip.label.PreferredSize + new Size(40, 20);
                // With a working area at left 0 and width 1920, a 240-wide notice lands at x =
                // 840, and its bottom edge sits 80 pixels above the area's bottom.
                tip.Location = new Point(area.Left + (area.Width - tip.Width) / 2, area.Bottom - tip.Height - 80);
                tip.Show();
                // This is the Windows Forms timer, so Tick runs on the UI thread. Disposing it on
                // its first tick makes it fire only once.
                var timer = new Timer() { Interval = ms };
                timer.Tick += (s, e) =>
                {
                    timer.Dispose();
                    tip.Close();
                };
                timer.Start();
            }));
        }

        /// <summary>
        /// A maximum width of 600 with height 0 wraps longer text onto more lines and leaves the
        /// height unbounded.
        /// </summary>
        private readonly Label label = new Label()
        {
            AutoSize = true,
            MaximumSize = new Size(600, 0),
            ForeColor = Color.White,
            Location = new Point(20, 10),
        };

        private Tip()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Font = new Font("微软雅黑", 12F);
            Controls.Add(label);
        }

        /// <summary>
        /// The notice appears without taking focus from the window the user is working in.
        /// </summary>
        protected override bool ShowWithoutActivation => true;
    }
}
