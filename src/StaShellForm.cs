/*
 * Serves as the main window's shell: it hosts one swappable domain control in the centre, a
 * soft-key panel and admin tool on the right, and a status strip at the bottom. Menu clicks and
 * popups are turned into this form's own events, which a controller subscribes to through
 * IStaShellUI. Every private delegate starts as a no-op Fallback, so raising one never needs a
 * null check. Query events pass CancelEventArgs, and setting Cancel disables or hides a menu item
 * or blocks closing. The form also switches between a fixed, borderless, working-area-height
 * layout and a sizable desktop window, and between standby-on and standby-off wording for exit and
 * close prompts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Agilent.B1500.Nls;

using Agilent.B1500.GuiModels;

using Agilent.B1500.Test.Operation;
using Agilent.B1500.GuiModels.Applications;

namespace Agilent.B1500.StaShell
{
    public partial class StaShellForm : AutoForm, IStaShellUI, IDisposable
    {
        /// <summary>
        /// Works out to 696 pixels: the minimum height in the fixed layout, and, with the caption
        /// height added, in the relocatable layout.
        /// </summary>
        private const int minimumHeight = 720 - 24;
        /// <summary>
        /// Added to the width and height in the relocatable layout, so the width becomes 1024 + 8 =
        /// 1032.
        /// </summary>
        private const int relocFrameMargin = 8;

        private const string defaultTitle = "Agilent EasyEXPERT";
        private const string desktopTitle = "Agilent Desktop EasyEXPERT";

        public StaShellForm()
        {
            // Must run first, because every line after it touches controls that the designer code
            // creates.
            InitializeComponent();

            // Replaces the designer texts with the MenuTexts constants, the same values that
            // SetMenuStandbyOff restores.
            menuFileExit.Text = MenuTexts.Exit;
            menuFileCloseWorkspace.Text = MenuTexts.CloseWorkspace;

            // Raises the key panel by the system menu height; LayoutKeys later places it from
            // screen coordinates in the fixed layout.
            keysPanel.Top -= SystemInformation.MenuHeight;

            messenger = new DefaultMessenger(this, true);
            touchPanel = new TouchPanel(this);
            touchPanel.AssertingOff = false;

            copyright = null;
            domain = null;

            // The method group picks the Fallback overload that matches each delegate type.
            // Because the public remove accessors cannot take Fallback off, each field stays
            // non-null even after every subscriber is removed. With no subscriber, Cancel stays
            // false.
            queryExiting = Fallback;
            queryClosingWorkspace = Fallback;
            exiting = Fallback;

            testCreationSelected = Fallback;
            testEditionSelected = Fallback;
            testDeletionSelected = Fallback;
            queryTestSetupTransport = Fallback;
            testSetupImportSelected = Fallback;
            queryTestSetupExportPath = Fallback;
            testSetupExportSelected = Fallback;

            queryDataSaveSupport = Fallback;
            queryDataSaving = Fallback;
            queryDataSavePath = Fallback;
            dataSaveSelected = Fallback;

            // Without an available user data directory, the dialogs keep their default starting
            // folder.
            if (FileOp.Hints.UserDataDirectory.Available)
            {
                testSetupImportDialog.InitialDirectory = FileOp.Hints.UserDataDirectory.FullPath;
                testSetupExportDialog.InitialDirectory = FileOp.Hints.UserDataDirectory.FullPath;
                dataSaveDialog.InitialDirectory = FileOp.Hints.UserDataDirectory.FullPath;
            }

            showingDataDisplaySelected = Fallback;
            managingDataDisplaySelected = Fallback;
            changingDataDisplayPropertiesSelected = Fallback;
            closingWorkspace = Fallback;

            showingAboutInstrumentSelected = Fallback;
            showingAboutTestSelected = Fallback;
            showingOnlineManualSelected = Fallback;

            popupHelpMenu = Fallback;
            popupDataDisplayMenu = Fallback;

            // Tells StaShellForm_Closing whether the close came from the Exit menu item.
            exitMenuStarted = false;
            // Prompt texts start in their standby-off form; SetMenuStandbyOn and SetMenuStandbyOff
            // swap them.
            instructionForExitProgram = Messages.InstructionForExitProgram;
            messageForExitProgram = Messages.ConfirmationForExitProgram;

            instructionForClosingWorkspace = Messages.InstructionForClosingWorkspace;
            messageForClosingWorkspace = Messages.ConfirmationForClosingWorkspace;

            HelpViewer.SetParentForm(this);
        }


        #region Interface
        /// <summary>
        /// Forwards to Form.Load. OnLoad calls base.OnLoad first, so these subscribers run before
        /// FitToWorkingArea.
        /// </summary>
        public event EventHandler Invoking
        { add { Load += value; } remove { Load -= value; } }

        /// <summary>
        /// Raised in two places: by the File popup to enable Exit, and at the start of closing to
        /// refuse the close outright.
        /// </summary>
        public event CancelEventHandler QueryExiting
        { add { queryExiting += value; } remove { queryExiting -= value; } }

        /// <summary>
        /// Receives the closing event's own CancelEventArgs, so a subscriber can set Cancel to keep
        /// the form open.
        /// </summary>
        public event CancelEventHandler Exiting
        { add { exiting += value; } remove { exiting -= value; } }

        public event CancelEventHandler QueryClosingWorkspace
        { add { queryClosingWorkspace += value; } remove { queryClosingWorkspace -= value; } }

        public event EventHandler ClosingWorkspace
        { add { closingWorkspace += value; } remove { closingWorkspace -= value; } }

        public event EventHandler TestCreationSelected
        { add { testCreationSelected += value; } remove { testCreationSelected -= value; } }

        public event EventHandler TestEditionSelected
        { add { testEditionSelected += value; } remove { testEditionSelected -= value; } }

        public event EventHandler TestDeletionSelected
        { add { testDeletionSelected += value; } remove { testDeletionSelected -= value; } }

        /// <summary>
        /// A single answer enables or disables both Import and Export Test Setup.
        /// </summary>
        public event CancelEventHandler QueryTestSetupTransport
        { add { queryTestSetupTransport += value; } remove { queryTestSetupTransport -= value; } }

        public event FileOp.EventHandler TestSetupImportSelected
        { add { testSetupImportSelected += value; } remove { testSetupImportSelected -= value; } }

        /// <summary>
        /// A subscriber may overwrite the path on the args to preset the export dialog's file name.
        /// </summary>
        public event FileOp.EventHandler QueryTestSetupExportPath
        { add { queryTestSetupExportPath += value; } remove { queryTestSetupExportPath -= value; } }

        /// <summary>
        /// Built with the dialog's FileOk args, and that args' Cancel is checked afterwards to
        /// decide whether the directory is kept.
        /// </summary>
        public event FileOp.EventHandler TestSetupExportSelected
        { add { testSetupExportSelected += value; } remove { testSetupExportSelected -= value; } }

        /// <summary>
        /// Decides whether Save Data and its separator are visible; QueryDataSaving then decides
        /// only whether the item is enabled.
        /// </summary>
        public event CancelEventHandler QueryDataSaveSupport
        { add { queryDataSaveSupport += value; } remove { queryDataSaveSupport -= value; } }

        public event CancelEventHandler QueryDataSaving
        { add { queryDataSaving += value; } remove { queryDataSaving -= value; } }

        public event FileOp.EventHandler QueryDataSavePath
        { add { queryDataSavePath += value; } remove { queryDataSavePath -= value; } }

        public event FileOp.EventHandler DataSaveSelected
        { add { dataSaveSelected += value; } remove { dataSaveSelected -= value; } }

        public event EventHandler ShowingDataDisplaySelected
        { add { showingDataDisplaySelected += value; } remove { showingDataDisplaySelected -= value; } }

        public event EventHandler ManagingDataDisplaySelected
        { add { managingDataDisplaySelected += value; } remove { managingDataDisplaySelected -= value; } }

        public event EventHandler ChangingDataDisplayPropertiesSelected
        { add { changingDataDisplayPropertiesSelected += value; } remove { changingDataDisplayPropertiesSelected -= value; } }

        public event EventHandler ShowingInstrumentSelected
        { add { showingAboutInstrumentSelected += value; } remove { showingAboutInstrumentSelected -= value; } }

        public event EventHandler ShowingAboutTestSelected
        { add { showingAboutTestSelected += value; } remove { showingAboutTestSelected -= value; } }

        public event EventHandler ShowingOnlineManualSelected
        { add { showingOnlineManualSelected += value; } remove { showingOnlineManualSelected -= value; } }

        public event EventHandler PopupHelpMenu
        { add { popupHelpMenu += value; } remove { popupHelpMenu -= value; } }

        public event EventHandler PopupDataDisplayMenu
        { add { popupDataDisplayMenu += value; } remove { popupDataDisplayMenu -= value; } }


        /// <summary>
        /// Any border other than None counts as relocatable; the setter applies the whole layout
        /// switch, not just the border.
        /// </summary>
        public bool Relocatable
        {
            get { return TestRelocatable(); }
            set { if (value) MakeRelocatable(); else MakeNotRelocatable(); }
        }

        /// <summary>
        /// These expose the menu items themselves, so code outside the form can change them
        /// directly.
        /// </summary>
        public MenuItem AboutTestMenu
        { get { return menuAboutTest; } }

        public MenuItem ShowingDataDisplayMenu
        { get { return menuShowingDataDisplay; } }


        public Form MainForm
        { get { return this; } }

        public Form LayoutNorm
        { get { return copyright != null && copyright.Visible ? copyright : this; } }


        public IItemizer Itemizer
        { get { return itemizer; } }

        public IAdministrationUI AdminTool
        { get { return adminTool; } }

        public IStatusIndicatorUI StatusIndicator
        { get { return statusIndicatorUI; } }


        public void AssertBusy(bool cond)
        {
            if (cond)
                Cursor.Current = Cursors.WaitCursor;
            else
                Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Shows the test-only menu items, admin tool and status panels; ExitTestOperation hides
        /// exactly the same set. Save Data is left to menuFile_Popup, and Exit stays visible in
        /// both states; only its separator changes.
        /// </summary>
        public void EnterTestOperation()
        {
            menuFileImportTestSetup.Visible = true;
            menuFileExportTestSetup.Visible = true;

            menuFileCloseWorkspaceSeparator.Visible = true;
            menuFileCloseWorkspace.Visible = true;

            menuFileExitSeparator.Visible = true;

            menuDataDisplay.Visible = true;

            adminTool.Visible = true;

            statusIndicatorUI.ShowPanels = true;
        }

        public void ExitTestOperation()
        {
            menuFileImportTestSetup.Visible = false;
            menuFileExportTestSetup.Visible = false;

            menuFileCloseWorkspaceSeparator.Visible = false;
            menuFileCloseWorkspace.Visible = false;

            menuFileExitSeparator.Visible = false;

            menuDataDisplay.Visible = false;

            adminTool.Visible = false;

            statusIndicatorUI.ShowPanels = false;
        }

        public void AssertCopyright(bool cond)
        {
            if (cond)
                ShowCopyright();
            else
                HideCopyright();
        }


        /// <summary>
        /// Adds the new domain before taking the old one out. The previous control is then hidden,
        /// removed and disposed, so a caller must not reuse it. Passing null just clears the area.
        /// </summary>
        public void SetDomain(Control domain)
        {
            Control prevDomain = this.domain;

            if ((this.domain = domain) != null)
            {
                this.domain.Visible = true;
                this.domain.Dock = DockStyle.Fill;
                domainPanel.Controls.Add(this.domain);
            }

            if (prevDomain != null)
            {
                prevDomain.Visible = false;
                domainPanel.Controls.Remove(prevDomain);
                prevDomain.Dispose();
            }
        }


        /// <summary>
        /// Swaps the closing handler so that this close skips the QueryExiting check and the
        /// confirmation and only raises Exiting, which can still cancel. The finally block puts
        /// StaShellForm_Closing back even if Close throws.
        /// </summary>
        public void Exit()
        {
            Closing += Exit;
            Closing -= StaShellForm_Closing;
            try
            {
                Close();
            }
            finally
            {
                Closing += StaShellForm_Closing;
                Closing -= Exit;
            }
        }


        /// <summary>
        /// Both overloads pass the error to the messenger created in the constructor with this form
        /// as its owner.
        /// </summary>
        public void ConfirmError(NlsException e)
        {
            messenger.Notify(e);
        }

        public void ConfirmError(Exception e)
        {
            messenger.Notify(e);
        }

        /// <summary>
        /// The prompt wording depends on the last standby call.
        /// </summary>
        public bool ConfirmExitProgram()
        {
            return Confirm(instructionForExitProgram, messageForExitProgram);
        }

        public bool ConfirmClosingWorkspace()
        {
            return Confirm(instructionForClosingWorkspace, messageForClosingWorkspace);
        }

        /// <summary>
        /// Can be called from any thread. BeginInvoke queues the change on the UI thread without
        /// waiting, so the texts may not have changed yet when this returns.
        /// </summary>
        public void SetStandbyOn()
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(SetMenuStandbyOn));
            else
                SetMenuStandbyOn();
        }

        public void SetStandbyOff()
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(SetMenuStandbyOff));
            else
                SetMenuStandbyOff();
        }


        /// <summary>
        /// These explicit members forward to the inherited Form members of the same names.
        /// </summary>
        bool IStaShellUI.Visible
        { set { Visible = value; } get { return Visible; } }

        event EventHandler IStaShellUI.Activated
        { add { Activated += value; } remove { Activated -= value; } }

        event KeyPressEventHandler IStaShellUI.KeyPress
        { add { KeyPress += value; } remove { KeyPress -= value; } }

        void IStaShellUI.Activate()
        {
            Activate();
        }

        void IStaShellUI.Close()
        {
            Close();
        }
        #endregion


        private bool TestRelocatable()
        {
            return FormBorderStyle != FormBorderStyle.None;
        }

        /// <summary>
        /// Only the menu texts and confirmation bodies differ from SetMenuStandbyOff; the
        /// instruction captions are reassigned to the same values.
        /// </summary>
        private void SetMenuStandbyOn()
        {
            menuFileCloseWorkspace.Text = MenuTexts.CloseWorkspaceAtStandbyOn;
            menuFileExit.Text          = MenuTexts.ExitAtStandbyOn;

            instructionForExitProgram = Messages.InstructionForExitProgram;
            messageForExitProgram     = Messages.ConfirmationForStandbyOffAndExitProgram;

            instructionForClosingWorkspace = Messages.InstructionForClosingWorkspace;
            messageForClosingWorkspace     = Messages.ConfirmationForStandbyOffAndClosingWorkspace;
        }

        private void SetMenuStandbyOff()
        {
            menuFileCloseWorkspace.Text = MenuTexts.CloseWorkspace;
            menuFileExit.Text          = MenuTexts.Exit;

            instructionForExitProgram = Messages.InstructionForExitProgram;
            messageForExitProgram     = Messages.ConfirmationForExitProgram;

            instructionForClosingWorkspace = Messages.InstructionForClosingWorkspace;
            messageForClosingWorkspace     = Messages.ConfirmationForClosingWorkspace;
        }


        /// <summary>
        /// The hosted domain and the touch panel are owned here. They are disposed and set to null,
        /// and AssertingOff is cleared before the touch panel is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (domain != null)
                {
                    domain.Dispose();
                    domain = null;
                }

                if (touchPanel != null)
                {
                    touchPanel.AssertingOff = false;
                    touchPanel.Dispose();
                    touchPanel = null;
                }

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Load subscribers run inside base.OnLoad; fitting is skipped if the form has been
        /// disposed by then.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsDisposed)
                FitToWorkingArea();
        }

        /// <summary>
        /// In the fixed layout, any move runs FitToWorkingArea again, which resets the height and,
        /// for a Manual start, moves the form back to the working area's corner.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (!IsDisposed && !Relocatable)
                FitToWorkingArea();
        }


        /// <summary>
        /// The caption is the instruction and the body is the message. Button2, Cancel, is the
        /// default, so pressing Enter declines; the method returns true only for OK.
        /// </summary>
        private bool Confirm(string instruction, string message)
        {
            return MessageBox.Show(message, instruction,
                                   MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.OK;
        }


        /// <summary>
        /// The type is chosen from the border style at creation time; the instance is then reused
        /// until HideCopyright drops it.
        /// </summary>
        private Form CreateCopyright()
        {
            if (TestRelocatable())
                return new DesktopCopyright();
            else
                return new Copyright();
        }

        private void ShowCopyright()
        {
            if (copyright == null)
                (copyright = CreateCopyright()).Owner = this;

            copyright.Show();
        }

        /// <summary>
        /// Closes the form and drops it, so the next ShowCopyright builds a fresh one that matches
        /// the layout current at that time.
        /// </summary>
        private void HideCopyright()
        {
            if (copyright != null)
            {
                copyright.Hide();
                copyright.Close();
            }
            copyright = null;
        }


        /// <summary>
        /// Worked numbers: width 1024 + 8 = 1032, fixed because minimum and maximum widths match.
        /// Height is 768 + caption + 8 − menu height, with a minimum of 696 + caption and no upper
        /// limit. The non-Manual start position stops FitToWorkingArea from moving the form.
        /// </summary>
        private void MakeRelocatable()
        {
            ControlBox = MinimizeBox = MaximizeBox = true;
            FormBorderStyle = FormBorderStyle.Sizable;
            Size = new Size(sizeOnXga.Width + relocFrameMargin,
                            sizeOnXga.Height + SystemInformation.CaptionHeight + relocFrameMargin - SystemInformation.MenuHeight);
            MinimumSize = new Size(sizeOnXga.Width + relocFrameMargin, minimumHeight + SystemInformation.CaptionHeight);
            MaximumSize = new Size(sizeOnXga.Width + relocFrameMargin, int.MaxValue);
            StartPosition = FormStartPosition.WindowsDefaultLocation;

            Text = desktopTitle;
        }

        /// <summary>
        /// Width is fixed at 1024, and height may range from 696 to 767.
        /// </summary>
        private void MakeNotRelocatable()
        {
            ControlBox = MinimizeBox = MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MinimumSize = new Size(sizeOnXga.Width, minimumHeight);
            MaximumSize = new Size(sizeOnXga.Width, sizeOnXga.Height - 1);

            Text = defaultTitle;
        }

        /// <summary>
        /// Snaps to the working area's top-left only for a Manual start. In the fixed layout it
        /// also takes the working-area height, which is clamped by MinimumSize and MaximumSize; a
        /// working area 800 high gives 767 once MakeNotRelocatable has run.
        /// </summary>
        private void FitToWorkingArea()
        {
            if (StartPosition == FormStartPosition.Manual)
            {
                Top = Screen.GetWorkingArea(this).Top;
                Left = Screen.GetWorkingArea(this).Left;
            }

            if (!Relocatable)
            {
                // A height change moves the auxiliary panel on screen, so the keys are placed
                // again afterwards.
                Height = Screen.GetWorkingArea(this).Height;
                LayoutKeys();
            }
        }

        private void LayoutKeys()
        {
            // Treats locationOfKey as a screen point; if the auxiliary panel's client origin is at
            // screen (960, 40), the keys go to (0, 173).
            keysPanel.Location = auxiliaryPanel.PointToClient(locationOfKey);
        }


        /// <summary>
        /// Screen coordinates where the key panel's top-left corner should sit in the fixed layout.
        /// </summary>
        private static readonly Point locationOfKey = new Point(960, 213);
        /// <summary>
        /// Reference screen size used for every width and height rule in the two layouts.
        /// </summary>
        private static readonly Size sizeOnXga = new Size(1024, 768);

        #region Constants
        /// <summary>
        /// The standby variants keep the same access-key letter as the plain texts.
        /// </summary>
        private class MenuTexts
        {
            public const string Exit     = "E&xit";
            public const string ExitAtStandbyOn = "Standby OFF and E&xit";

            public const string CloseWorkspace     = "&Close Workspace";
            public const string CloseWorkspaceAtStandbyOn = "Standby OFF and &Close Workspace";
        }
        #endregion

        private IMessenger messenger;
        private TouchPanel touchPanel;
        private Form copyright;
        /// <summary>
        /// The control currently shown in domainPanel; this form disposes it when it is replaced or
        /// when the form is disposed.
        /// </summary>
        private Control domain;

        /// <summary>
        /// Set by the Exit menu item and cleared by the closing handlers.
        /// </summary>
        private bool exitMenuStarted;
        /// <summary>
        /// In Confirm, each instruction is the message box caption and each message is its body.
        /// </summary>
        private string instructionForExitProgram;
        private string messageForExitProgram;

        private string instructionForClosingWorkspace;
        private string messageForClosingWorkspace;

        #region Events
        private void menuFileExit_Click(object sender, EventArgs e)
        {
            // Makes the closing handler ask for confirmation even in the fixed layout.
            exitMenuStarted = true;
            Close();
        }

        /// <summary>
        /// Order matters. QueryExiting runs first with fresh args, and a refusal shows a notice and
        /// cancels without asking. Otherwise the user is asked only if the close came from the Exit
        /// item or the window is relocatable. Any other close raises Exiting directly.
        /// </summary>
        private void StaShellForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var query = new System.ComponentModel.CancelEventArgs(false);
            queryExiting(this, query);
            if (query.Cancel)
            {
                MessageBox.Show("Cannot close EasyEXPERT in execution.",
                                "Close EasyEXPERT", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.Cancel = true;
                return;
            }

            if (exitMenuStarted || Relocatable)
            {
                if (ConfirmExitProgram())
                    exiting(this, e);
                else
                    e.Cancel = true;
            }
            else
            {
                exiting(this, e);
            }

            exitMenuStarted = false;
        }

        /// <summary>
        /// Attached only for the duration of Exit(), in place of StaShellForm_Closing.
        /// </summary>
        private void Exit(object sender, System.ComponentModel.CancelEventArgs e)
        {
            exiting(this, e);
            exitMenuStarted = false;
        }


        private void menuFileImportTestSetup_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog does nothing more.
            if (testSetupImportDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The directory is kept only if the import handler returns without throwing; the
                // cursor is restored either way.
                testSetupImportSelected(this, new FileOp.EventArgs(testSetupImportDialog.FileName));
                FileOp.PreserveCurrentDirectory(testSetupImportDialog);
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }

        /// <summary>
        /// Starts from the dialog's previous file name and lets a subscriber replace it.
        /// </summary>
        private void PresetTestSetupExportPath()
        {
            var args = new FileOp.EventArgs(testSetupExportDialog.FileName);
            queryTestSetupExportPath(this, args);
            testSetupExportDialog.FileName = args.Path;
        }

        private void menuFileExportTestSetup_Click(object sender, EventArgs e)
        {
            try
            {
                // Validates the focused control first, so pending edits are committed before the
                // export path is asked for.
                ActiveControlValidater.Validate(this);
                PresetTestSetupExportPath();
                testSetupExportDialog.ShowDialog();
            }
            catch
            {
                // If validation, the preset or the dialog throws, the dialog is shown once more
                // with an empty file name.
                testSetupExportDialog.FileName = String.Empty;
                testSetupExportDialog.ShowDialog();
            }
        }

        private void testSetupExportDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // This runs while the dialog is still open; a cancelled result keeps it open and
                // the directory unchanged.
                testSetupExportSelected(this, new FileOp.EventArgs(testSetupExportDialog.FileName, e));
                if (!e.Cancel)
                    FileOp.PreserveCurrentDirectory(testSetupExportDialog);
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }


        /// <summary>
        /// Same pattern as the export preset, for the data save dialog.
        /// </summary>
        private void PresetDataSavePath()
        {
            var args = new FileOp.EventArgs(dataSaveDialog.FileName);
            queryDataSavePath(this, args);
            dataSaveDialog.FileName = args.Path;
        }

        /// <summary>
        /// Same recovery as export: any exception reopens the dialog with an empty file name.
        /// </summary>
        private void menuFileSaveData_Click(object sender, EventArgs e)
        {
            try
            {
                ActiveControlValidater.Validate(this);
                PresetDataSavePath();
                dataSaveDialog.ShowDialog();
            }
            catch
            {
                dataSaveDialog.FileName = String.Empty;
                dataSaveDialog.ShowDialog();
            }
        }

        private void dataSaveDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Cancel keeps the save dialog open and skips saving the directory.
                dataSaveSelected(this, new FileOp.EventArgs(dataSaveDialog.FileName, e));
                if (!e.Cancel)
                    FileOp.PreserveCurrentDirectory(dataSaveDialog);
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }

        /// <summary>
        /// These click handlers only forward the menu event to their subscribers.
        /// </summary>
        private void menuShowingDataDisplay_Click(object sender, EventArgs e)
        {
            showingDataDisplaySelected(this, e);
        }

        private void menuManagingDataDisplay_Click(object sender, EventArgs e)
        {
            managingDataDisplaySelected(this, e);
        }

        private void menuChangingDataDisplayProperties_Click(object sender, EventArgs e)
        {
            changingDataDisplayPropertiesSelected(this, e);
        }


        private void menuFileCloseWorkspace_Click(object sender, EventArgs e)
        {
            // No confirmation is asked here; ConfirmClosingWorkspace is exposed for subscribers to
            // call.
            closingWorkspace(this, e);
        }

        /// <summary>
        /// As under .NET, the Close Workspace shortcut first lets the File menu's Popup set whether
        /// the item is enabled; Mono runs an enabled item's Click without it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // keyData includes modifier bits, so only Ctrl+W exactly matches; the cast works
            // because Shortcut values use the Keys bit layout.
            if (keyData == (Keys)menuFileCloseWorkspace.Shortcut)
                menuFile_Popup(menuFile, EventArgs.Empty);
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void menuFile_Popup(object sender, EventArgs e)
        {
            // Each query gets its own args starting at Cancel false. All subscribers share that
            // one object in turn, so the last value of Cancel decides the item's state.
            CancelEventArgs testSetupImportEnablement = new CancelEventArgs(false);
            queryTestSetupTransport(this, testSetupImportEnablement);
            menuFileImportTestSetup.Enabled = !testSetupImportEnablement.Cancel;
            menuFileExportTestSetup.Enabled = !testSetupImportEnablement.Cancel;

            CancelEventArgs dataSaveSupported = new CancelEventArgs(false);
            queryDataSaveSupport(this, dataSaveSupported);
            // A Cancel here hides Save Data and its separator rather than disabling them.
            menuFileSaveDataSeparator.Visible = !dataSaveSupported.Cancel;
            menuFileSaveData.Visible = !dataSaveSupported.Cancel;

            CancelEventArgs dataSaveEnablement = new CancelEventArgs(false);
            queryDataSaving(this, dataSaveEnablement);
            menuFileSaveData.Enabled = !dataSaveEnablement.Cancel;

            CancelEventArgs closeWorkspaceEnablement = new CancelEventArgs(false);
            queryClosingWorkspace(this, closeWorkspaceEnablement);
            menuFileCloseWorkspace.Enabled = !closeWorkspaceEnablement.Cancel;

            CancelEventArgs exitEnablement = new CancelEventArgs(false);
            queryExiting(this, exitEnablement);
            menuFileExit.Enabled = !exitEnablement.Cancel;
        }

        private void menuHelp_Popup(object sender, EventArgs e)
        {
            popupHelpMenu(this, e);
        }

        private void menuDataDisplay_Popup(object sender, EventArgs e)
        {
            popupDataDisplayMenu(this, e);
        }

        private void menuAboutInst_Click(object sender, EventArgs e)
        {
            showingAboutInstrumentSelected(this, e);
        }

        private void menuAboutTest_Click(object sender, EventArgs e)
        {
            showingAboutTestSelected(this, e);
        }

        private void menuOLM_Click(object sender, EventArgs e)
        {
            showingOnlineManualSelected(this, e);
        }
        #endregion


        #region Fallback
        /// <summary>
        /// Three empty overloads, one per delegate signature used by the fields below.
        /// </summary>
        private static void Fallback(object sender, EventArgs e)
        {
        }

        private static void Fallback(object sender, CancelEventArgs e)
        {
        }

        private static void Fallback(object sender, FileOp.EventArgs e)
        {
        }

        /// <summary>
        /// Private delegates behind the public events; each is non-null from the constructor
        /// onward.
        /// </summary>
        private CancelEventHandler queryExiting;
        private CancelEventHandler queryClosingWorkspace;
        private EventHandler testCreationSelected;
        private EventHandler testEditionSelected;
        private EventHandler testDeletionSelected;
        private CancelEventHandler queryTestSetupTransport;
        private FileOp.EventHandler testSetupImportSelected;
        private FileOp.EventHandler queryTestSetupExportPath;
        private FileOp.EventHandler testSetupExportSelected;
        private CancelEventHandler queryDataSaveSupport;
        private CancelEventHandler queryDataSaving;
        private FileOp.EventHandler queryDataSavePath;
        private FileOp.EventHandler dataSaveSelected;
        private EventHandler showingDataDisplaySelected;
        private EventHandler managingDataDisplaySelected;
        private EventHandler changingDataDisplayPropertiesSelected;
        private EventHandler closingWorkspace;
        private EventHandler popupHelpMenu;
        private EventHandler popupDataDisplayMenu;
        private EventHandler showingAboutInstrumentSelected;
        private EventHandler showingAboutTestSelected;
        private EventHandler showingOnlineManualSelected;
        private CancelEventHandler exiting;
        #endregion
    }
}
