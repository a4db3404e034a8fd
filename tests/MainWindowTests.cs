using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.B1500.GuiModels.Applications;
using Agilent.B1500.InterOpModels;
using Xunit;

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// The main window's parts: help, file events, asynchronous events (issue 3).
    /// </summary>
    public class MainWindowTests
    {
        private static MenuItem HelpItem(ShellDriver driver)
        {
            return driver.Form.Menu.MenuItems.Cast<MenuItem>().Last().MenuItems.Cast<MenuItem>().Single(m => m.Shortcut == Shortcut.F1);
        }

        [Fact]
        public void HelpShowsTheHelpTextOverTheMainWindowOrTheErrorWhenItIsMissing()
        {
            using (ShellDriver driver = new ShellDriver())
            {
                driver.Until(() => driver.Button("Open") != null);
                HelpItem(driver).PerformClick();
                Form viewer = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith("Help"));
                Assert.Same(driver.Form, viewer.Owner);
                Assert.Contains("Close Workspace", viewer.Controls[0].Text);
                viewer.Close();

                string help = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StaShellHelp.txt");
                File.Move(help, help + ".away");
                try
                {
                    HelpItem(driver).PerformClick();
                }
                finally
                {
                    File.Move(help + ".away", help);
                }
                Assert.Contains(driver.Dialogs, d => d.Contains("StaShellHelp.txt"));
            }
        }

        [Fact]
        public void FileEventArgsForwardCancelToTheDialogsArgs()
        {
            CancelEventArgs dialogArgs = new CancelEventArgs(false);
            FileOp.EventArgs args = new FileOp.EventArgs("a.xts", dialogArgs);
            args.Cancel = true;
            Assert.True(dialogArgs.Cancel);
            args.Cancel = false;
            Assert.False(dialogArgs.Cancel);
        }

        [Fact]
        public void AsyncEventRaisesOnEachSignalUntilDisposed()
        {
            using (AutoResetEvent handle = new AutoResetEvent(false))
            using (SemaphoreSlim raised = new SemaphoreSlim(0))
            {
                AsyncEvent asyncEvent = new AsyncEvent(handle);
                asyncEvent.Asserted += delegate { raised.Release(); };
                handle.Set();
                Assert.True(raised.Wait(5000));
                handle.Set();
                Assert.True(raised.Wait(5000));
                asyncEvent.Dispose();
                handle.Set();
                Assert.False(raised.Wait(500));
            }
        }
    }
}
