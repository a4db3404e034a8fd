using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// Lists the open data displays to bring one to the front or close it.
    /// </summary>
    internal class DataDisplayListDialog : OperatorDialog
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
        public DataDisplayListDialog(IEnumerable<DataDisplay> openDisplays) : base("Manage Data Display", 360, 300)
        {
            displays = new List<DataDisplay>(openDisplays);
            list = new ListBox();
            list.Size = new Size(220, 180);
            foreach (DataDisplay display in displays)
                list.Items.Add(display.Text);
            if (displays.Count > 0) list.SelectedIndex = 0;
            Body.Controls.Add(list);
            Add(Body, new Button(), "Bring to Front").Click += new EventHandler(BringSelectedToFront);
            Add(Body, new Button(), "Close").Click += new EventHandler(CloseSelected);
            AcceptButton = AddButton("OK", DialogResult.Cancel);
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
