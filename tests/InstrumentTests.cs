/*
 * Drives the real main window through ShellDriver to check the instrument operators: standby,
 * configuration, calibration, auto calibration, the model families and the About box. Each test
 * opens the workspace Lab in a fresh data folder. Before each click that opens a modal dialog, it
 * sets the dialog answer, because the driver's timer answers any open modal dialog with whichever
 * handler is set at that moment. Results are read from the recorded dialog texts, the status bar
 * panels, menu texts and the installation.log file in the data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.B1500.GuiModels;
using Xunit;

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// Instrument operators: standby, configuration, calibration, auto calibration, models.
    /// </summary>
    public class InstrumentTests
    {
        /// <summary>
        /// Presses the button in the dialog with the caption, then its close button; OK elsewhere.
        /// </summary>
        private static Func<Form, bool> Press(string caption, string button, string close = "Close")
        {
            // In the dialog with this caption the button is pressed first, and the dialog is then
            // closed with its close button or, lacking one, OK; any other dialog, such as an error
            // box, only gets close or OK. Returning false, when neither exists, makes the driver
            // cancel the dialog; for example Press("Standby", "Standby ON") turns standby on, then
            // closes the Standby dialog.
            return dialog =>
            {
                if (dialog.Text == caption) ShellDriver.AnswerWith(button)(dialog);
                return ShellDriver.AnswerWith(close)(dialog) || ShellDriver.AnswerWith("OK")(dialog);
            };
        }

        [Fact]
        public void StandbySwitchesTheMenuWordingAndIsSwitchedOffOnClosing()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Answer(Press("Standby", "Standby ON"));
                driver.Button("Standby").PerformClick();
                // Menu matches the text with access keys removed, but StartsWith checks the raw
                // text, so no access key may stand inside Standby OFF and.
                Assert.StartsWith("Standby OFF and", driver.Menu("File", "Standby OFF and E").Text);
                Assert.Contains("Standby: ON", driver.StatusPanels);

                // Cancelling the exit confirmation must leave the workspace open, since the same
                // item is pressed again below; the recorded dialog joins caption and message with
                // a colon.
                driver.Answer(ShellDriver.AnswerWith("Cancel"));
                driver.Menu("File", "Standby OFF and E").PerformClick();
                Assert.Contains(driver.Dialogs, d => d == Messages.InstructionForExitProgram + ": " + Messages.ConfirmationForStandbyOffAndExitProgram);

                // Confirming switches standby off and closes the workspace: the selector's Open
                // button returns, the File items regain their usual wording, and the last standby
                // line of the log ends with Standby Off.
                driver.Answer(ShellDriver.AnswerWith("OK"));
                driver.Menu("File", "Standby OFF and").PerformClick();
                driver.Until(() => driver.Button("Open") != null);
                Assert.Equal("E&xit", driver.Menu("File", "Exit").Text);
                Assert.Equal("&Close Workspace", driver.Menu("File", "Close Workspace").Text);
                Assert.EndsWith("Standby Off", File.ReadAllLines(Path.Combine(driver.Data, "installation.log")).Last(l => l.Contains("Standby ")));
            }
        }

        [Fact]
        public void ConfigurationIsRefusedWhileCalibrating()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                // The error box raised by Config has another caption, so Press answers it with OK;
                // the check needs the self-calibration still running when Config is pressed.
                driver.Answer(Press("Calibration", "Self-Calibration"));
                driver.Button("Calib").PerformClick();
                driver.Button("Config").PerformClick();
                Assert.StartsWith("Error: " + new Nls.CalibratingException().NlsMessage, driver.Dialogs.Last());
                Assert.DoesNotContain(driver.Dialogs, d => d.StartsWith("Configuration:"));
            }
        }

        [Fact]
        public void ARunLocksTheConfigurationAndStandbyLocksOnlyTheStandbyGroup()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                bool[] runLocks = null, standbyLocks = null;
                bool noteShown = false;
                // The Enabled flags of every check box and OK button of a dialog, in the
                // depth-first order in which All walks the controls.
                Func<Form, bool[]> locks = dialog => ShellDriver.All<Control>(dialog)
                    .Where(c => c is CheckBox || c.Text == "OK").Select(c => c.Enabled).ToArray();

                driver.Button("Single").PerformClick();
                driver.Answer(dialog => { runLocks = locks(dialog); return ShellDriver.AnswerWith("Cancel")(dialog); });
                driver.Button("Config").PerformClick();
                Assert.All(runLocks, enabled => Assert.False(enabled));

                driver.Until(() => driver.Button("Single").Enabled);
                driver.Answer(Press("Standby", "Standby ON"));
                driver.Button("Standby").PerformClick();
                driver.Answer(dialog =>
                {
                    standbyLocks = locks(dialog);
                    noteShown = ShellDriver.Find<Label>(dialog, l => l.Text.Contains("standby is on")).Visible;
                    return ShellDriver.AnswerWith("Cancel")(dialog);
                });
                driver.Button("Config").PerformClick();
                // With standby on, only the fifth control found stays enabled, and the label about
                // standby is visible.
                Assert.Equal(new[] { false, false, false, false, true }, standbyLocks);
                Assert.True(noteShown);
            }
        }

        [Fact]
        public void TheZeroCancelPanelOpensTheCalibrationOnItsPageAndShowsTheState()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                string page = null;
                // Records the tab the dialog opened on and turns SMU zero cancel on before
                // closing, which the status bar must then show.
                driver.Answer(dialog =>
                {
                    page = ShellDriver.Find<TabControl>(dialog).SelectedTab.Text;
                    ShellDriver.Find<CheckBox>(dialog, c => c.Text == "SMU Zero Cancel").Checked = true;
                    return ShellDriver.AnswerWith("Close")(dialog);
                });
                driver.ClickPanel("Zero Cancel");
                Assert.Equal("SMU Zero Cancel", page);
                Assert.Contains("Zero Cancel: ON", driver.StatusPanels);
            }
        }

        [Fact]
        public void TheAutoCalibrationDialogAppearsOnceAndCalibrates()
        {
            using (ShellDriver driver = new ShellDriver(autoCalSeconds: "0.5"))
            {
                driver.OpenWorkspace("Lab");
                driver.Answer(dialog =>
                {
                    ShellDriver.Find<CheckBox>(dialog, c => c.Text == "Auto calibration").Checked = true;
                    return ShellDriver.AnswerWith("Close")(dialog);
                });
                driver.Button("Calib").PerformClick();
                // The dialog is left open while further alarms fall due; they must not stack dialogs.
                DateTime shown = DateTime.MaxValue;
                int mostOpen = 0;
                driver.Answer(dialog =>
                {
                    if (dialog.Text != "Automatic Calibration") return ShellDriver.AnswerWith("OK")(dialog);
                    // Every 100 ms tick comes back here while the dialog stays up, so a second
                    // copy with this caption would raise mostOpen above 1.
                    mostOpen = Math.Max(mostOpen, Application.OpenForms.Cast<Form>().Count(f => f.Text == dialog.Text));
                    if (shown == DateTime.MaxValue) shown = DateTime.Now;
                    // Returning true without a press keeps the dialog open, since the driver
                    // cancels only on false; after 1.5 s, three 0.5 s alarm intervals, Calibrate
                    // is pressed.
                    return DateTime.Now - shown < TimeSpan.FromSeconds(1.5) || ShellDriver.AnswerWith("Calibrate")(dialog);
                });
                driver.Until(() => File.ReadAllText(Path.Combine(driver.Data, "installation.log")).Contains("Self-calibration started"));
                Assert.Equal(1, mostOpen);

                // Back at the workspace prompt, a due calibration is still asked for.
                bool askedAtPrompt = false;
                driver.Answer(dialog =>
                {
                    // Or-ing keeps the flag once set; the Open button shows the workspace is
                    // already closed when the alarm comes, and Later defers the calibration.
                    askedAtPrompt |= dialog.Text == "Automatic Calibration" && driver.Button("Open") != null;
                    return ShellDriver.AnswerWith("Later")(dialog) || ShellDriver.AnswerWith("OK")(dialog);
                });
                driver.Menu("File", "Close Workspace").PerformClick();
                driver.Until(() => askedAtPrompt);
            }
        }

        [Theory]
        [InlineData("AgB1505A", true)]
        [InlineData("Ag4156C", false)]
        public void EachModelFamilyOpensAWorkspaceWithItsOperators(string model, bool matrix)
        {
            using (ShellDriver driver = new ShellDriver(model))
            {
                driver.OpenWorkspace("Lab");
                Assert.Equal(matrix, driver.Button("Matrix") != null);
                driver.Answer(ShellDriver.AnswerWith("Close"));
                driver.Button("Calib").PerformClick();
                Assert.Contains(driver.Dialogs, d => d.StartsWith("Calibration:"));
            }
        }

        [Fact]
        public void AboutThisInstrumentShowsTheModelAndTheServiceLog()
        {
            using (ShellDriver driver = new ShellDriver("Ag4155C"))
            {
                driver.OpenWorkspace("Lab");
                driver.Menu("Help", "About This Instrument").PerformClick();
                // Workspace opened: Lab is the line the service logs on opening; the default OK
                // answer closes the box.
                Assert.Contains(driver.Dialogs, d => d.StartsWith("About This Instrument:") && d.Contains("Model: Ag4155C") && d.Contains("Workspace opened: Lab"));
            }
        }
    }
}
