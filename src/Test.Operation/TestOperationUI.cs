using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.B1500.Test.Methods.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The test screen: the working setup and the state of the last run.
    /// </summary>
    public class TestOperationUI : UserControl
    {
        /// <summary>
        /// The working setup's name.
        /// </summary>
        private readonly Label setupName;

        /// <summary>
        /// The working setup's sweep values.
        /// </summary>
        private readonly Label sweepValues;

        /// <summary>
        /// The state of the last run.
        /// </summary>
        private readonly Label runState;

        /// <summary>
        /// Builds the screen with no setup shown.
        /// </summary>
        public TestOperationUI()
        {
            BackColor = SystemColors.Window;
            // Docked to the top, the last added label comes first.
            runState = AddLabel("runState", 60, 12F, FontStyle.Regular);
            sweepValues = AddLabel("sweepValues", 130, 12F, FontStyle.Regular);
            setupName = AddLabel("setupName", 50, 16F, FontStyle.Bold);
            ShowSetup(null);
            ShowRunState("No test has run.");
        }

        /// <summary>
        /// Shows the setup's name and sweep values.
        /// </summary>
        /// <param name="setup">The working setup, or null for none.</param>
        public void ShowSetup(ITestSetup setup)
        {
            if (setup == null)
            {
                setupName.Text = "No test setup";
                sweepValues.Text = String.Empty;
                return;
            }
            setupName.Text = setup.Profile.Name;
            sweepValues.Text = DescribeSweep(setup);
        }

        /// <summary>
        /// Shows the state of the last run.
        /// </summary>
        public void ShowRunState(string text)
        {
            runState.Text = text;
        }

        /// <summary>
        /// The sweep values of a setup, one per line.
        /// </summary>
        public static string DescribeSweep(ITestSetup setup)
        {
            return String.Format(
                "SMU1 voltage sweep\r\nStart: {0} V\r\nStop: {1} V\r\nStep: {2} V\r\nCompliance: {3} A",
                setup.Start, setup.Stop, setup.Step, setup.Compliance);
        }

        /// <summary>
        /// Adds a label docked to the top.
        /// </summary>
        private Label AddLabel(string name, int height, float size, FontStyle style)
        {
            Label label = new Label();
            label.Name = name;
            label.Dock = DockStyle.Top;
            label.Height = height;
            label.Padding = new Padding(16, 8, 16, 0);
            label.Font = new Font(Font.FontFamily, size, style);
            Controls.Add(label);
            return label;
        }
    }
}
