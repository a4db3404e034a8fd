using System;
using Agilent.B1500.Test.Operation;
using Agilent.B1500.GuiModels;

using Agilent.B1500.GuiModels.Applications;

namespace Agilent.B1500.StaShell
{
    public partial class StaShellForm
    {
        private System.Windows.Forms.Panel domainPanel;

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuFileExit;

        #region Components
        private System.Windows.Forms.Panel auxiliaryPanel;
        private System.Windows.Forms.Panel keysPanel;
        private AdministrationUI adminTool;
        private System.Windows.Forms.OpenFileDialog testSetupImportDialog;
        private System.Windows.Forms.SaveFileDialog testSetupExportDialog;
        private System.Windows.Forms.MenuItem menuFileExitSeparator;
        private System.Windows.Forms.MenuItem menuFileImportTestSetup;
        private System.Windows.Forms.MenuItem menuFileExportTestSetup;
        private System.Windows.Forms.MenuItem menuDataDisplay;
        private System.Windows.Forms.MenuItem menuShowingDataDisplay;
        private System.Windows.Forms.MenuItem menuShowingDataDisplaySeparator;
        private System.Windows.Forms.MenuItem menuManagingDataDisplay;
        private System.Windows.Forms.MenuItem menuChangingDataDisplayProperties;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuAboutInst;
        private System.Windows.Forms.MenuItem menuAboutTest;
        private System.Windows.Forms.MenuItem menuAboutInstSeparator;
        private System.Windows.Forms.MenuItem menuFileCloseWorkspace;
        private System.Windows.Forms.MenuItem menuFileCloseWorkspaceSeparator;
        private System.Windows.Forms.MenuItem menuOLM;
        private SoftKeyPanel itemizer;
        private System.Windows.Forms.Panel arenaPanel;
        private System.Windows.Forms.Panel indicatorPanel;
        private StatusIndicatorUI statusIndicatorUI;

