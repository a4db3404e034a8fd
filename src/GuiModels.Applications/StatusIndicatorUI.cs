/*
 * Puts IStatusIndicatorUI on a WinForms StatusBar. It builds six panels, adds them left to right
 * and wraps each one in its indicator. A click on a panel is turned into the matching event. The
 * workspace panel springs to fill the width left over, and the other five size to their text.
 */
using System;
using System.Windows.Forms;

namespace Agilent.B1500.GuiModels.Applications
{
    /// <summary>
    /// The status bar of test operation; ShowPanels shows or hides its panels.
    /// </summary>
    public class StatusIndicatorUI : StatusBar, IStatusIndicatorUI
    {
        /// <summary>
        /// Field initializers run before the constructor body, so every panel exists when the
        /// constructor adds it. Spring gives this panel whatever width the content-sized panels
        /// leave free.
        /// </summary>
        private readonly StatusBarPanel workspacePanel = NewPanel(StatusBarPanelAutoSize.Spring);
        private readonly StatusBarPanel multiDisplayPanel = NewPanel(StatusBarPanelAutoSize.Contents);
        private readonly StatusBarPanel autoExportPanel = NewPanel(StatusBarPanelAutoSize.Contents);
        private readonly StatusBarPanel autoRecordPanel = NewPanel(StatusBarPanelAutoSize.Contents);
        private readonly StatusBarPanel smuZeroCancelPanel = NewPanel(StatusBarPanelAutoSize.Contents);
        private readonly StatusBarPanel standbyPanel = NewPanel(StatusBarPanelAutoSize.Contents);

        public StatusIndicatorUI()
        {
            SizingGrip = false;
            // The order of this array is the display order, left to right.
            Panels.AddRange(new StatusBarPanel[] {
                workspacePanel, multiDisplayPanel, autoExportPanel, autoRecordPanel, smuZeroCancelPanel, standbyPanel });
            // Each indicator gets the same panel object that OnPanelClick compares against. Its
            // constructor already writes the panel's first text here, "OFF" for the five state
            // indicators.
            WorkspaceIndicator = new WorkspaceIndicator(workspacePanel);
            MultiDisplayIndicator = new MultiDisplayIndicator(multiDisplayPanel);
            AutoExportIndicator = new AutoExportIndicator(autoExportPanel);
            AutoRecordIndicator = new AutoRecordIndicator(autoRecordPanel);
            SmuZeroCancelIndicator = new SmuZeroCancelIndicator(smuZeroCancelPanel);
            StandbyStatusIndicator = new StandbyStatusIndicator(standbyPanel);
        }

        /// <summary>
        /// Static because field initializers cannot call instance methods.
        /// </summary>
        private static StatusBarPanel NewPanel(StatusBarPanelAutoSize autoSize)
        {
            StatusBarPanel panel = new StatusBarPanel();
            panel.AutoSize = autoSize;
            return panel;
        }

        public event EventHandler MultiDisplayClicked;
        public event EventHandler AutoExportClicked;
        public event EventHandler AutoRecordClicked;
        public event EventHandler SmuZeroCancelClicked;
        public event EventHandler StandbyClicked;

        /// <summary>
        /// The private setters are assigned only in the constructor above.
        /// </summary>
        public WorkspaceIndicator WorkspaceIndicator { get; private set; }
        public MultiDisplayIndicator MultiDisplayIndicator { get; private set; }
        public AutoExportIndicator AutoExportIndicator { get; private set; }
        public AutoRecordIndicator AutoRecordIndicator { get; private set; }
        public SmuZeroCancelIndicator SmuZeroCancelIndicator { get; private set; }
        public StandbyStatusIndicator StandbyStatusIndicator { get; private set; }

        /// <summary>
        /// Raises the event of the clicked panel.
        /// </summary>
        protected override void OnPanelClick(StatusBarPanelClickEventArgs e)
        {
            // The base call comes first, so PanelClick subscribers run before the mapped event.
            base.OnPanelClick(e);
            // Panels are matched by reference. A click on the workspace panel matches no branch,
            // so handler stays null and no event is raised.
            EventHandler handler = null;
            if (e.StatusBarPanel == multiDisplayPanel) handler = MultiDisplayClicked;
            else if (e.StatusBarPanel == autoExportPanel) handler = AutoExportClicked;
            else if (e.StatusBarPanel == autoRecordPanel) handler = AutoRecordClicked;
            else if (e.StatusBarPanel == smuZeroCancelPanel) handler = SmuZeroCancelClicked;
            else if (e.StatusBarPanel == standbyPanel) handler = StandbyClicked;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
