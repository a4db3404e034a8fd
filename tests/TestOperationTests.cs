using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.B1500.Profile;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Xunit;

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// Test operation: run, test setups, data and data displays (issue 5).
    /// </summary>
    public class TestOperationTests
    {
        private static string TestScreenText(ShellDriver driver)
        {
            Control screen = ShellDriver.Find<Control>(driver.Form, c => c.GetType().Name == "TestOperationUI");
            return string.Join(" ", ShellDriver.All<Control>(screen).Select(c => c.Text));
        }

        private static string LongSetup()
        {
            string path = Path.Combine(ShellDriver.NewFolder(), "long.xts");
            new TestSetup(new TestProfile("Long Sweep", "Slow sweep"), 0, 1, 0.005, 0.1).Save(path);
            return path;
        }

        [Fact]
        public void ImportExportRoundTripAndABadFileChangesNothing()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                Assert.Contains("IV Sweep", TestScreenText(driver));

                driver.Answer(ShellDriver.AnswerFile(LongSetup()));
                driver.Menu("File", "Import").PerformClick();
                Assert.Contains("Long Sweep", TestScreenText(driver));

                string exported = Path.Combine(ShellDriver.NewFolder(), "copy.xts");
                string offered = null;
                driver.Answer(ShellDriver.AnswerFile(exported, name => offered = name));
                driver.Menu("File", "Export").PerformClick();
                Assert.Equal("Long Sweep", offered);
                Assert.Equal(Path.GetDirectoryName(exported), driver.Field<SaveFileDialog>("testSetupExportDialog").InitialDirectory);
                Assert.Equal(0.005, TestSetup.Load(exported).Step);

                string bad = Path.Combine(ShellDriver.NewFolder(), "bad.xts");
                File.WriteAllText(bad, "<Other/>");
                driver.Answer(ShellDriver.AnswerFile(bad));
                driver.Menu("File", "Import").PerformClick();
                Assert.Contains(driver.Dialogs, d => d.StartsWith("Error:") && d.Contains("bad.xts"));
                Assert.Contains("Long Sweep", TestScreenText(driver));
            }
        }

        [Fact]
        public void AFailedExportKeepsTheDialogOpen()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                SaveFileDialog dialog = driver.Field<SaveFileDialog>("testSetupExportDialog");
                dialog.FileName = Path.Combine(ShellDriver.NewFolder(), "missing", "copy.xts");
                System.ComponentModel.CancelEventArgs ok = new System.ComponentModel.CancelEventArgs();
                typeof(StaShellForm).GetMethod("testSetupExportDialog_FileOk", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(driver.Form, new object[] { dialog, ok });
                Assert.True(ok.Cancel);
                Assert.Single(driver.Dialogs);
            }
        }

        [Fact]
        public void ARunLocksTheShellUntilItEndsAndLeavesItsResultAsWorkingData()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Popup("File");
                Assert.False(driver.Menu("File", "Save Data").Enabled);

                driver.Answer(ShellDriver.AnswerFile(LongSetup()));
                driver.Menu("File", "Import").PerformClick();
                driver.Button("Single").PerformClick();
                driver.Until(() => !driver.Button("Single").Enabled);
                driver.Popup("File");
                Assert.False(driver.Menu("File", "Exit").Enabled);
                Assert.False(driver.Menu("File", "Close Workspace").Enabled);
                Assert.False(driver.Menu("File", "Import").Enabled);
                Assert.False(driver.Menu("File", "Save Data").Enabled);

                driver.Answer(ShellDriver.AnswerWith("OK"));
                int shown = driver.Dialogs.Count;
                driver.Form.Close();
                Assert.False(driver.Form.IsDisposed);
                Assert.StartsWith("Close", driver.Dialogs[shown]);

                driver.Until(() => driver.Button("Single").Enabled);
                driver.Popup("File");
                Assert.True(driver.Menu("File", "Exit").Enabled);
                Assert.True(driver.Menu("File", "Save Data").Enabled);
                Assert.Contains("201", TestScreenText(driver));
            }
        }

        [Fact]
        public void SaveDataWritesEachFormat()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Run();
                string folder = ShellDriver.NewFolder();
                foreach (string name in new[] { "data.txt", "data.csv", "data.xml", "data.png" })
                {
                    driver.Answer(ShellDriver.AnswerFile(Path.Combine(folder, name)));
                    driver.Menu("File", "Save Data").PerformClick();
                }
                string[] text = File.ReadAllLines(Path.Combine(folder, "data.txt"));
                Assert.Equal(12, text.Length);
                Assert.Equal(new[] { "1", "0.001" }, text[11].Split('\t').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Assert.Contains("0.5,0.0005", File.ReadAllText(Path.Combine(folder, "data.csv")));
                Assert.Contains("Workbook", File.ReadAllText(Path.Combine(folder, "data.xml")));
                using (Image picture = Image.FromFile(Path.Combine(folder, "data.png")))
                {
                    Assert.True(picture.Width > 0);
                }
                Assert.Empty(driver.Dialogs.Where(d => d.StartsWith("Error:")));

                // An enhanced metafile is written where the platform can, else its error is shown.
                string emf = Path.Combine(folder, "data.emf");
                driver.Answer(ShellDriver.AnswerFile(emf));
                driver.Menu("File", "Save Data").PerformClick();
                Assert.True(File.Exists(emf) ? new FileInfo(emf).Length > 0 : driver.Dialogs.Any(d => d.StartsWith("Error:") && d.Contains("metafile")));
            }
        }

        [Fact]
        public void AComplianceHitIsShownThroughTheBaseMessageBox()
        {
            using (ShellDriver driver = new ShellDriver(dutOhms: "1"))
            {
                driver.OpenWorkspace("Lab");
                driver.Button("Single").PerformClick();
                driver.Until(() => driver.Dialogs.Any(d => d.Contains("SMU1 reached compliance")));
            }
        }

        [Fact]
        public void TheDataDisplayShowsAndTheMenuIsCheckedWhileItIsVisible()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Popup("Data Display");
                Assert.False(driver.Menu("Data Display", "Show Data Display").Checked);
                driver.Button("Graph").PerformClick();
                driver.Until(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "Data Display" && f.Visible));
                driver.Popup("Data Display");
                Assert.True(driver.Menu("Data Display", "Show Data Display").Checked);

                // Multi display: each run opens another display.
                ShellDriver.All<StatusBar>(driver.Form).Single();
                typeof(StatusBar).GetMethod("OnPanelClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(ShellDriver.All<StatusBar>(driver.Form).Single(), new object[] { PanelClick(driver, "Multi Display") });
                driver.Run();
                Assert.Equal(2, Application.OpenForms.Cast<Form>().Count(f => f.Text.StartsWith("Data Display")));
            }
        }

        [Fact]
        public void ActivatingTheMainWindowDuringARunClosesTheDisplayReceivingIt()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Answer(ShellDriver.AnswerFile(LongSetup()));
                driver.Menu("File", "Import").PerformClick();
                driver.Button("Graph").PerformClick();
                Form display = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Data Display");
                driver.Button("Single").PerformClick();
                typeof(Form).GetMethod("OnActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(driver.Form, new object[] { EventArgs.Empty });
                Assert.True(display.IsDisposed);
            }
        }

        [Fact]
        public void AutoExportAndAutoRecordWriteEachFinishedRun()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                string folder = Path.Combine(ShellDriver.NewFolder(), "export");
                driver.Answer(dialog =>
                {
                    foreach (CheckBox box in ShellDriver.All<CheckBox>(dialog)) box.Checked = true;
                    ShellDriver.Find<TextBox>(dialog).Text = folder;
                    return ShellDriver.AnswerWith("OK")(dialog);
                });
                typeof(StatusBar).GetMethod("OnPanelClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(ShellDriver.All<StatusBar>(driver.Form).Single(), new object[] { PanelClick(driver, "Auto Record") });
                Assert.Contains("Auto Export: ON", ShellDriver.All<StatusBar>(driver.Form).Single().Panels.Cast<StatusBarPanel>().Select(p => p.Text));
                driver.Run();
                Assert.Single(Directory.GetFiles(folder, "IV Sweep_*.csv"));
                Assert.Single(Directory.GetFiles(Path.Combine(driver.Data, "Workspaces", "Lab", "Records"), "IV Sweep_*.csv"));
            }
        }

        internal static StatusBarPanelClickEventArgs PanelClick(ShellDriver driver, string label)
        {
            StatusBarPanel panel = ShellDriver.All<StatusBar>(driver.Form).Single().Panels.Cast<StatusBarPanel>().First(p => p.Text.StartsWith(label));
            return new StatusBarPanelClickEventArgs(panel, MouseButtons.Left, 1, 0, 0);
        }
    }
}
