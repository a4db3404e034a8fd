/*
 * Declares a status bar with six panels: one shows the workspace name and five show a labelled
 * on/off state, each of those five raising its own click event. Indicator and its subclasses write
 * the state into the panel text and keep no state of their own. WorkspaceIndicator writes the name
 * into its panel as given.
 */
using System;
using System.Windows.Forms;

namespace Agilent.B1500.GuiModels.Applications
{
    /// <summary>
    /// The status bar of test operation: a panel per indicator; a click on a panel raises its event.
    /// </summary>
    public interface IStatusIndicatorUI
    {
        /// <summary>
        /// One click event for each on/off indicator; the workspace panel has no event.
        /// </summary>
        event EventHandler MultiDisplayClicked;
        event EventHandler AutoExportClicked;
        event EventHandler AutoRecordClicked;
        event EventHandler SmuZeroCancelClicked;
        event EventHandler StandbyClicked;

        WorkspaceIndicator WorkspaceIndicator { get; }
        MultiDisplayIndicator MultiDisplayIndicator { get; }
        AutoExportIndicator AutoExportIndicator { get; }
        AutoRecordIndicator AutoRecordIndicator { get; }
        SmuZeroCancelIndicator SmuZeroCancelIndicator { get; }
        StandbyStatusIndicator StandbyStatusIndicator { get; }
    }

    /// <summary>
    /// Shows an on/off state in a status bar panel.
    /// </summary>
    public class Indicator
    {
        /// <summary>
        /// The panel belongs to the status bar; the indicator only writes its Text.
        /// </summary>
        private readonly StatusBarPanel panel;
        private readonly string label;

        public Indicator(StatusBarPanel panel, string label)
        {
            this.panel = panel;
            this.label = label;
            // Makes the panel read "label: OFF" from the moment the indicator is built, instead of
            // staying blank.
            On = false;
        }

        /// <summary>
        /// The state shown in the panel.
        /// </summary>
        public bool On
        {
            // Write-only: there is no getter, so the state cannot be read back from here. Example:
            // the Multi Display indicator given true shows "Multi Display: ON".
            set { panel.Text = label + (value ? ": ON" : ": OFF"); }
        }
    }

    public class MultiDisplayIndicator : Indicator
    {
        public MultiDisplayIndicator(StatusBarPanel panel) : base(panel, "Multi Display") { }
    }

    public class AutoExportIndicator : Indicator
    {
        public AutoExportIndicator(StatusBarPanel panel) : base(panel, "Auto Export") { }
    }

    public class AutoRecordIndicator : Indicator
    {
        public AutoRecordIndicator(StatusBarPanel panel) : base(panel, "Auto Record") { }
    }

    public class SmuZeroCancelIndicator : Indicator
    {
        public SmuZeroCancelIndicator(StatusBarPanel panel) : base(panel, "Zero Cancel") { }
    }

    public class StandbyStatusIndicator : Indicator
    {
        public StandbyStatusIndicator(StatusBarPanel panel) : base(panel, "Standby") { }
    }

    /// <summary>
    /// Shows the current workspace's name.
    /// </summary>
    public class WorkspaceIndicator
    {
        private readonly StatusBarPanel panel;

        public WorkspaceIndicator(StatusBarPanel panel)
        {
            this.panel = panel;
        }

        public string WorkspaceName
        {
            set { panel.Text = value; }
        }
    }
}
