/*
 * Checks the F1 help item: with the help file present, a viewer owned by the main window shows its
 * text, and with the file moved aside the click raises a dialog naming the file instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// The main window's parts: help.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// The F1 item of the last top menu; Single throws unless exactly one exists.
        /// </summary>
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
                // The finally block moves the file back, so later tests find it even if the click
                // throws.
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
    }
}
