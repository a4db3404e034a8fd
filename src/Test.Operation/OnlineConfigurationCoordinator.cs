using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Agilent.B1500.GuiModels;
using Agilent.B1500.Logging.ServiceInterface;
using Agilent.B1500.Instrumentation.Configuration.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// Groups of items of the configuration editor that can be locked on their own.
    /// </summary>
    public enum OnlineConfigurationItems
    {
        StandbyGroup
    }

    /// <summary>
    /// The configuration operator: edits the instrument's configuration and shows its information.
    /// </summary>
    public interface IOnlineConfigurationCoordinator : IDisposable
    {
        /// <summary>
        /// Raised when applying the edited configuration to the instrument failed.
        /// </summary>
        event EventHandler CommunicationErrorOccurred;

        void ShowGuiAsModal();
        void ShowMainFrameInfoAsModal();

        /// <summary>
        /// Locks or unlocks every item of the editor.
        /// </summary>
        void SetOperability(bool operable);

        /// <summary>
        /// Locks or unlocks the given items of the editor.
        /// </summary>
        void SetOperability(bool operable, OnlineConfigurationItems items);

        /// <summary>
        /// Shows the note that the standby group can't be changed while standby is on.
        /// </summary>
        void SetNoteVisibility(bool visible);
    }

    /// <summary>
    /// Creates the configuration operator for the instrument's model family.
    /// </summary>
    public class OnlineConfigurationCoordinatorProviderSet
    {
        /// <summary>
        /// The operator when a family provider supports the configuration, or null.
        /// </summary>
        public IOnlineConfigurationCoordinator Create(IConfiguration configuration, ILogReader logReader)
        {
            if (new CalibrationProviderSet().Create(configuration) == null) return null;
            return new OnlineConfigurationCoordinator(configuration, logReader);
        }
    }

    /// <summary>
    /// The configuration editor (the standby group of the modules) and the main-frame information.
    /// </summary>
    internal class OnlineConfigurationCoordinator : OperatorDialogCoordinator, IOnlineConfigurationCoordinator, IItemizing
    {
        private readonly IConfiguration configuration;
        private readonly ILogReader logReader;
        private IItemizer itemizer;
        private bool operable = true;
        private bool groupOperable = true;
        private bool noteVisible;

        private List<CheckBox> groupBoxes;
        private Button okButton;
        private Label note;

        public event EventHandler CommunicationErrorOccurred;

        public OnlineConfigurationCoordinator(IConfiguration configuration, ILogReader logReader)
        {
            this.configuration = configuration;
            this.logReader = logReader;
        }

        public void SetItemizer(IItemizer itemizer)
        {
            this.itemizer = itemizer;
        }

        /// <summary>
        /// The editor: a box per module for the standby group; OK applies the group.
        /// </summary>
        public void ShowGuiAsModal()
        {
            using (OperatorDialog d = new OperatorDialog("Configuration", 340, 260))
            {
                string[] group = configuration.StandbyGroup;
                OperatorDialog.Add(d.Body, new Label(), "Modules in the standby group:");
                groupBoxes = new List<CheckBox>();
                foreach (string module in configuration.Modules)
                {
                    CheckBox box = OperatorDialog.Add(d.Body, new CheckBox(), module);
                    box.Checked = group.Contains(module);
                    groupBoxes.Add(box);
                }
                note = OperatorDialog.Add(d.Body, new Label(), "The standby group can't be changed while standby is on.");
                okButton = d.AddButton("OK", DialogResult.OK);
                d.AddButton("Cancel", DialogResult.Cancel);
                if (ShowModal(d, itemizer) == DialogResult.OK && operable && groupOperable)
                    SaveStandbyGroup(group);
            }
        }

        /// <summary>
        /// The model, the modules and the records of the service's log.
        /// </summary>
        public void ShowMainFrameInfoAsModal()
        {
            using (OperatorDialog d = new OperatorDialog("About This Instrument", 480, 360))
            {
                OperatorDialog.Add(d.Body, new Label(), "Model: " + configuration.QuerySpaModel());
                OperatorDialog.Add(d.Body, new Label(), "Modules: " + string.Join(", ", configuration.Modules));
                OperatorDialog.Add(d.Body, new Label(), "Log:");
                string[] lines = Array.ConvertAll(logReader.Read(), delegate (LogRecord record) { return record.Message; });
                OperatorDialog.AddText(d.Body, string.Join(Environment.NewLine, lines), ScrollBars.Both, new Size(450, 220));
                d.AddButton("OK", DialogResult.Cancel);
                d.ShowModal(itemizer);
            }
        }

        public void SetOperability(bool operable)
        {
            this.operable = operable;
            this.groupOperable = operable;
            Apply();
        }

        public void SetOperability(bool operable, OnlineConfigurationItems items)
        {
            if (items == OnlineConfigurationItems.StandbyGroup) groupOperable = operable;
            Apply();
        }

        public void SetNoteVisibility(bool visible)
        {
            noteVisible = visible;
            Apply();
        }

        /// <summary>
        /// Shows the locks and the note on the open editor.
        /// </summary>
        protected override void Apply()
        {
            if (dialog == null) return;
            foreach (CheckBox box in groupBoxes) box.Enabled = operable && groupOperable;
            okButton.Enabled = operable;
            note.Visible = noteVisible;
            dialog.RefreshKeys();
        }

        /// <summary>
        /// Applies the ticked modules as the standby group when they differ from the previous one.
        /// </summary>
        private void SaveStandbyGroup(string[] previous)
        {
            string[] group = groupBoxes.FindAll(delegate (CheckBox box) { return box.Checked; })
                .ConvertAll(delegate (CheckBox box) { return box.Text; }).ToArray();
            if (group.SequenceEqual(previous)) return;
            try
            {
                configuration.StandbyGroup = group;
            }
            catch (Exception)
            {
                // The instrument refused or could not be reached; the shell shows the held error.
                EventHandler handler = CommunicationErrorOccurred;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A plain dialog of the instrument operators: a body above a row of buttons. While shown with
    /// a soft-key panel, the panel holds a key per button of the dialog.
    /// </summary>
    internal class OperatorDialog : Form
    {
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel();
        private IItemizer itemizer;

        /// <summary>
        /// Builds the dialog with an empty column as its body.
        /// </summary>
        public OperatorDialog(string caption, int width, int height)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(width, height);
            Body = Column();
            Controls.Add(Body);
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            // Added last, so it docks first and the body fills the rest.
            Controls.Add(buttons);
        }

        /// <summary>
        /// The column above the buttons.
        /// </summary>
        public FlowLayoutPanel Body { get; private set; }

        /// <summary>
        /// A top-down column filling its parent.
        /// </summary>
        public static FlowLayoutPanel Column()
        {
            FlowLayoutPanel column = new FlowLayoutPanel();
            column.FlowDirection = FlowDirection.TopDown;
            column.WrapContents = false;
            column.AutoScroll = true;
            column.Padding = new Padding(8);
            column.Dock = DockStyle.Fill;
            return column;
        }

        /// <summary>
        /// Adds an auto-sized control with the text to the parent and returns it.
        /// </summary>
        public static T Add<T>(Control parent, T control, string text) where T : Control
        {
            control.Text = text;
            control.AutoSize = true;
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Adds a read-only multiline text box of the size showing the text to the parent.
        /// </summary>
        public static TextBox AddText(Control parent, string text, ScrollBars scrollBars, Size size)
        {
            TextBox box = Add(parent, new TextBox(), text);
            box.AutoSize = false;
            box.Multiline = true;
            box.ReadOnly = true;
            box.ScrollBars = scrollBars;
            box.Size = size;
            return box;
        }

        /// <summary>
        /// Adds a button to the row; a Cancel result also answers the Esc key.
        /// </summary>
        public Button AddButton(string text, DialogResult result)
        {
            Button button = Add(buttons, new Button(), text);
            button.DialogResult = result;
            if (result == DialogResult.Cancel) CancelButton = button;
            return button;
        }

        /// <summary>
        /// Shows the dialog modally; with an itemizer, puts the dialog's keys on it meanwhile and
        /// restores its previous keys afterwards.
        /// </summary>
        public DialogResult ShowModal(IItemizer itemizer)
        {
            if (itemizer == null) return ShowDialog();
            MenuItem[] items = itemizer.Items;
            this.itemizer = itemizer;
            RefreshKeys();
            try
            {
                return ShowDialog();
            }
            finally
            {
                this.itemizer = null;
                itemizer.Items = items;
            }
        }

        /// <summary>
        /// Puts a key per button, with the button's text and state, on the itemizer when shown.
        /// </summary>
        public void RefreshKeys()
        {
            if (itemizer == null) return;
            List<MenuItem> keys = new List<MenuItem>();
            CollectKeys(this, keys);
            itemizer.Items = keys.ToArray();
        }

        private static void CollectKeys(Control parent, List<MenuItem> keys)
        {
            foreach (Control control in parent.Controls)
            {
                Button button = control as Button;
                if (button != null)
                {
                    MenuItem key = new MenuItem(button.Text, delegate { button.PerformClick(); });
                    key.Enabled = button.Enabled;
                    keys.Add(key);
                }
                CollectKeys(control, keys);
            }
        }
    }

    /// <summary>
    /// An instrument operator with a dialog: while the dialog is shown, Apply shows the operator's
    /// state on it; disposing the operator closes the dialog.
    /// </summary>
    internal abstract class OperatorDialogCoordinator : IDisposable
    {
        /// <summary>
        /// The dialog shown, or null.
        /// </summary>
        protected OperatorDialog dialog;

        /// <summary>
        /// Shows the dialog modally, with its keys on the itemizer when one is given.
        /// </summary>
        protected DialogResult ShowModal(OperatorDialog shown, IItemizer itemizer)
        {
            dialog = shown;
            Apply();
            try
            {
                return shown.ShowModal(itemizer);
            }
            finally
            {
                dialog = null;
            }
        }

        /// <summary>
        /// Shows the operator's state on the open dialog; does nothing while none is shown.
        /// </summary>
        protected abstract void Apply();

        /// <summary>
        /// Closes an open dialog.
        /// </summary>
        public virtual void Dispose()
        {
            if (dialog != null) dialog.Close();
        }
    }
}
