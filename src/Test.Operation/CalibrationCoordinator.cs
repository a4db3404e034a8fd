using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.B1500.GuiModels.Applications;
using Agilent.B1500.Instrumentation.Configuration.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Functions.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The calibration operator: self-calibration, auto calibration and SMU zero cancel.
    /// </summary>
    public interface ICalibrationCoordinator : IDisposable
    {
        /// <summary>
        /// The indicator that shows the SMU zero cancel state.
        /// </summary>
        void SetIndicator(SmuZeroCancelIndicator indicator);

        void ShowGuiAsModal();
        void ShowSmuZeroCancelPage();

        /// <summary>
        /// Locks or unlocks the controls of the dialog.
        /// </summary>
        void SetOperability(bool operable);

        /// <summary>
        /// Shows the note that calibration is not available while standby is on.
        /// </summary>
        void SetNoteVisibility(bool visible);
    }

    /// <summary>
    /// Creates the calibration operator on the calibration of the instrument's model family.
    /// </summary>
    public class CalibrationCoordinatorProviderSet
    {
        /// <summary>
        /// The operator on the calibration the first family provider gives, or null.
        /// </summary>
        public ICalibrationCoordinator Create(IConfiguration configuration)
        {
            ICalibration calibration = new CalibrationProviderSet().Create(configuration);
            return (calibration == null) ? null : new CalibrationCoordinator(calibration);
        }
    }

    /// <summary>
    /// Finds the calibration of the instrument's model family. The providers are tried in order
    /// and the first that gives a calibration wins; null for an unsupported model, or a
    /// configuration of the wrong interface.
    /// </summary>
    internal class CalibrationProviderSet
    {
        private static readonly ICalibrationProvider[] providers =
            new ICalibrationProvider[] {
                new AgB1500ACalibrationProvider(),
                new Ag415xCalibrationProvider() };

        public ICalibration Create(IConfiguration configuration)
        {
            SpaModel model = configuration.QuerySpaModel();
            foreach (ICalibrationProvider provider in providers)
            {
                ICalibration calibration = provider.Create(model, configuration);
                if (calibration != null) return calibration;
            }
            return null;
        }
    }

    internal interface ICalibrationProvider
    {
        ICalibration Create(SpaModel model, IConfiguration configuration);
    }

    internal class AgB1500ACalibrationProvider : ICalibrationProvider
    {
        public ICalibration Create(SpaModel model, IConfiguration configuration)
        {
            switch (model)
            {
                case SpaModel.AgB1500A:
                case SpaModel.AgB1505A:
                    IAgB1500AConfiguration AgB1500AConfig = configuration as IAgB1500AConfiguration;
                    if (AgB1500AConfig == null) return null;
                    return AgB1500AConfig.Calibration;
            }
            return null;
        }
    }

    internal class Ag415xCalibrationProvider : ICalibrationProvider
    {
        public ICalibration Create(SpaModel model, IConfiguration configuration)
        {
            switch (model)
            {
                case SpaModel.Ag4155B:
                case SpaModel.Ag4155C:
                case SpaModel.Ag4156B:
                case SpaModel.Ag4156C:
                    IAg415xConfiguration Ag415xConfig = configuration as IAg415xConfiguration;
                    if (Ag415xConfig == null) return null;
                    return Ag415xConfig.Calibration;
            }
            return null;
        }
    }

    /// <summary>
    /// A dialog with a calibration page and an SMU zero cancel page.
    /// </summary>
    internal class CalibrationCoordinator : OperatorDialogCoordinator, ICalibrationCoordinator
    {
        private readonly ICalibration calibration;
        private SmuZeroCancelIndicator indicator;
        private bool operable = true;
        private bool noteVisible;

        private Button calibrate;
        private Label status;
        private CheckBox automatic;
        private CheckBox zeroCancel;
        private Label note;

        public CalibrationCoordinator(ICalibration calibration)
        {
            this.calibration = calibration;
        }

        public void SetIndicator(SmuZeroCancelIndicator indicator)
        {
            this.indicator = indicator;
            indicator.On = calibration.SmuZeroCancel;
        }

        public void ShowGuiAsModal()
        {
            Show(0);
        }

        public void ShowSmuZeroCancelPage()
        {
            Show(1);
        }

        public void SetOperability(bool operable)
        {
            this.operable = operable;
            Apply();
        }

        public void SetNoteVisibility(bool visible)
        {
            noteVisible = visible;
            Apply();
        }

        /// <summary>
        /// Shows the dialog on the page of the index.
        /// </summary>
        private void Show(int page)
        {
            using (OperatorDialog d = new OperatorDialog("Calibration", 360, 230))
            using (Timer poll = new Timer())
            {
                note = OperatorDialog.Add(d.Body, new Label(), "Not available while standby is on.");
                TabControl tabs = new TabControl();
                tabs.Size = new Size(330, 150);
                d.Body.Controls.Add(tabs);

                FlowLayoutPanel calibrationPage = AddPage(tabs, "Calibration");
                calibrate = OperatorDialog.Add(calibrationPage, new Button(), "Self-Calibration");
                calibrate.Click += delegate { calibration.Calibrate(); Apply(); };
                status = OperatorDialog.Add(calibrationPage, new Label(), string.Empty);
                automatic = OperatorDialog.Add(calibrationPage, new CheckBox(), "Auto calibration");
                automatic.Checked = calibration.Automation.Enabled;
                automatic.CheckedChanged += delegate { calibration.Automation.Enabled = automatic.Checked; };

                FlowLayoutPanel zeroCancelPage = AddPage(tabs, "SMU Zero Cancel");
                zeroCancel = OperatorDialog.Add(zeroCancelPage, new CheckBox(), "SMU Zero Cancel");
                zeroCancel.Checked = calibration.SmuZeroCancel;
                zeroCancel.CheckedChanged += delegate
                {
                    calibration.SmuZeroCancel = zeroCancel.Checked;
                    if (indicator != null) indicator.On = calibration.SmuZeroCancel;
                };

                d.AddButton("Close", DialogResult.Cancel);
                tabs.SelectedIndex = page;
                poll.Interval = 250;
                poll.Tick += delegate { Apply(); };
                poll.Start();
                ShowModal(d, null);
            }
        }

        private static FlowLayoutPanel AddPage(TabControl tabs, string text)
        {
            TabPage page = new TabPage(text);
            FlowLayoutPanel column = OperatorDialog.Column();
            page.Controls.Add(column);
            tabs.TabPages.Add(page);
            return column;
        }

        /// <summary>
        /// Shows the locks, the note and the calibration state on the open dialog.
        /// </summary>
        protected override void Apply()
        {
            if (dialog == null) return;
            bool calibrating = calibration.Calibrating;
            calibrate.Enabled = operable && !calibrating;
            status.Text = calibrating ? "Calibrating..." : "Ready";
            automatic.Enabled = operable;
            zeroCancel.Enabled = operable && !calibrating;
            note.Visible = noteVisible;
        }
    }
}
