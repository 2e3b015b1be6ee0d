using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TslUmd.Functions
{
    /// <summary>
    /// Creates the four TSL UMD settings and links the protocol switch to the DLE setting.
    /// </summary>
    internal class TslUmdFunctions
    {
        internal TslUmdServicePortFunction TslUmdServicePortFunction { get; private set; }
        internal TslUmdScreenIdSettingFunction TslUmdScreenIdSettingFunction { get; private set; }
        internal TslUmdProtocolSettingFunction TslUmdProtocolSettingFunction { get; private set; }
        internal TslUmdIsUdpExpectingToReceiveDleSettingFunction TslUmdIsUdpExpectingToReceiveDleSettingFunction { get; private set; }

        public void Initialise()
        {
            TslUmdServicePortFunction = new TslUmdServicePortFunction(@"Main");
            TslUmdScreenIdSettingFunction = new TslUmdScreenIdSettingFunction(@"Main");
            TslUmdProtocolSettingFunction = new TslUmdProtocolSettingFunction(@"Main");
            TslUmdIsUdpExpectingToReceiveDleSettingFunction = new TslUmdIsUdpExpectingToReceiveDleSettingFunction(@"Main");

            // To enable assignation of this protocol function by rotating a knob, use an assigner control
            // that can also send indications to the TSL UMD added function, to inform TSL UMD whether it
            // should be parsing UDP packets with or without a DLE wrapper.
            var assignerControl =
                new AutoEventAssignerControl(
                    TslUmdProtocolSettingFunction.GenericAssignerFunction.Name + ".Ctrl",
                    AssignerRegularity.Active);

            assignerControl.DisplayChanged += ProtocolSettingDisplayChanged;

            AssignerLib.Assigner.TheAssigner.AssignById(
                assignerControl.Id, AssignerControlLocation.S1,
                TslUmdProtocolSettingFunction.GenericAssignerFunction.Id, AssignerFunctionLocation.F1);
        }

        /// <summary>
        /// When the protocol LED is on, meaning TCP, the DLE setting is marked invalid and is forced to
        /// false. When it is off, the DLE setting is valid.
        /// </summary>
        private void ProtocolSettingDisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(e is LedValueEventArgs guiInfo)) return;

            var frontPanelRocker = guiInfo.LedStatus == LedStatus.On;

            TslUmdIsUdpExpectingToReceiveDleSettingFunction.GenericAssignerFunction
                .SetInputValidity(frontPanelRocker
                    ? InputValidity.Invalid
                    : InputValidity.Valid, true);

            if (frontPanelRocker && TslUmdIsUdpExpectingToReceiveDleSettingFunction.IsUdpExpectingToReceiveDle)
            {
                TslUmdIsUdpExpectingToReceiveDleSettingFunction.SetValue(BoolValueEventArgs.False);
            }
        }
    }
}
