using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// A plain dialog: a body above an OK button and, when cancellable, a Cancel button.
    /// </summary>
    internal class SimpleDialog : Form
    {
        /// <summary>
        /// Builds the dialog with its buttons.
        /// </summary>
        public SimpleDialog(string caption, bool cancellable)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 240);

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            if (cancellable)
            {
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                buttons.Controls.Add(cancel);
                CancelButton = cancel;
            }
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            if (!cancellable) CancelButton = ok;
            Controls.Add(buttons);
        }

        /// <summary>
        /// Puts the control in the space above the buttons.
        /// </summary>
        public void AddBody(Control body)
        {
            body.Dock = DockStyle.Fill;
            Controls.Add(body);
            // Docking runs from the back, so the filling body must come to the front.
            body.BringToFront();
        }

        /// <summary>
        /// Adds a control at a place of the panel and returns it.
        /// </summary>
        public static T Place<T>(Control panel, T control, int x, int y, int width) where T : Control
        {
            control.Location = new Point(x, y);
            control.Width = width;
            panel.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Builds a label with the text.
        /// </summary>
        public static Label Caption(string text)
        {
            Label label = new Label();
            label.Text = text;
            return label;
        }
    }

    /// <summary>
    /// Edits the switching matrix pin each SMU is connected to.
    /// </summary>
    internal class MatrixDialog : SimpleDialog
    {
        /// <summary>
        /// A pin box per SMU.
        /// </summary>
        private readonly NumericUpDown[] pins;

        /// <summary>
        /// Builds the dialog showing the connections.
        /// </summary>
        /// <param name="connections">The pin per SMU, 0 for none.</param>
        public MatrixDialog(int[] connections) : base("Switching Matrix", true)
        {
            Panel body = new Panel();
            pins = new NumericUpDown[connections.Length];
            for (int i = 0; i < pins.Length; i++)
            {
                Place(body, Caption("SMU" + (i + 1)), 16, 16 + i * 32, 60);
                pins[i] = Place(body, new NumericUpDown(), 90, 14 + i * 32, 80);
                pins[i].Name = "SMU" + (i + 1);
                pins[i].Maximum = Int32.MaxValue;
                pins[i].Value = Math.Max(0, connections[i]);
            }
            Place(body, Caption("Pin 0: not connected"), 190, 16, 160);
            AddBody(body);
        }

        /// <summary>
        /// The pins as edited.
        /// </summary>
        public int[] Connections
        {
            get { return Array.ConvertAll(pins, delegate (NumericUpDown pin) { return (int)pin.Value; }); }
        }
    }

    /// <summary>
    /// Switches auto export and auto record.
    /// </summary>
    internal class AutoExportDialog : SimpleDialog
    {
        /// <summary>
        /// The auto export switch.
        /// </summary>
        private readonly CheckBox export;

        /// <summary>
        /// The folder auto export writes to.
        /// </summary>
        private readonly TextBox folder;

        /// <summary>
        /// The auto record switch.
        /// </summary>
        private readonly CheckBox record;

        /// <summary>
        /// Builds the dialog showing the settings.
        /// </summary>
        public AutoExportDialog(bool exportOn, string exportFolder, bool recordOn) : base("Auto Export Setup", true)
        {
            Panel body = new Panel();
            export = Place(body, new CheckBox(), 16, 12, 300);
            export.Text = "Auto export";
            export.Checked = exportOn;
            Place(body, Caption("Folder:"), 32, 44, 60);
            folder = Place(body, new TextBox(), 92, 42, 180);
            folder.Text = exportFolder;
            Button browse = Place(body, new Button(), 276, 40, 72);
            browse.Text = "Browse...";
            browse.Click += new EventHandler(Browse);
            record = Place(body, new CheckBox(), 16, 84, 300);
            record.Text = "Auto record";
            record.Checked = recordOn;
            AddBody(body);
        }

        /// <summary>
        /// Whether auto export is checked.
        /// </summary>
        public bool ExportOn
        {
            get { return export.Checked; }
        }

        /// <summary>
        /// The folder entered.
        /// </summary>
        public string ExportFolder
        {
            get { return folder.Text.Trim(); }
        }

        /// <summary>
        /// Whether auto record is checked.
        /// </summary>
        public bool RecordOn
        {
            get { return record.Checked; }
        }

        /// <summary>
        /// Lets the user pick the folder.
        /// </summary>
        private void Browse(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = folder.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    folder.Text = dialog.SelectedPath;
                    export.Checked = true;
                }
            }
        }
    }

    /// <summary>
    /// Lists the open data displays to bring one to the front or close it.
    /// </summary>
    internal class DataDisplayListDialog : SimpleDialog
    {
        /// <summary>
        /// The displays in the order listed.
        /// </summary>
        private readonly List<DataDisplay> displays;

        /// <summary>
        /// The list of the displays' captions.
        /// </summary>
        private readonly ListBox list;

        /// <summary>
        /// Builds the dialog listing the displays.
        /// </summary>
        public DataDisplayListDialog(IEnumerable<DataDisplay> openDisplays) : base("Manage Data Display", false)
        {
            displays = new List<DataDisplay>(openDisplays);
            Panel body = new Panel();
            list = Place(body, new ListBox(), 12, 12, 220);
            list.Height = 180;
            foreach (DataDisplay display in displays)
                list.Items.Add(display.Text);
            if (displays.Count > 0) list.SelectedIndex = 0;
            Button front = Place(body, new Button(), 244, 12, 104);
            front.Text = "Bring to Front";
            front.Click += new EventHandler(BringSelectedToFront);
            Button close = Place(body, new Button(), 244, 44, 104);
            close.Text = "Close";
            close.Click += new EventHandler(CloseSelected);
            AddBody(body);
        }

        /// <summary>
        /// Shows the selected display above the others.
        /// </summary>
        private void BringSelectedToFront(object sender, EventArgs e)
        {
            if (list.SelectedIndex < 0) return;
            DataDisplay display = displays[list.SelectedIndex];
            display.Show();
            display.BringToFront();
        }

        /// <summary>
        /// Closes the selected display and drops it from the list.
        /// </summary>
        private void CloseSelected(object sender, EventArgs e)
        {
            int index = list.SelectedIndex;
            if (index < 0) return;
            displays[index].Close();
            displays.RemoveAt(index);
            list.Items.RemoveAt(index);
            if (list.Items.Count > 0) list.SelectedIndex = Math.Min(index, list.Items.Count - 1);
        }
    }
}
