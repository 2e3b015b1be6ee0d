/*
 * Represents one selectable scale range, in decibels, for the equalizer. It holds a single LED
 * switch and watches it. Only when the switch's LED turns on does the class raise
 * SwitchStateChanged, which lets listeners learn which range was picked. The range value also
 * drives the legend text and the name of the assigner control that the switch is bound to.
 */
namespace PRIRORA.Effects.ViewModels.EQ
{
    using System;
    using System.ComponentModel;

    using PRIRORA.UIFramework.Assigner;

    public sealed class ScaleRangeOptionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        /// <summary>
        /// Fixed at construction; both Legend and the control name are built from it.
        /// </summary>
        private readonly int range;

        private LedSwitchAssignerControlViewModel @switch;

        #endregion

        #region Constructors and Destructors

        public ScaleRangeOptionViewModel(int range)
        {
            this.range = range;
            // This goes through the private setter, so the PropertyChanged subscription is already
            // in place before the switch is added as a child.
            this.AddChildren(new[] { this.Switch = new LedSwitchAssignerControlViewModel() });
        }

        #endregion

        #region Public Properties

        public int Range
        {
            get
            {
                return this.range;
            }
        }

        public string Legend
        {
            get
            {
                // For example, a range of 12 gives "12 dB".
                return this.range + " dB";
            }
        }

        public LedSwitchAssignerControlViewModel Switch
        {
            get
            {
                return this.@switch;
            }

            // Only the constructor calls this setter, so the handler is attached exactly once.
            private set
            {
                this.@switch = value;
                this.@switch.PropertyChanged += this.OnSwitchChanged;
            }
        }

        #endregion

        #region Public Events
        
        public event EventHandler SwitchStateChanged;

        #endregion

        #region Methods

        private void OnSwitchChanged(object sender, PropertyChangedEventArgs e)
        {
            // All property changes except BoolLedState are ignored.
            if (e.PropertyName != "BoolLedState")
            {
                return;
            }

            // The event fires only when the LED turns on. Turning it off raises nothing, so
            // listeners see only selections.
            if ((sender as LedSwitchAssignerControlViewModel).BoolLedState)
            {
                this.OnSwitchStateChanged();
            }
        }

        private void OnSwitchStateChanged()
        {
            // The handler is copied to a local first, so one removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler switchStateChanged = this.SwitchStateChanged;
            if (switchStateChanged != null)
            {
                switchStateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods and Operators

        public void LoadInScope(AssignerScope assignerScope)
        {
            // A range of 12 binds the switch to the control named "12dBButton".
            this.Switch.BuildAssignerControl(assignerScope, this.Range + "dBButton");
        }

        #endregion
    }
}
