using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.B1500.StaShell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.B1500.StaShell.Tests
{
    /// <summary>
    /// Starts the real main window and shell as Main joins them, on the stand-in service in a new
    /// data folder, and drives them through their menus, buttons and dialogs.
    /// </summary>
    internal sealed class ShellDriver : IDisposable
    {
        public readonly StaShellForm Form;
        public readonly StaShell Shell;
        public readonly string Data;
        /// <summary>
        /// Every modal dialog seen: caption and text.
        /// </summary>
        public readonly List<string> Dialogs = new List<string>();
        private readonly System.Windows.Forms.Timer answering = new System.Windows.Forms.Timer();
        private Func<Form, bool> answer = AnswerWith("OK");

        public ShellDriver(string model = "AgB1500A", bool relocatable = false, string data = null, double timeout = 0,
            bool show = true, string dutOhms = "1000", string autoCalSeconds = "1800")
        {
            Data = data ?? NewFolder();
            Environment.SetEnvironmentVariable("INSTRUMENT_DATA", Data);
            Environment.SetEnvironmentVariable("INSTRUMENT_MODEL", model);
            Environment.SetEnvironmentVariable("INSTRUMENT_DUT_OHMS", dutOhms);
            Environment.SetEnvironmentVariable("INSTRUMENT_AUTOCAL_SECONDS", autoCalSeconds);
            IStaShellUI gui = Form = new StaShellForm();
            gui.Relocatable = relocatable;
            Shell = new StaShell(gui);
            Shell.Timeout = TimeSpan.FromSeconds(timeout);
            answering.Interval = 100;
            answering.Tick += AnswerDialogs;
            answering.Start();
            try
            {
                if (show) Form.Show();
            }
            catch (NullReferenceException)
            {
                // Mono's Show fails on a form that its Load listener closed; Application.Run does not.
                if (!Form.IsDisposed) throw;
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "stashell-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A dialog answer that presses the button with this text.
        /// </summary>
        public static Func<Form, bool> AnswerWith(string button)
        {
            return dialog =>
            {
                Button key = Find<Button>(dialog, b => b.Text.Replace("&", "") == button);
                if (key == null) return false;
                key.PerformClick();
                return true;
            };
        }

        /// <summary>
        /// A dialog answer that types the path into the first file dialog and accepts it, cancels
        /// any later file dialog and presses OK on other dialogs.
        /// </summary>
        public static Func<Form, bool> AnswerFile(string path, Action<string> offered = null)
        {
            bool typed = false;
            return dialog =>
            {
                ComboBox name = Find<ComboBox>(dialog, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null) return AnswerWith("OK")(dialog);
                if (typed) return AnswerWith("Cancel")(dialog);
                typed = true;
                if (offered != null) offered(name.Text);
                name.Text = path;
                return AnswerWith("Open")(dialog) || AnswerWith("Save")(dialog);
            };
        }

        /// <summary>
        /// A private field of the main window.
        /// </summary>
        public T Field<T>(string name)
        {
            return (T)typeof(StaShellForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        /// <summary>
        /// Sets how the next modal dialogs are answered (a handler returns true once it has closed one).
        /// </summary>
        public void Answer(Func<Form, bool> handler)
        {
            answer = handler;
        }

        /// <summary>
        /// Answers the open modal dialogs. The answer is posted so that this tick has returned and
        /// the timer runs again inside any dialog that the answer opens.
        /// </summary>
        private void AnswerDialogs(object sender, EventArgs e)
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (dialog == null) return;
            string text = DialogText(dialog);
            if (!Dialogs.Contains(text)) Dialogs.Add(text);
            answering.Stop();
            dialog.BeginInvoke(new MethodInvoker(delegate
            {
                answering.Start();
                if (!answer(dialog)) dialog.DialogResult = DialogResult.Cancel;
            }));
        }

        private static string DialogText(Form dialog)
        {
            FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return dialog.Text + ": " + (message != null ? message.GetValue(dialog) : string.Join(" ", All<Control>(dialog).Select(c => c.Text)));
        }

        /// <summary>
        /// Processes window events until the condition holds; fails after the time-out.
        /// </summary>
        public void Until(Func<bool> condition, double seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("Condition not reached; dialogs: " + string.Join(" | ", Dialogs));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Pump(double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T) yield return (T)child;
                foreach (T inner in All<T>(child)) yield return inner;
            }
        }

        public static T Find<T>(Control root, Func<T, bool> condition = null) where T : Control
        {
            return All<T>(root).FirstOrDefault(c => condition == null || condition(c));
        }

        /// <summary>
        /// A menu item of the main menu, by the texts without their access keys.
        /// </summary>
        public MenuItem Menu(string top, string item)
        {
            MenuItem menu = Form.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == top);
            return menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "").StartsWith(item));
        }

        /// <summary>
        /// Opens a top menu as a user does, so its Popup handler sets its items.
        /// </summary>
        public void Popup(string top)
        {
            MenuItem menu = Form.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text.Replace("&", "") == top);
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Presses a shortcut key as the main window receives it.
        /// </summary>
        public void Shortcut(Keys keys)
        {
            Message message = Message.Create(Form.Handle, 0x0100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
            typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { message, keys });
        }

        /// <summary>
        /// The texts of the status bar's panels.
        /// </summary>
        public string[] StatusPanels
        {
            get { return All<StatusBar>(Form).Single().Panels.Cast<StatusBarPanel>().Select(p => p.Text).ToArray(); }
        }

        /// <summary>
        /// Clicks the status bar's panel whose text starts with the label.
        /// </summary>
        public void ClickPanel(string label)
        {
            StatusBar bar = All<StatusBar>(Form).Single();
            StatusBarPanel panel = bar.Panels.Cast<StatusBarPanel>().First(p => p.Text.StartsWith(label));
            typeof(StatusBar).GetMethod("OnPanelClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(bar, new object[] { new StatusBarPanelClickEventArgs(panel, MouseButtons.Left, 1, 0, 0) });
        }

        public Button Button(string text)
        {
            return Find<Button>(Form, b => b.Visible && b.Text.Replace("&", "") == text);
        }

        /// <summary>
        /// Opens a workspace from the selector, typing its name.
        /// </summary>
        public void OpenWorkspace(string name)
        {
            Until(() => Button("Open") != null);
            Find<TextBox>(Form).Text = name;
            Button("Open").PerformClick();
            Until(() => Menu("File", "Close Workspace").Visible);
        }

        /// <summary>
        /// Runs the working setup with the Single soft key and waits for its end.
        /// </summary>
        public void Run()
        {
            Button("Single").PerformClick();
            Until(() => !Button("Single").Enabled);
            Until(() => Button("Single").Enabled);
        }

        public void Dispose()
        {
            answering.Stop();
            if (!Form.IsDisposed)
            {
                Answer(AnswerWith("OK"));
                answering.Start();
                ((IStaShellUI)Form).Exit();
                answering.Stop();
            }
            Shell.Dispose();
            Form.Dispose();
        }
    }
}
