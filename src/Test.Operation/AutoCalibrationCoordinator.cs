using System;
using System.Windows.Forms;
using Agilent.B1500.Instrumentation.Models.Spa.Functions.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The auto-calibration operator: asks whether to run a due automatic calibration.
    /// </summary>
    public class AutoCalibrationCoordinator : IDisposable
    {
        private readonly IRegularCalibration autoCal;
        private volatile bool dialogInProgress;
        private OperatorDialog dialog;

        public AutoCalibrationCoordinator(IRegularCalibration autoCal)
        {
            this.autoCal = autoCal;
        }

        /// <summary>
        /// True while the dialog is open; read from any thread.
        /// </summary>
        public bool DialogInProgress
        {
            get { return dialogInProgress; }
        }

        /// <summary>
        /// Asks whether to calibrate now; Calibrate runs the due calibration. Does nothing while
        /// the dialog is already open, so dialogs are never stacked.
        /// </summary>
        public void ShowGuiAsModal()
        {
            if (dialogInProgress) return;
            dialogInProgress = true;
            try
            {
                using (OperatorDialog d = new OperatorDialog("Automatic Calibration", 320, 100))
                {
                    OperatorDialog.Add(d.Body, new Label(), "Automatic calibration is due. Calibrate now?");
                    d.AddButton("Later", DialogResult.Cancel);
                    d.AcceptButton = d.AddButton("Calibrate", DialogResult.OK);
                    dialog = d;
                    if (d.ShowModal(null) == DialogResult.OK) autoCal.Calibrate();
                }
            }
            finally
            {
                dialog = null;
                dialogInProgress = false;
            }
        }

        /// <summary>
        /// Closes an open dialog without calibrating.
        /// </summary>
        public void Dispose()
        {
            if (dialog != null) dialog.Close();
        }
    }
}
