namespace PRIRORA.UIFramework.Assigner
{
    using System;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.MeterBridgeConfig;
    using PRIRORA.Severity;

    /// <summary>
    /// Handling of PRIRORA MIPS meter bridge configuration settings.
    /// </summary>
    public class MeterBridgeConfigAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// The current meter bridge configuration.
        /// </summary>
        private MeterBridgeConfiguration meterReadingSourceSelection;

        /// <summary>
        /// Event to signal that display settings have been changed.
        /// </summary>
        public event EventHandler<MbConfigValueEventArgs> DisplayChanged;

        /// <summary>
        /// Gets or sets the source and destination information.
        /// </summary>
        public MeterBridgeConfiguration MeterConfigSettings
        {
            get
            {
                return this.meterReadingSourceSelection;
            }

            private set
            {
                // No equality check, so every display raises PropertyChanged even when the value
                // is unchanged.
                this.meterReadingSourceSelection = value;
                this.OnPropertyChanged(nameof(this.MeterConfigSettings));
            }
        }

        /// <summary>
        /// Requests a set of the active value.
        /// </summary>
        /// <param name="configSettings"> Settings to set. </param>
        public void RequestSetValue(MeterBridgeConfiguration configSettings)
        {
            // A null configuration is dropped silently, so nothing is sent and no event fires.
            if (configSettings == null)
            {
                return;
            }

            MbConfigValueEventArgs args = new MbConfigValueEventArgs(configSettings);
            // Sending does not update MeterConfigSettings; the value only changes when the display
            // comes back through HandleDisplay.
            this.EventAssignerControl.Send(args);
        }

        /// <summary>
        /// Handles displaying of meter bridge configuration settings.
        /// </summary>
        /// <param name="valueEventArgs">Arguments to handle.</param>
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // The base handling runs first for every argument type, before this class reacts to
            // its own type.
            base.HandleDisplay(valueEventArgs);

            // Other argument types are left to the base only; the settings and DisplayChanged stay
            // untouched.
            if (valueEventArgs is MbConfigValueEventArgs args)
            {
                // The property is set before DisplayChanged is raised, so listeners that read
                // MeterConfigSettings see the new value.
                this.MeterConfigSettings = args.MeterConfig;
                this.OnDisplayChanged(this, args);
            }
        }

        /// <summary>
        /// Handles the display changed event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="args">Event arguments to handle.</param>
        public void OnDisplayChanged(object sender, MbConfigValueEventArgs args)
        {
            this.DisplayChanged?.Invoke(sender, args);
        }
    }
}
