namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Windows.Input;
    using NetworkTypes;

    /// <summary>
    /// A base class for assigner control view models of enums.
    /// </summary>
    public class EnumValueAssignerControlViewModel : AssignerControlViewModel
    {
        private int currentValue;

        private EnumPrepareEventArgs enumPrepareEventArgs;

        private EventHandler currentValueChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumValueAssignerControlViewModel"/> class.
        /// </summary>
        public EnumValueAssignerControlViewModel()
        {
            this.InitialiseCommands();
        }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>The current value.</value>
        public int CurrentValue
        {
            get => this.currentValue; 
            
            // Setting CurrentValue does not store anything; it only sends a request, and the
            // getter changes only when the console echoes back a value through HandleDisplay.
            set => this.RequestSetValue(value);
        }

        /// <summary>
        /// Gets the request set value command.
        /// </summary>
        /// <value>The request set value command.</value>
        public ICommand RequestSetValueCommand { get; protected set; }

        private void InitialiseCommands()
        {
            this.RequestSetValueCommand = new AttachedCommandBehavior.SimpleCommand
                                              {
                                                  ExecuteDelegate =  this.RequestSetValueFromParameter
                                              };
        }

        /// <summary>
        /// Handles the prepare.
        /// </summary>
        /// <param name="e">The <see cref="PRIRORA.NetworkTypes.PrepareEventArgs" /> instance containing the event data.</param>
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            if (e is EnumPrepareEventArgs)
            {
                // The prepare args supply the enum type used to validate values; until they
                // arrive, both display and set requests are dropped.
                this.enumPrepareEventArgs = (EnumPrepareEventArgs)e;
            }
        }

        /// <summary>
        /// Handles the display.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is EnumValueEventArgs)
            {
                var prepareEvent = this.enumPrepareEventArgs;

                if (prepareEvent == null)
                {
                    return;
                }

                // Values are applied only while output is valid, so a stale value received during
                // invalid output does not overwrite the current one.
                if (this.OutputValid == OutputValidity.Valid)
                {
                    var candidateValue = ((EnumValueEventArgs)e).EnumValueAsInt;

                    // Values not defined in the prepared enum type are discarded silently, as are
                    // repeats of the current value, so no change event fires for them.
                    if (this.currentValue != candidateValue && Enum.IsDefined(prepareEvent.EnumType, candidateValue))
                    {
                        this.currentValue = candidateValue;
                        this.OnCurrentValueChanged();
                        this.OnPropertyChanged(nameof(this.CurrentValue));
                    }
                }
            }
        }

        /// <summary>
        /// Requests the set value.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        public void RequestSetValue(int enumValue)
        {
            var prepareEvent = this.enumPrepareEventArgs;

            if (prepareEvent != null)
            {
                // Undefined values are never sent to the network; the request just returns.
                if (!Enum.IsDefined(prepareEvent.EnumType, enumValue))
                {
                    return;
                }

                var eventArgs = EnumValueEventArgs.BuildEnumValueEventArgs(prepareEvent.EnumValueEventArgsType, enumValue);

                this.EventAssignerControl.Send(eventArgs);
            }
        }

        /// <summary>
        /// Occurs when [current value changed].
        /// </summary>
        public event EventHandler CurrentValueChanged
        {
            add => this.currentValueChanged += value; 
            
            remove => this.currentValueChanged -= value;
        }

        private void OnCurrentValueChanged()
        {
            var handler = this.currentValueChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void RequestSetValueFromParameter(object parameter)
        {
            var newValue = parameter as int?;
            if (newValue == null)
            {
                // A boxed int unboxes to int? and passes; any other type, including a string such
                // as "3", ends up here and throws.
                throw new ArgumentException(
                    $"{nameof(EnumValueAssignerControlViewModel)} RequestSetValueCommand passed parameter {parameter} which isn't an int.");
            }

            this.RequestSetValue(newValue.Value);
        }
    }
}
