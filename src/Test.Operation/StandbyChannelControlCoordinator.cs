using System;
using System.Windows.Forms;
using Agilent.B1500.GuiModels;
using Agilent.B1500.GuiModels.Applications;
using Agilent.B1500.Instrumentation.Configuration.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The standby operator: switches the standby group's standby on and off.
    /// </summary>
    public interface IStandbyChannelControlCoordinator : IDisposable
    {
        event EventHandler StandbyOnAsserted;
        event EventHandler StandbyOffAsserted;

        /// <summary>
        /// The instrument's standby state.
        /// </summary>
        StandbyStates State { get; }

        /// <summary>
        /// Sets the model the dialog names.
        /// </summary>
        void ConformTo(SpaModel model);

        /// <summary>
        /// The indicator that shows the standby state.
        /// </summary>
        void SetIndicator(StandbyStatusIndicator indicator);

        /// <summary>
        /// Locks or unlocks the switching of standby.
        /// </summary>
        void SetOperability(bool operable);

        void ShowGuiAsModal();
    }

    /// <summary>
    /// Creates the standby operator for the instrument's model family.
    /// </summary>
    public class StandbyChannelControlCoordinatorProviderSet
    {
        /// <summary>
        /// The operator when a family provider supports the configuration, or null.
        /// </summary>
        public IStandbyChannelControlCoordinator Create(IConfiguration configuration)
        {
            if (new CalibrationProviderSet().Create(configuration) == null) return null;
            return new StandbyChannelControlCoordinator(configuration);
        }
    }

    /// <summary>
    /// A dialog with the standby group and a button switching standby.
    /// </summary>
    internal class StandbyChannelControlCoordinator : OperatorDialogCoordinator, IStandbyChannelControlCoordinator, IItemizing
    {
        private readonly IConfiguration configuration;
        private SpaModel model;
        private StandbyStatusIndicator indicator;
        private IItemizer itemizer;
        private bool operable = true;

        private Label stateLabel;
        private Button switchButton;

        public event EventHandler StandbyOnAsserted;
        public event EventHandler StandbyOffAsserted;

        public StandbyChannelControlCoordinator(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public StandbyStates State
        {
            get { return configuration.Standby; }
        }

        public void ConformTo(SpaModel model)
        {
            this.model = model;
        }

        public void SetIndicator(StandbyStatusIndicator indicator)
        {
            this.indicator = indicator;
            indicator.On = State == StandbyStates.On;
        }

        public void SetItemizer(IItemizer itemizer)
        {
            this.itemizer = itemizer;
        }

        public void SetOperability(bool operable)
        {
            this.operable = operable;
            Apply();
        }

        public void ShowGuiAsModal()
        {
            using (OperatorDialog d = new OperatorDialog("Standby", 320, 180))
            {
                string[] group = configuration.StandbyGroup;
                OperatorDialog.Add(d.Body, new Label(), "Model: " + model);
                OperatorDialog.Add(d.Body, new Label(), "Standby group: " + (group.Length > 0 ? string.Join(", ", group) : "(none)"));
                stateLabel = OperatorDialog.Add(d.Body, new Label(), string.Empty);
                switchButton = OperatorDialog.Add(d.Body, new Button(), string.Empty);
                switchButton.Click += delegate { Switch(State == StandbyStates.On ? StandbyStates.Off : StandbyStates.On); };
                d.AddButton("Close", DialogResult.Cancel);
                ShowModal(d, itemizer);
            }
        }

        /// <summary>
        /// Closes an open dialog and switches standby off when it is on.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (State != StandbyStates.Off) Switch(StandbyStates.Off);
        }

        /// <summary>
        /// Switches standby, shows it and tells the listeners.
        /// </summary>
        private void Switch(StandbyStates state)
        {
            configuration.Standby = state;
            if (indicator != null) indicator.On = state == StandbyStates.On;
            Apply();
            EventHandler handler = (state == StandbyStates.On) ? StandbyOnAsserted : StandbyOffAsserted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the state and the lock on the open dialog.
        /// </summary>
        protected override void Apply()
        {
            if (dialog == null) return;
            bool on = State == StandbyStates.On;
            stateLabel.Text = on ? "Standby is ON." : "Standby is OFF.";
            switchButton.Text = on ? "Standby OFF" : "Standby ON";
            switchButton.Enabled = operable;
            dialog.RefreshKeys();
        }
    }
}
