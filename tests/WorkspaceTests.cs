/*
 * Covers the shell's workspace selector. The tests open a workspace by button or by Enter, refuse
 * an empty name, and close back to the selector. They also open the last workspace directly on the
 * next start, and fall back to the selector when that workspace fails to load. Several tests reuse
 * one data folder across successive ShellDriver instances, so what one start writes to disk
 * decides how the next start behaves.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// Workspace selector, batch start, close and switch.
    /// </summary>
    public class WorkspaceTests
    {
        [Fact]
        public void OpeningAWorkspaceFromTheSelectorShowsTheTestScreen()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                // Opening creates the workspace's folder under Workspaces in the data folder, and
                // no Progress form may be left open afterwards.
                Assert.True(Directory.Exists(Path.Combine(driver.Data, "Workspaces", "Lab")));
                Assert.True(driver.Menu("File", "Import Test Setup").Visible);
                Assert.Contains(ShellDriver.All<StatusBar>(driver.Form).Single().Panels.Cast<StatusBarPanel>(), p => p.Text == "Lab");
                Assert.True(ShellDriver.Find<Control>(driver.Form, c => c.GetType().Name == "AdministrationUI").Visible);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Text == "Progress");
            }
        }

        [Fact]
        public void EnterInTheSelectorOpensTheWorkspace()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.Until(() => driver.Button("Open") != null);
                ShellDriver.Find<TextBox>(driver.Form).Text = "Lab";
                // OnKeyPress is protected, so after the name is typed into the selector's text
                // box, an Enter key press is raised on the form through reflection.
                typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(driver.Form, new object[] { new KeyPressEventArgs('\r') });
                driver.Until(() => driver.Menu("File", "Close Workspace").Visible);
            }
        }

        [Fact]
        public void AnEmptyNameIsRefusedAndCreatesNothing()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.Until(() => driver.Button("Open") != null);
                // The name box is still empty, so the click must be refused with one dialog while
                // the selector stays.
                driver.Button("Open").PerformClick();
                driver.Until(() => driver.Dialogs.Count == 1);
                Assert.NotNull(driver.Button("Open"));
                // Passes when Workspaces was never created or holds no folder.
                Assert.False(Directory.Exists(Path.Combine(driver.Data, "Workspaces")) &&
                    Directory.GetDirectories(Path.Combine(driver.Data, "Workspaces")).Any());
            }
        }

        [Fact]
        public void ClosingReturnsToTheSelectorAndCancelKeepsTheWorkspace()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                // Cancel on the close question must leave the workspace open. OK then returns to
                // the selector, hiding the workspace menu item, the administration screen and the
                // status bar panels.
                driver.Answer(ShellDriver.AnswerWith("Cancel"));
                driver.Menu("File", "Close Workspace").PerformClick();
                Assert.True(driver.Menu("File", "Close Workspace").Visible);

                driver.Answer(ShellDriver.AnswerWith("OK"));
                driver.Menu("File", "Close Workspace").PerformClick();
                driver.Until(() => driver.Button("Open") != null);
                Assert.False(driver.Menu("File", "Close Workspace").Visible);
                Assert.False(ShellDriver.Find<Control>(driver.Form, c => c.GetType().Name == "AdministrationUI").Visible);
                Assert.False(ShellDriver.All<StatusBar>(driver.Form).Single().ShowPanels);
            }
        }

        /// <summary>
        /// A data folder whose workspace "Lab" was opened with "open directly next time" ticked.
        /// </summary>
        private static string OpenLabDirectlyNextTime()
        {
            string data = ShellDriver.NewFolder();
            using (ShellDriver driver = new ShellDriver(data: data))
            {
                driver.Until(() => driver.Button("Open") != null);
                // Ticks the selector's first check box before opening Lab. Disposing the driver
                // ends this start, so the returned folder can be reused by a later one.
                ShellDriver.Find<CheckBox>(driver.Form).Checked = true;
                driver.OpenWorkspace("Lab");
            }
            return data;
        }

        [Fact]
        public void OpenDirectlyStartsTheLastWorkspaceWithoutTheSelectorOnce()
        {
            string data = OpenLabDirectlyNextTime();
            using (ShellDriver driver = new ShellDriver(data: data))
            {
                driver.Until(() => driver.Menu("File", "Close Workspace").Visible);
                // The second start reaches the workspace without showing the selector.
                Assert.Null(driver.Button("Open"));

                // After the user closes it, the selector shows rather than reopening it.
                driver.Menu("File", "Close Workspace").PerformClick();
                driver.Until(() => driver.Button("Open") != null);
                // Pumping for half a second gives the shell time to reopen the workspace, so the
                // selector still being there shows it did not.
                driver.Pump(0.5);
                Assert.NotNull(driver.Button("Open"));
            }
        }

        [Fact]
        public void AWorkspaceThatFailsToLoadShowsTheErrorClosesAndFallsBackToTheSelector()
        {
            string data = OpenLabDirectlyNextTime();
            // Replacing the working setup with text that is not XML makes loading Lab fail on the
            // next direct start.
            File.WriteAllText(Path.Combine(data, "Workspaces", "Lab", "WorkingSetup.xml"), "garbage");
            using (ShellDriver driver = new ShellDriver(data: data))
            {
                // That start must show exactly one dialog and close its form.
                driver.Until(() => driver.Form.IsDisposed);
                Assert.Single(driver.Dialogs);
            }
            // A further start with the same data folder shows the selector instead of trying Lab
            // again.
            using (ShellDriver driver = new ShellDriver(data: data))
            {
                driver.Until(() => driver.Button("Open") != null);
            }
        }
    }
}
