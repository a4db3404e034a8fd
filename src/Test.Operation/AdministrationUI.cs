using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The administration tool of the test screen: buttons that open the data display and the
    /// instrument's administration windows.
    /// </summary>
    public interface IAdministrationUI
    {
        /// <summary>
        /// Raised when the data display button is pressed.
        /// </summary>
        event EventHandler GraphList;

        /// <summary>
        /// Raised when the configuration button is pressed.
        /// </summary>
        event EventHandler Configuration;

        /// <summary>
        /// Raised when the calibration button is pressed.
        /// </summary>
        event EventHandler Calibration;

        /// <summary>
        /// Raised when the switching matrix button is pressed.
        /// </summary>
        event EventHandler MatrixOperation;

        /// <summary>
        /// Raised when the standby button is pressed.
        /// </summary>
        event EventHandler Standby;

        /// <summary>
        /// Whether the switching matrix button is shown.
        /// </summary>
        bool MatrixButtonVisible { set; }
    }

    /// <summary>
    /// A column of five buttons raising the events of <see cref="IAdministrationUI"/>.
    /// </summary>
    public class AdministrationUI : UserControl, IAdministrationUI
    {
        /// <summary>
        /// The switching matrix button.
        /// </summary>
        private readonly Button matrixButton;

        /// <summary>
        /// Builds the buttons, top to bottom.
        /// </summary>
        public AdministrationUI()
        {
            // Docked to the top, the last added button comes first; a hidden button leaves no gap.
            AddButton("Standby", "standbyButton", delegate { Raise(Standby); });
            matrixButton = AddButton("Matrix", "matrixButton", delegate { Raise(MatrixOperation); });
            AddButton("Calib", "calibrationButton", delegate { Raise(Calibration); });
            AddButton("Config", "configurationButton", delegate { Raise(Configuration); });
            AddButton("Graph", "graphButton", delegate { Raise(GraphList); });
        }

        /// <see cref="IAdministrationUI.GraphList"/>
        public event EventHandler GraphList;

        /// <see cref="IAdministrationUI.Configuration"/>
        public event EventHandler Configuration;

        /// <see cref="IAdministrationUI.Calibration"/>
        public event EventHandler Calibration;

        /// <see cref="IAdministrationUI.MatrixOperation"/>
        public event EventHandler MatrixOperation;

        /// <see cref="IAdministrationUI.Standby"/>
        public event EventHandler Standby;

        /// <see cref="IAdministrationUI.MatrixButtonVisible"/>
        public bool MatrixButtonVisible
        {
            set { matrixButton.Visible = value; }
        }

        /// <summary>
        /// Adds a button docked to the top that runs the handler when pressed.
        /// </summary>
        private Button AddButton(string text, string name, EventHandler handler)
        {
            Button button = new Button();
            button.Text = text;
            button.Name = name;
            button.Height = 39;
            button.Dock = DockStyle.Top;
            button.TabStop = false;
            button.Click += handler;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Raises the event, if anyone listens.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
