/*
 * Exercises the test-operation screen of an opened Lab workspace through ShellDriver: importing
 * and exporting setups, running, saving data in several formats, data displays, auto export and
 * record, the matrix dialog and the About text. Dialogs are answered by callbacks queued with
 * driver.Answer before the action that opens them, and the messages shown are read back from
 * driver.Dialogs. Private handlers and protected Control or Form methods are invoked through
 * reflection where a test needs an event that no public call raises. LongSetup supplies a saved
 * setup whose run lasts long enough to watch the shell while it is busy.
 */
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
    /// Test operation: run, test setups, data and data displays.
    /// </summary>
    public class TestOperationTests
    {
        private static string TestScreenText(ShellDriver driver)
        {
            // Joins, with spaces, the text of every control under the first control whose type is
            // named TestOperationUI, so a test can look for a setup name or a number anywhere on
            // that screen.
            Control screen = ShellDriver.Find<Control>(driver.Form, c => c.GetType().Name == "TestOperationUI");
            return string.Join(" ", ShellDriver.All<Control>(screen).Select(c => c.Text));
        }

        private static string LongSetup()
        {
            string path = Path.Combine(ShellDriver.NewFolder(), "long.xts");
            // Saves a setup named Long Sweep whose step, 0.005, is read back after export; its run
            // is used wherever a test needs the shell to stay busy for a while.
            new TestSetup(new TestProfile("Long Sweep", "Slow sweep"), 0, 1, 0.005, 0.1).Save(path);
            return path;
        }

        [Fact]
        public void ImportExportRoundTripAndABadFileChangesNothing()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                // Before any import, the screen shows the workspace's IV Sweep setup.
                Assert.Contains("IV Sweep", TestScreenText(driver));

                // The answer is queued before the click that opens the file dialog.
                driver.Answer(ShellDriver.AnswerFile(LongSetup()));
                driver.Menu("File", "Import").PerformClick();
                Assert.Contains("Long Sweep", TestScreenText(driver));

                string exported = Path.Combine(ShellDriver.NewFolder(), "copy.xts");
                string offered = null;
                // The callback records the file name the export dialog proposes, which must be the
                // current setup's name. Afterwards, the dialog's InitialDirectory must be the
                // folder just saved to.
                driver.Answer(ShellDriver.AnswerFile(exported, name => offered = name));
                driver.Menu("File", "Export").PerformClick();
                Assert.Equal("Long Sweep", offered);
                Assert.Equal(Path.GetDirectoryName(exported), driver.Field<SaveFileDialog>("testSetupExportDialog").InitialDirectory);
                // Loading the exported file and comparing Step with the 0.005 written by LongSetup
                // shows that the setup itself was written.
                Assert.Equal(0.005, TestSetup.Load(exported).Step);

                string bad = Path.Combine(ShellDriver.NewFolder(), "bad.xts");
                // This is well-formed XML with an unexpected root. Importing it must raise an
                // Error: dialog naming the file and leave Long Sweep on screen.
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
                // The target folder does not exist, so the save fails.
                dialog.FileName = Path.Combine(ShellDriver.NewFolder(), "missing", "copy.xts");
                System.ComponentModel.CancelEventArgs ok = new System.ComponentModel.CancelEventArgs();
                // The FileOk handler is called directly with a fresh CancelEventArgs. Setting
                // Cancel to true is what keeps a file dialog open, and exactly one message must
                // explain the failure.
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
                // With no run yet, Save Data is expected to be greyed.
                Assert.False(driver.Menu("File", "Save Data").Enabled);

                driver.Answer(ShellDriver.AnswerFile(LongSetup()));
                driver.Menu("File", "Import").PerformClick();
                // The Single button found before the run is kept to show that the run replaces it.
                // Once a disabled Single button is found, the original must be disposed, so later
                // checks always look the button up again.
                Button idleKey = driver.Button("Single");
                idleKey.PerformClick();
                driver.Until(() => !driver.Button("Single").Enabled);
                Assert.True(idleKey.IsDisposed);

                // Ctrl+W is refused as the greyed menu item is.
                driver.Answer(ShellDriver.AnswerWith("OK"));
                driver.Shortcut(Keys.Control | Keys.W);
                // Pumping messages for 0.3 s gives the shortcut time to show any dialog. The
                // queued OK would answer such a question, but the checks below require that none
                // was asked and that the workspace stayed open.
                driver.Pump(0.3);
                Assert.True(driver.Menu("File", "Close Workspace").Visible);
                Assert.False(driver.Button("Single").Enabled);
                Assert.DoesNotContain(driver.Dialogs, d => d.EndsWith("close the workspace?"));

                driver.Popup("File");
                Assert.False(driver.Menu("File", "Exit").Enabled);
                Assert.False(driver.Menu("File", "Close Workspace").Enabled);
                Assert.False(driver.Menu("File", "Import").Enabled);
                Assert.False(driver.Menu("File", "Save Data").Enabled);

                int shown = driver.Dialogs.Count;
                // Closing the form mid-run must be stopped. The form survives, and the first new
                // dialog, at index shown, starts with Close.
                driver.Form.Close();
                Assert.False(driver.Form.IsDisposed);
                Assert.StartsWith("Close", driver.Dialogs[shown]);

                // Single turns enabled again only once the long run has ended.
                driver.Until(() => driver.Button("Single").Enabled);
                // Once the run has ended, Ctrl+W asks to close the workspace.
                driver.Answer(ShellDriver.AnswerWith("Cancel"));
                driver.Shortcut(Keys.Control | Keys.W);
                Assert.Contains(driver.Dialogs, d => d.EndsWith("close the workspace?"));
                driver.Popup("File");
                Assert.True(driver.Menu("File", "Exit").Enabled);
                Assert.True(driver.Menu("File", "Save Data").Enabled);
                // 201 equals 1 / 0.005 + 1, the inclusive count of values from 0 to 1 in steps of
                // 0.005, as passed to LongSetup.
                Assert.Contains("201", TestScreenText(driver));
            }
        }

        /// <summary>
        /// Queues the path as the answer to the save dialog, then clicks Save Data. In
        /// SaveDataWritesEachFormat, only the path's extension differs between the formats written.
        /// </summary>
        private static void SaveData(ShellDriver driver, string path)
        {
            driver.Answer(ShellDriver.AnswerFile(path));
            driver.Menu("File", "Save Data").PerformClick();
        }

        [Fact]
        public void SaveDataWritesEachFormat()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Run();
                string folder = ShellDriver.NewFolder();
                // One save is made per extension, and none may raise an Error: dialog.
                foreach (string name in new[] { "data.csv", "data.xml", "data.png", "data.emf" })
                    SaveData(driver, Path.Combine(folder, name));
                Assert.DoesNotContain(driver.Dialogs, d => d.StartsWith("Error:"));
                string[] text = File.ReadAllLines(Path.Combine(folder, "data.csv"));
                Assert.Equal(12, text.Length);
                Assert.StartsWith("0.3,", text[4]);
                Assert.Equal("1,0.001", text[11]);
                Assert.Contains("Workbook", File.ReadAllText(Path.Combine(folder, "data.xml")));
                using (Image picture = Image.FromFile(Path.Combine(folder, "data.png")))
                {
                    // The PNG is 640 by 480 pixels, which the metafile's bounds below repeat as
                    // the inclusive rectangle from 0,0 to 639,479.
                    Assert.Equal(new Size(640, 480), picture.Size);
                }

                // The metafile: a header with the picture's bounds, a stretched bitmap of the picture, the end.
                byte[] emf = File.ReadAllBytes(Path.Combine(folder, "data.emf"));
                // Byte 40 of the EMF header is its signature field, and bytes 8 to 23 hold the
                // bounds rectangle as four 32-bit integers.
                Assert.Equal(0x464D4520, BitConverter.ToInt32(emf, 40));
                Assert.Equal(new[] { 0, 0, 639, 479 }, Enumerable.Range(0, 4).Select(i => BitConverter.ToInt32(emf, 8 + 4 * i)));
                // The header's byte count at offset 48 must equal the length of the file actually
                // written.
                Assert.Equal(emf.Length, BitConverter.ToInt32(emf, 48));
                int[] types = new int[3];
                // Walks the first three records. Each starts with its type, and the 32-bit size at
                // offset + 4 moves to the next record, giving header, stretched bitmap and end of
                // file.
                for (int record = 0, offset = 0; record < 3; record++, offset += BitConverter.ToInt32(emf, offset + 4))
                    types[record] = BitConverter.ToInt32(emf, offset);
                Assert.Equal(new[] { 1, 81, 14 }, types);
                // The end-of-file record is 20 bytes long, so its type sits 20 bytes before the
                // end, which shows that nothing follows it.
                Assert.Equal(14, BitConverter.ToInt32(emf, emf.Length - 20));
            }
        }

        [Fact]
        public void AComplianceHitIsShownThroughTheBaseMessageBox()
        {
            // With dutOhms set to 1, a Single run must report SMU1 reaching compliance in a
            // message box.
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
                // The display is a separate top-level form titled Data Display, so the wait scans
                // Application.OpenForms rather than the shell's controls.
                driver.Until(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "Data Display" && f.Visible));
                driver.Popup("Data Display");
                Assert.True(driver.Menu("Data Display", "Show Data Display").Checked);

                // Multi display: each run opens another display.
                driver.ClickPanel("Multi Display");
                driver.Run();
                // With Multi Display on, the display opened by Graph plus the one this run opens
                // make two forms whose titles start with Data Display.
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
                // Single throws unless Graph left exactly one form titled Data Display.
                Form display = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Data Display");
                driver.Button("Single").PerformClick();
                // OnActivated is protected on Form, so it is invoked through reflection to
                // activate the main window while the long run goes on. The display must be
                // disposed as a result.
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
                // Answers the settings dialog opened by the Auto Record panel: every check box is
                // ticked, the export folder goes into its first text box, and OK is pressed.
                driver.Answer(dialog =>
                {
                    foreach (CheckBox box in ShellDriver.All<CheckBox>(dialog)) box.Checked = true;
                    ShellDriver.Find<TextBox>(dialog).Text = folder;
                    return ShellDriver.AnswerWith("OK")(dialog);
                });
                driver.ClickPanel("Auto Record");
                Assert.Contains("Auto Export: ON", driver.StatusPanels);
                // Two runs that finish within one second leave a file each.
                driver.Until(() => DateTime.Now.Millisecond < 100);
                driver.Run();
                driver.Run();
                // Both the chosen export folder and the workspace's Records folder must hold one
                // IV Sweep CSV per run.
                Assert.Equal(2, Directory.GetFiles(folder, "IV Sweep_*.csv").Length);
                Assert.Equal(2, Directory.GetFiles(Path.Combine(driver.Data, "Workspaces", "Lab", "Records"), "IV Sweep_*.csv").Length);
            }
        }

        /// <summary>
        /// Replaces the field's text by typing the characters as its window receives them.
        /// </summary>
        private static void Type(NumericUpDown field, string text)
        {
            // The edit box inside the NumericUpDown takes the characters. Selecting all first
            // makes the first typed character replace the old value.
            TextBox box = ShellDriver.Find<TextBox>(field);
            box.SelectAll();
            foreach (char c in text)
            {
                // Each character goes straight to the box's WndProc as a character message for its
                // handle, so the control handles it as keyboard input.
                typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(box, new object[] { Message.Create(box.Handle, 0x0102, (IntPtr)c, IntPtr.Zero) });
            }
        }

        [Fact]
        public void TheMatrixPinsTypedInTheDialogAreKept()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Answer(dialog =>
                {
                    // Values are typed rather than set through Value, so the test checks that text
                    // still being edited is kept when OK is pressed.
                    Type(ShellDriver.Find<NumericUpDown>(dialog, n => n.Name == "SMU1"), "3");
                    Type(ShellDriver.Find<NumericUpDown>(dialog, n => n.Name == "SMU2"), "12");
                    return ShellDriver.AnswerWith("OK")(dialog);
                });
                driver.Button("Matrix").PerformClick();
                decimal[] pins = null;
                driver.Answer(dialog =>
                {
                    // Reopening the dialog reads every NumericUpDown in control order and then
                    // cancels, changing nothing. The expected 3, 12, 0, 0 means the two typed pins
                    // were stored and the other two fields stayed 0.
                    pins = ShellDriver.All<NumericUpDown>(dialog).Select(n => n.Value).ToArray();
                    return ShellDriver.AnswerWith("Cancel")(dialog);
                });
                driver.Button("Matrix").PerformClick();
                Assert.Equal(new decimal[] { 3, 12, 0, 0 }, pins);
            }
        }

        [Fact]
        public void AboutThisTestShowsTheWorkingSetup()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Menu("Help", "About This Test").PerformClick();
                Assert.Contains(driver.Dialogs, d => d.StartsWith("About This Test:") && d.Contains("IV Sweep"));
            }
        }

        [Fact]
        public void ManageDataDisplayClosesTheSelectedDisplay()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Button("Graph").PerformClick();
                Form display = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Data Display");
                // The && presses OK only if pressing Close returned true.
                driver.Answer(dialog => ShellDriver.AnswerWith("Close")(dialog) && ShellDriver.AnswerWith("OK")(dialog));
                driver.Menu("Data Display", "Manage").PerformClick();
                Assert.True(display.IsDisposed);
            }
        }

        [Fact]
        public void TheDataDisplayPropertiesChangeWhatIsDrawn()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.OpenWorkspace("Lab");
                driver.Run();
                driver.Answer(dialog =>
                {
                    // The PropertyGrid's selected object is the properties instance being edited,
                    // so it is changed before OK applies it.
                    Test.Operation.DataDisplayProperties edited = (Test.Operation.DataDisplayProperties)ShellDriver.Find<PropertyGrid>(dialog).SelectedObject;
                    edited.LineColor = Color.Red;
                    edited.Grid = false;
                    return ShellDriver.AnswerWith("OK")(dialog);
                });
                driver.Menu("Data Display", "Default Data Display Properties").PerformClick();
                string path = Path.Combine(ShellDriver.NewFolder(), "data.png");
                SaveData(driver, path);
                using (Bitmap picture = new Bitmap(path))
                {
                    // Collects each distinct colour of the 640 by 480 picture, with i % 640 as the
                    // column and i / 640 as the row.
                    Color[] colors = Enumerable.Range(0, 640 * 480).Select(i => picture.GetPixel(i % 640, i / 640)).Distinct().ToArray();
                    Assert.Contains(Color.Red.ToArgb(), colors.Select(c => c.ToArgb()));
                    // No LightGray and no Blue pixels may remain once the line is red and the grid
                    // is off.
                    Assert.DoesNotContain(Color.LightGray.ToArgb(), colors.Select(c => c.ToArgb()));
                    Assert.DoesNotContain(Color.Blue.ToArgb(), colors.Select(c => c.ToArgb()));
                }
            }
        }
    }
}