        private System.Windows.Forms.MenuItem menuFileSaveDataSeparator;
        private System.Windows.Forms.MenuItem menuFileSaveData;
        private System.Windows.Forms.SaveFileDialog dataSaveDialog;

        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StaShellForm));
            this.domainPanel = new System.Windows.Forms.Panel();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileImportTestSetup = new System.Windows.Forms.MenuItem();
            this.menuFileExportTestSetup = new System.Windows.Forms.MenuItem();
            this.menuFileSaveDataSeparator = new System.Windows.Forms.MenuItem();
            this.menuFileSaveData = new System.Windows.Forms.MenuItem();
            this.menuFileCloseWorkspaceSeparator = new System.Windows.Forms.MenuItem();
            this.menuFileCloseWorkspace = new System.Windows.Forms.MenuItem();
            this.menuFileExitSeparator = new System.Windows.Forms.MenuItem();
            this.menuFileExit = new System.Windows.Forms.MenuItem();
            this.menuDataDisplay = new System.Windows.Forms.MenuItem();
            this.menuShowingDataDisplay = new System.Windows.Forms.MenuItem();
            this.menuShowingDataDisplaySeparator = new System.Windows.Forms.MenuItem();
            this.menuManagingDataDisplay = new System.Windows.Forms.MenuItem();
            this.menuChangingDataDisplayProperties = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuAboutInst = new System.Windows.Forms.MenuItem();
            this.menuAboutInstSeparator = new System.Windows.Forms.MenuItem();
            this.menuAboutTest = new System.Windows.Forms.MenuItem();
            this.menuOLM = new System.Windows.Forms.MenuItem();
            this.auxiliaryPanel = new System.Windows.Forms.Panel();
            this.keysPanel = new System.Windows.Forms.Panel();
            this.itemizer = new Agilent.B1500.GuiModels.SoftKeyPanel();
            this.adminTool = new Agilent.B1500.Test.Operation.AdministrationUI();
            this.testSetupImportDialog = new System.Windows.Forms.OpenFileDialog();
            this.testSetupExportDialog = new System.Windows.Forms.SaveFileDialog();
            this.arenaPanel = new System.Windows.Forms.Panel();
            this.indicatorPanel = new System.Windows.Forms.Panel();
            this.statusIndicatorUI = new Agilent.B1500.GuiModels.Applications.StatusIndicatorUI();
            this.dataSaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.auxiliaryPanel.SuspendLayout();
            this.keysPanel.SuspendLayout();
            this.arenaPanel.SuspendLayout();
            this.indicatorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // domainPanel
            // 
            this.domainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.domainPanel.Location = new System.Drawing.Point(0, 0);
            this.domainPanel.Name = "domainPanel";
            this.domainPanel.Size = new System.Drawing.Size(960, 655);
            this.domainPanel.TabIndex = 0;
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuDataDisplay,
            this.menuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileImportTestSetup,
            this.menuFileExportTestSetup,
            this.menuFileSaveDataSeparator,
            this.menuFileSaveData,
            this.menuFileCloseWorkspaceSeparator,
            this.menuFileCloseWorkspace,
            this.menuFileExitSeparator,
            this.menuFileExit});
            this.menuFile.Text = "&File";
            this.menuFile.Popup += new System.EventHandler(this.menuFile_Popup);
            // 
            // menuFileImportTestSetup
            // 
            this.menuFileImportTestSetup.Index = 0;
            this.menuFileImportTestSetup.Text = "&Import Test Setup...";
            this.menuFileImportTestSetup.Visible = false;
            this.menuFileImportTestSetup.Click += new System.EventHandler(this.menuFileImportTestSetup_Click);
            // 
            // menuFileExportTestSetup
            // 
            this.menuFileExportTestSetup.Index = 1;
            this.menuFileExportTestSetup.Text = "&Export Test Setup...";
            this.menuFileExportTestSetup.Visible = false;
            this.menuFileExportTestSetup.Click += new System.EventHandler(this.menuFileExportTestSetup_Click);
            // 
            // menuFileSaveDataSeparator
            // 
            this.menuFileSaveDataSeparator.Index = 2;
            this.menuFileSaveDataSeparator.Text = "-";
            this.menuFileSaveDataSeparator.Visible = false;
            // 
            // menuFileSaveData
            // 
            this.menuFileSaveData.Index = 3;
            this.menuFileSaveData.Text = "&Save Data As...";
            this.menuFileSaveData.Visible = false;
            this.menuFileSaveData.Click += new System.EventHandler(this.menuFileSaveData_Click);
            // 
            // menuFileCloseWorkspaceSeparator
            // 
            this.menuFileCloseWorkspaceSeparator.Index = 4;
            this.menuFileCloseWorkspaceSeparator.Text = "-";
            this.menuFileCloseWorkspaceSeparator.Visible = false;
            // 
            // menuFileCloseWorkspace
            // 
            this.menuFileCloseWorkspace.Index = 5;
            this.menuFileCloseWorkspace.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
            this.menuFileCloseWorkspace.Text = "&Close Workspace";
            this.menuFileCloseWorkspace.Visible = false;
            this.menuFileCloseWorkspace.Click += new System.EventHandler(this.menuFileCloseWorkspace_Click);
            // 
            // menuFileExitSeparator
            // 
            this.menuFileExitSeparator.Index = 6;
            this.menuFileExitSeparator.Text = "-";
            this.menuFileExitSeparator.Visible = false;
            // 
            // menuFileExit
            // 
            this.menuFileExit.Index = 7;
            this.menuFileExit.Text = "E&xit";
            this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // menuDataDisplay
            // 
            this.menuDataDisplay.Index = 1;
            this.menuDataDisplay.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuShowingDataDisplay,
            this.menuShowingDataDisplaySeparator,
            this.menuManagingDataDisplay,
            this.menuChangingDataDisplayProperties});
            this.menuDataDisplay.Text = "&Data Display";
            this.menuDataDisplay.Visible = false;
            this.menuDataDisplay.Popup += new System.EventHandler(this.menuDataDisplay_Popup);
            // 
            // menuShowingDataDisplay
            // 
            this.menuShowingDataDisplay.Index = 0;
            this.menuShowingDataDisplay.Text = "&Show Data Display";
            this.menuShowingDataDisplay.Click += new System.EventHandler(this.menuShowingDataDisplay_Click);
            // 
            // menuShowingDataDisplaySeparator
            // 
            this.menuShowingDataDisplaySeparator.Index = 1;
            this.menuShowingDataDisplaySeparator.Text = "-";
            // 
            // menuManagingDataDisplay
            // 
            this.menuManagingDataDisplay.Index = 2;
            this.menuManagingDataDisplay.Text = "&Manage Data Display...";
            this.menuManagingDataDisplay.Click += new System.EventHandler(this.menuManagingDataDisplay_Click);
            // 
            // menuChangingDataDisplayProperties
            // 
            this.menuChangingDataDisplayProperties.Index = 3;
            this.menuChangingDataDisplayProperties.Text = "&Default Data Display Properties...";
            this.menuChangingDataDisplayProperties.Click += new System.EventHandler(this.menuChangingDataDisplayProperties_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 2;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAboutInst,
            this.menuAboutInstSeparator,
            this.menuAboutTest,
            this.menuOLM});
            this.menuHelp.Text = "&Help";
            this.menuHelp.Popup += new System.EventHandler(this.menuHelp_Popup);
            // 
            // menuAboutInst
            // 
            this.menuAboutInst.Index = 0;
            this.menuAboutInst.Text = "&About This Instrument ...";
            this.menuAboutInst.Click += new System.EventHandler(this.menuAboutInst_Click);
            // 
            // menuAboutInstSeparator
            // 
            this.menuAboutInstSeparator.Index = 1;
            this.menuAboutInstSeparator.Text = "-";
            // 
            // menuAboutTest
            // 
            this.menuAboutTest.Enabled = false;
            this.menuAboutTest.Index = 2;
            this.menuAboutTest.Text = "About &This Test...";
            this.menuAboutTest.Click += new System.EventHandler(this.menuAboutTest_Click);
            // 
            // menuOLM
            // 
            this.menuOLM.Index = 3;
            this.menuOLM.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.menuOLM.Text = "Agilent EasyEXPERT &Help";
            this.menuOLM.Click += new System.EventHandler(this.menuOLM_Click);
            // 
            // auxiliaryPanel
            // 
            this.auxiliaryPanel.Controls.Add(this.keysPanel);
            this.auxiliaryPanel.Controls.Add(this.adminTool);
            this.auxiliaryPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.auxiliaryPanel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.auxiliaryPanel.Location = new System.Drawing.Point(960, 0);
            this.auxiliaryPanel.Name = "auxiliaryPanel";
            this.auxiliaryPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.auxiliaryPanel.Size = new System.Drawing.Size(64, 675);
            this.auxiliaryPanel.TabIndex = 1;
            // 
            // keysPanel
            // 
            this.keysPanel.BackColor = System.Drawing.SystemColors.Control;
            this.keysPanel.Controls.Add(this.itemizer);
            this.keysPanel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.keysPanel.Location = new System.Drawing.Point(0, 213);
            this.keysPanel.Name = "keysPanel";
            this.keysPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.keysPanel.Size = new System.Drawing.Size(64, 525);
            this.keysPanel.TabIndex = 1;
            // 
            // itemizer
            // 
            this.itemizer.CurrentPage = 1;
            this.itemizer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemizer.Font = new System.Drawing.Font("Tahoma", 9F);
            this.itemizer.Items = null;
            this.itemizer.Location = new System.Drawing.Point(0, 0);
            this.itemizer.Name = "itemizer";
            this.itemizer.Size = new System.Drawing.Size(64, 525);
            this.itemizer.TabIndex = 0;
            this.itemizer.TabStop = false;
            // 
            // adminTool
            // 
            this.adminTool.Location = new System.Drawing.Point(0, 0);
            this.adminTool.MatrixButtonVisible = true;
            this.adminTool.Name = "adminTool";
            this.adminTool.Size = new System.Drawing.Size(64, 195);
            this.adminTool.TabIndex = 0;
            this.adminTool.TabStop = false;
            this.adminTool.Visible = false;
            // 
            // testSetupImportDialog
            // 
            this.testSetupImportDialog.DefaultExt = "xts";
            this.testSetupImportDialog.Filter = "EasyEXPERT Test Setup Files|*.xts|XML Files|*.xml|All Files|*.*";
            this.testSetupImportDialog.RestoreDirectory = true;
            this.testSetupImportDialog.Title = "Import Test Setup";
            // 
            // testSetupExportDialog
            // 
            this.testSetupExportDialog.DefaultExt = "xts";
            this.testSetupExportDialog.Filter = "EasyEXPERT Test Setup Files|*.xts|XML Files|*.xml|All Files|*.*";
            this.testSetupExportDialog.RestoreDirectory = true;
            this.testSetupExportDialog.Title = "Export Test Setup";
            this.testSetupExportDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.testSetupExportDialog_FileOk);
            // 
            // arenaPanel
            // 
            this.arenaPanel.Controls.Add(this.domainPanel);
            this.arenaPanel.Controls.Add(this.indicatorPanel);
            this.arenaPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.arenaPanel.Location = new System.Drawing.Point(0, 0);
            this.arenaPanel.Name = "arenaPanel";
            this.arenaPanel.Size = new System.Drawing.Size(960, 675);
            this.arenaPanel.TabIndex = 0;
            // 
            // indicatorPanel
            // 
            this.indicatorPanel.Controls.Add(this.statusIndicatorUI);
            this.indicatorPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.indicatorPanel.Location = new System.Drawing.Point(0, 655);
            this.indicatorPanel.Name = "indicatorPanel";
            this.indicatorPanel.Size = new System.Drawing.Size(960, 20);
            this.indicatorPanel.TabIndex = 1;
            // 
            // statusIndicatorUI
            // 
            this.statusIndicatorUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusIndicatorUI.Location = new System.Drawing.Point(0, 0);
            this.statusIndicatorUI.Name = "statusIndicatorUI";
            this.statusIndicatorUI.ShowPanels = false;
            this.statusIndicatorUI.Size = new System.Drawing.Size(960, 20);
            this.statusIndicatorUI.TabIndex = 0;
            this.statusIndicatorUI.TabStop = false;
            // 
            // dataSaveDialog
            // 
            this.dataSaveDialog.DefaultExt = "csv";
            this.dataSaveDialog.Filter = "Text (tab separated)|*.txt|XML Spread Sheet|*.xml|CSV|*.csv|Bitmap Image|*.bmp|En" +
                "hanced Metafile|*.emf|GIF Image|*.gif|PNG Image|*.png";
            this.dataSaveDialog.RestoreDirectory = true;
            this.dataSaveDialog.Title = "Save Data";
            this.dataSaveDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.dataSaveDialog_FileOk);
            // 
            // StaShellForm
            // 
            this.ClientSize = new System.Drawing.Size(1024, 675);
            this.ControlBox = false;
            this.Controls.Add(this.arenaPanel);
            this.Controls.Add(this.auxiliaryPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1024, 768);
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1024, 646);
            this.Name = "StaShellForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "B1500A Semiconductor Device Analyzer";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.StaShellForm_Closing);
            this.auxiliaryPanel.ResumeLayout(false);
            this.keysPanel.ResumeLayout(false);
            this.arenaPanel.ResumeLayout(false);
            this.indicatorPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
