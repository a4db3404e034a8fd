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
            // A window behind a modal dialog may ignore Close; disposing it closes it anyway.
            displays[index].Close();
            displays[index].Dispose();
            displays.RemoveAt(index);
            list.Items.RemoveAt(index);
            if (list.Items.Count > 0) list.SelectedIndex = Math.Min(index, list.Items.Count - 1);
        }
    }
}
