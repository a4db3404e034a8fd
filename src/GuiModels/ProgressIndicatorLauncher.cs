/*
 * Opens a modeless, topmost progress window centred over a given screen rectangle and returns it
 * as IProgressIndicator. Begin sets the bar's range and resets it. Each PerformStepEvents call
 * advances the bar by one, shows a text and pumps pending window messages, so the window repaints
 * and its Cancel button can be clicked while the caller works. End, or Cancel, closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.B1500.GuiModels
{
    /// <summary>
    /// Opens a small progress window centred on an area of the screen.
    /// </summary>
    public class ProgressIndicatorLauncher
    {
        private readonly Rectangle area;

        public ProgressIndicatorLauncher(Rectangle area)
        {
            this.area = area;
        }

        public IProgressIndicator ShowProgressIndicator()
        {
            ProgressWindow window = new ProgressWindow();
            // Integer division centres the window. For an area at (100, 50) of 800 by 600 and a
            // window 330 by 120, the location is (100 + 235, 50 + 240) = (335, 290).
            window.Location = new Point(area.Left + (area.Width - window.Width) / 2, area.Top + (area.Height - window.Height) / 2);
            window.Show();
            // Paints at once, since no message loop may run before the first step.
            window.Refresh();
            return window;
        }

        /// <summary>
        /// The progress window: a text, a bar and a Cancel button that closes it.
        /// </summary>
        private class ProgressWindow : Form, IProgressIndicator
        {
            private readonly Label label = new Label();
            private readonly ProgressBar bar = new ProgressBar();
            private readonly Button cancel = new Button();

            public ProgressWindow()
            {
                Text = "Progress";
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                ControlBox = false;
                ShowInTaskbar = false;
                TopMost = true;
                // Manual keeps the Location that the launcher sets.
                StartPosition = FormStartPosition.Manual;
                ClientSize = new Size(320, 96);
                label.Bounds = new Rectangle(12, 8, 296, 20);
                bar.Bounds = new Rectangle(12, 32, 296, 20);
                // A step of one makes the range given to Begin the number of steps; PerformStep
                // stops at Maximum.
                bar.Step = 1;
                cancel.Text = "Cancel";
                cancel.Bounds = new Rectangle(233, 62, 75, 26);
                // Cancel only calls End; no flag is set for the caller.
                cancel.Click += delegate { End(); };
                Controls.AddRange(new Control[] { label, bar, cancel });
            }

            public void Begin(int minimum, int maximum)
            {
                bar.Minimum = minimum;
                bar.Maximum = maximum;
                bar.Value = minimum;
            }

            public void SetCancelVisible(bool visible)
            {
                cancel.Visible = visible;
            }

            public void PerformStepEvents(string text)
            {
                bar.PerformStep();
                label.Text = text;
                // Repaints first, then handles pending input such as a Cancel click.
                Refresh();
                Application.DoEvents();
            }

            public void End()
            {
                Close();
            }
        }
    }
}
