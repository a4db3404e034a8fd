using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Agilent.B1500.GuiModels;
using Agilent.B1500.Nls;
using Agilent.B1500.Workspace.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The workspace operator: the selector that opens or creates a workspace, or the direct
    /// opening of the default workspace.
    /// </summary>
    public class WorkspaceCoordinator : IDisposable
    {
        private readonly IWorkspaceManagement workspace;
        private Selector selector;
        private bool desktop = true;

        /// <summary>
        /// True once a workspace was opened in this session.
        /// </summary>
        private bool opened;

        /// <summary>
        /// Raised after a workspace was opened.
        /// </summary>
        public event EventHandler WorkspaceOpened;

        public WorkspaceCoordinator(IWorkspaceManagement workspace)
        {
            this.workspace = workspace;
        }

        /// <summary>
        /// The selector; a new one when the previous one was disposed by its holder.
        /// </summary>
        public Control Gui
        {
            get
            {
                if (selector == null || selector.IsDisposed)
                {
                    selector = new Selector(workspace.WorkspaceNames, workspace.DefaultWorkspaceName, workspace.OpensDefaultDirectly);
                    selector.OpenButton.Click += delegate { Open(); };
                    selector.Arrange(desktop);
                }
                return selector;
            }
        }

        /// <summary>
        /// False when the default workspace is to be opened directly: only at the first prompt of
        /// the session, since later prompts follow the closing of a workspace.
        /// </summary>
        public bool Interactive
        {
            get
            {
                return opened || !workspace.OpensDefaultDirectly
                    || string.IsNullOrEmpty(workspace.DefaultWorkspaceName);
            }
        }

        /// <summary>
        /// Opens the default (last opened) workspace.
        /// </summary>
        public void OpenDefaultWorkspace()
        {
            workspace.OpenWorkspace(workspace.DefaultWorkspaceName);
            RaiseWorkspaceOpened();
        }

        /// <summary>
        /// Lays the selector out for the desktop window, or larger for the full-screen touch screen.
        /// </summary>
        public void AssertDesktop(bool desktop)
        {
            this.desktop = desktop;
            if (selector != null && !selector.IsDisposed) selector.Arrange(desktop);
        }

        /// <summary>
        /// Leaves a workspace that failed to load, so that the next start shows the selector.
        /// </summary>
        public void FallBack()
        {
            workspace.CloseCurrentWorkspace();
            workspace.OpensDefaultDirectly = false;
        }

        /// <summary>
        /// Opens the chosen workspace when the selector is on screen; does nothing otherwise.
        /// </summary>
        public void PerformEnterKeyOperation()
        {
            if (selector != null && !selector.IsDisposed && selector.Parent != null && selector.Visible)
                Open();
        }

        /// <summary>
        /// Disposes the selector unless a holder took it.
        /// </summary>
        public void Dispose()
        {
            if (selector != null && !selector.IsDisposed && selector.Parent == null)
                selector.Dispose();
            selector = null;
        }

        /// <summary>
        /// Opens the typed workspace, else the selected one; refuses an empty name.
        /// </summary>
        private void Open()
        {
            string name = selector.NameBox.Text.Trim();
            if (name.Length == 0 && selector.List.SelectedItem != null)
                name = selector.List.SelectedItem.ToString();
            if (name.Length == 0)
            {
                new MessageDialog().Notify(new NlsException("Select a workspace or enter a name for a new one."));
                return;
            }
            try
            {
                workspace.OpenWorkspace(name);
            }
            catch (Exception e)
            {
                // A name or folder the service refuses is shown; anything else is not this operator's to handle.
                if (!(e is ArgumentException || e is IOException || e is UnauthorizedAccessException || e is NlsException)) throw;
                new MessageDialog().Notify(e);
                return;
            }
            workspace.OpensDefaultDirectly = selector.Directly.Checked;
            RaiseWorkspaceOpened();
        }

        private void RaiseWorkspaceOpened()
        {
            opened = true;
            EventHandler handler = WorkspaceOpened;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The selector: the workspaces, a name box for a new one, the "open directly" box and
        /// the Open button, centred in the space it is given.
        /// </summary>
        private class Selector : UserControl
        {
            private readonly Panel frame = new Panel();
            private readonly Label listCaption = new Label();
            private readonly Label nameCaption = new Label();

            public readonly ListBox List = new ListBox();
            public readonly TextBox NameBox = new TextBox();
            public readonly CheckBox Directly = new CheckBox();
            public readonly Button OpenButton = new Button();

            public Selector(string[] names, string defaultName, bool directly)
            {
                listCaption.Text = "Workspaces:";
                List.Items.AddRange(names);
                if (defaultName != null) List.SelectedItem = defaultName;
                nameCaption.Text = "New workspace name:";
                Directly.Text = "Open this workspace directly next time";
                Directly.Checked = directly;
                OpenButton.Text = "Open";
                frame.Controls.AddRange(new Control[] { listCaption, List, nameCaption, NameBox, Directly, OpenButton });
                Controls.Add(frame);
            }

            /// <summary>
            /// Sets the font and places the controls by its line height.
            /// </summary>
            public void Arrange(bool desktop)
            {
                Font = new Font(FontFamily.GenericSansSerif, desktop ? 9f : 14f);
                int u = Font.Height;
                int w = 22 * u;
                listCaption.Bounds = new Rectangle(0, 0, w, u + 4);
                List.Bounds = new Rectangle(0, u + 6, w, 9 * u);
                nameCaption.Bounds = new Rectangle(0, 11 * u, w, u + 4);
                NameBox.Bounds = new Rectangle(0, 12 * u + 6, w, u + 8);
                Directly.Bounds = new Rectangle(0, 14 * u, w, u + 10);
                OpenButton.Bounds = new Rectangle(w - 6 * u, 16 * u, 6 * u, 2 * u);
                frame.Size = new Size(w, 18 * u + 4);
                PerformLayout();
            }

            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);
                frame.Location = new Point(Math.Max(0, (Width - frame.Width) / 2), Math.Max(0, (Height - frame.Height) / 2));
            }
        }
    }
}
