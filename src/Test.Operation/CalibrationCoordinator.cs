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
            ICalibration calibration = ModelFamilyProvider.Find(configuration);
            return (calibration == null) ? null : new CalibrationCoordinator(calibration);
        }
    }

    /// <summary>
    /// A model family: its models and the configuration interface its calibration comes from.
    /// The provider sets try the families in order and the first that gives a calibration wins.
    /// </summary>
    internal class ModelFamilyProvider
    {
        private static readonly ModelFamilyProvider[] providers = new ModelFamilyProvider[]
        {
            new ModelFamilyProvider(c => (c as IAgB1500AConfiguration)?.Calibration,
                SpaModel.AgB1500A, SpaModel.AgB1505A),
            new ModelFamilyProvider(c => (c as IAg415xConfiguration)?.Calibration,
                SpaModel.Ag4155B, SpaModel.Ag4155C, SpaModel.Ag4156B, SpaModel.Ag4156C)
        };

        private readonly Func<IConfiguration, ICalibration> calibrationOf;
        private readonly SpaModel[] models;

        private ModelFamilyProvider(Func<IConfiguration, ICalibration> calibrationOf, params SpaModel[] models)
        {
            this.calibrationOf = calibrationOf;
            this.models = models;
        }

        /// <summary>
        /// The configuration's calibration from the first family of its model whose interface the
        /// configuration implements; null for an unsupported model or configuration.
        /// </summary>
        public static ICalibration Find(IConfiguration configuration)
        {
            SpaModel model = configuration.QuerySpaModel();
            foreach (ModelFamilyProvider provider in providers)
            {
                ICalibration calibration = (Array.IndexOf(provider.models, model) >= 0) ? provider.calibrationOf(configuration) : null;
                if (calibration != null) return calibration;
            }
            return null;
        }
    }

    /// <summary>
    /// A dialog with a calibration page and an SMU zero cancel page.
    /// </summary>
    internal class CalibrationCoordinator : ICalibrationCoordinator
    {
        private readonly ICalibration calibration;
        private SmuZeroCancelIndicator indicator;
        private bool operable = true;
        private bool noteVisible;

        private OperatorDialog dialog;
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
        /// Closes an open dialog.
        /// </summary>
        public void Dispose()
        {
            if (dialog != null) dialog.Close();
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
                dialog = d;
                Apply();
                poll.Interval = 250;
                poll.Tick += delegate { Apply(); };
                poll.Start();
                try
                {
                    d.ShowModal(null);
                }
                finally
                {
                    dialog = null;
                }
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
        private void Apply()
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
