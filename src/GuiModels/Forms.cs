using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Agilent.B1500.Nls;

namespace Agilent.B1500.GuiModels
{
    /// <summary>
    /// Base of the program's main window: a Close while the window is disabled closes it, as on
    /// Windows; Mono would ignore the close message of a disabled window.
    /// </summary>
    public class AutoForm : Form
    {
        private const int WM_CLOSE = 0x0010;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CLOSE && !Enabled) Enabled = true;
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// Shows an error in a message box; an NlsException shows its NlsMessage.
    /// </summary>
    public class MessageDialog : IMessenger
    {
        private readonly IWin32Window owner;

        public MessageDialog()
        {
        }

        internal MessageDialog(IWin32Window owner)
        {
            this.owner = owner;
        }

        public void Notify(Exception e)
        {
            NlsException nls = e as NlsException;
            string message = (nls != null) ? nls.NlsMessage : e.Message;
            MessageBox.Show(owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Shows errors over a form, from any thread.
    /// </summary>
    public class DefaultMessenger : IMessenger
    {
        private readonly Form owner;

        /// <param name="owner">The form the message boxes belong to.</param>
        /// <param name="synchronous">True: from another thread, wait until the user has closed the message.</param>
        public DefaultMessenger(Form owner, bool synchronous)
        {
            this.owner = owner;
        }

        public void Notify(Exception e)
        {
            MethodInvoker show = delegate { new MessageDialog(owner).Notify(e); };
            if (owner.InvokeRequired)
                owner.Invoke(show);
            else
                show();
        }
    }

    /// <summary>
    /// The start-up splash of the full-screen window: the owner's title while the shell starts.
    /// </summary>
    public class Copyright : Form
    {
        private readonly Label label = new Label();

        public Copyright()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(400, 160);
            BackColor = SystemColors.Window;
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Font = new Font(Font.FontFamily, 14F);
            Controls.Add(label);
        }

        /// <summary>
        /// Paints at once when shown: the shell logs on without processing window events meanwhile.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            if (!value) return;
            label.Text = (Owner != null ? Owner.Text : string.Empty) + Environment.NewLine + Environment.NewLine + "Starting...";
            Application.DoEvents();
            Refresh();
        }
    }

    /// <summary>
    /// The start-up splash of the desktop (-reloc) window, in a window frame.
    /// </summary>
    public class DesktopCopyright : Copyright
    {
        public DesktopCopyright()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
        }
    }

    /// <summary>
    /// Shows the main help text (StaShellHelp.txt beside the program) in a window owned by the main form.
    /// </summary>
    public static class HelpViewer
    {
        private static Form parent;
        private static Form viewer;

        public static void SetParentForm(Form form)
        {
            parent = form;
        }

        /// <summary>
        /// Throws an IOException when the help file is missing.
        /// </summary>
        public static void ShowMainHelp()
        {
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StaShellHelp.txt"));
            if (viewer == null || viewer.IsDisposed)
            {
                viewer = new Form();
                viewer.Size = new Size(600, 500);
                viewer.StartPosition = FormStartPosition.CenterParent;
                TextBox box = new TextBox();
                box.Multiline = true;
                box.ReadOnly = true;
                box.ScrollBars = ScrollBars.Vertical;
                box.Dock = DockStyle.Fill;
                viewer.Controls.Add(box);
                if (parent != null && !parent.IsDisposed) viewer.Owner = parent;
            }
            viewer.Text = "Help" + (parent != null ? " - " + parent.Text : string.Empty);
            viewer.Controls[0].Text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            viewer.Show();
            viewer.BringToFront();
        }
    }

    /// <summary>
    /// Commits the edit of a form's active control.
    /// </summary>
    public static class ActiveControlValidater
    {
        public static void Validate(Form form)
        {
            form.Validate();
        }
    }

    /// <summary>
    /// The confirmation texts of the main window: captions (Instruction) and questions (Confirmation).
    /// </summary>
    public static class Messages
    {
        public const string InstructionForExitProgram = "Exit";
        public const string ConfirmationForExitProgram = "Are you sure you want to exit?";
        public const string ConfirmationForStandbyOffAndExitProgram = "Standby will be switched off. Are you sure you want to exit?";

        public const string InstructionForClosingWorkspace = "Close Workspace";
        public const string ConfirmationForClosingWorkspace = "Are you sure you want to close the workspace?";
        public const string ConfirmationForStandbyOffAndClosingWorkspace = "Standby will be switched off. Are you sure you want to close the workspace?";
    }
}
