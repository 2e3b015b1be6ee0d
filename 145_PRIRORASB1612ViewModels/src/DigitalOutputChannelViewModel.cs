/*
 * Models one digital output channel as a container of six child view models: a name display, a
 * label display, a label-reset switch, a mute switch, a signal meter and a clip-flag switch. The
 * constructor creates all six and registers them with the container in one AddChildren call. It
 * keeps each in a private field, and the read-only properties return those fields. Each property
 * carries an AssignableControl attribute that pairs a control name with an identifier string.
 * ChannelNumber is the property marked as the scope index, next to the class-level
 * "DigitalOutput." name prefix.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    [ScopeNamePrefix("DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public DigitalOutputChannelViewModel()
        {
            // Each field is assigned inside the argument list, so the stored field and the
            // registered child are the same instance; the private setters are not used here.
            AddChildren(_name = new LabelDisplayViewModel(),
                        _label = new ValueDisplayStringViewModel(),
                        _resetLabel = new LedSwitchAssignerControlViewModel(),
                        _mute = new LedSwitchAssignerControlViewModel(),
                        _signalLevel = new MeterViewModel(),
                        _signalLevelClipFlag = new LedSwitchAssignerControlViewModel());
        }

        #region bookkeeping

        /// <summary>
        /// Nothing in this class writes ChannelNumber, so it stays 0 until the code that creates
        /// the channel assigns it through the public setter.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        #endregion

        #region Viewmodels

        /// <summary>
        /// Gets the name of the channel.
        /// </summary>
        /// <value>
        /// The name of the channel.
        /// </value>
        [AssignableControl("Name", "PRIRORA.SB_16_12.DigitalOutputParameterId.Name")]
        public LabelDisplayViewModel Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        /// <summary>
        /// Gets the label of the channel.
        /// </summary>
        [AssignableControl("Label", "PRIRORA.SB_16_12.DigitalOutputParameterId.Label")]
        public ValueDisplayStringViewModel Label
        {
            get { return _label; }
            private set { _label = value; }
        }

        /// <summary>
        /// Gets the control that resets the label.
        /// </summary>
        [AssignableControl("ResetLabel", "SB_16_12.DigitalOutput.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            // Unlike Name, Label and Mute, the identifier strings for ResetLabel, SignalLevel and
            // SignalLevelClipFlag start with "SB_16_12.DigitalOutput." rather than the
            // "PRIRORA.SB_16_12.DigitalOutputParameterId." pattern, so keep each string exactly as
            // written when editing.
            get { return _resetLabel; }
            private set { _resetLabel = value; }
        }

        /// <summary>
        /// Gets the control that controls Mute.
        /// </summary>
        [AssignableControl("Mute", "PRIRORA.SB_16_12.DigitalOutputParameterId.Mute")]
        public LedSwitchAssignerControlViewModel Mute
        {
            get { return _mute; }
            private set { _mute = value; }
        }

        /// <summary>
        /// Gets the model for the Signal Level.
        /// </summary>
        [AssignableControl("SignalLevel", "SB_16_12.DigitalOutput.Level")]
        public MeterViewModel SignalLevel
        {
            get { return _signalLevel; }
            private set { _signalLevel = value; }
        }

        /// <summary>
        /// Gets the model for the Signal Level Clip Flag.
        /// </summary>
        [AssignableControl("SignalLevelClipFlag", "SB_16_12.DigitalOutput.SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag
        {
            get { return _signalLevelClipFlag; }
            private set { _signalLevelClipFlag = value; }
        }

        #endregion

        /// <summary>
        /// Backing fields for the six children; only the constructor writes them, and the
        /// properties hand them back unchanged.
        /// </summary>
        private LabelDisplayViewModel _name;
        private ValueDisplayStringViewModel _label;
        private LedSwitchAssignerControlViewModel _resetLabel;
        private LedSwitchAssignerControlViewModel _mute;
        private MeterViewModel _signalLevel;
        private LedSwitchAssignerControlViewModel _signalLevelClipFlag;
    }
}
