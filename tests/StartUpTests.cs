/*
 * Drives the shell's start-up through ShellDriver and checks the window it reaches. By default
 * that is the full-screen workspace selector. Started relocatable, it is a sizable window with a
 * different title. When log-on keeps failing, the shell shows an error dialog once its timeout has
 * passed and then closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// Start-up and log-on.
    /// </summary>
    public class StartUpTests
    {
        [Fact]
        public void StartReachesTheWorkspaceSelectorFullScreen()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                // The Open button exists only once the selector has loaded, so the form is read
                // only after waiting for it.
                driver.Until(() => driver.Button("Open") != null);
                Assert.Equal(FormBorderStyle.None, driver.Form.FormBorderStyle);
                Assert.True(driver.Form.Visible);
                Assert.True(File.Exists(Path.Combine(driver.Data, "installation.log")));
                Assert.Empty(driver.Dialogs);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is GuiModels.Copyright);
            }
        }

        [Fact]
        public void RelocatableStartIsASizableWindowWithItsOwnTitle()
        {
            string fullScreenTitle;
            // A hidden instance in the default mode is started only to read the full-screen title
            // for comparison.
            using (ShellDriver driver = new ShellDriver(show: false))
            {
                fullScreenTitle = driver.Form.Text;
            }
            using (ShellDriver driver = new ShellDriver(relocatable: true))
            {
                driver.Until(() => driver.Button("Open") != null);
                Assert.Equal(FormBorderStyle.Sizable, driver.Form.FormBorderStyle);
                Assert.NotEqual(fullScreenTitle, driver.Form.Text);
            }
        }

        [Fact]
        public void LogOnFailureRetriesUntilTheTimeoutThenShowsTheErrorAndCloses()
        {
            string file = Path.Combine(ShellDriver.NewFolder(), "file");
            File.WriteAllText(file, "not a folder");
            Stopwatch watch = Stopwatch.StartNew();
            // The data path lies beneath an ordinary file, so it can never be created and every
            // log-on attempt fails. With a two-second timeout, the form must last at least two
            // seconds and then close with a single Error: dialog.
            using (ShellDriver driver = new ShellDriver(data: Path.Combine(file, "data"), timeout: 2))
            {
                driver.Until(() => driver.Form.IsDisposed);
                Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(2));
                Assert.Single(driver.Dialogs);
                Assert.StartsWith("Error:", driver.Dialogs[0]);
            }
        }
    }
}
