using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight.GenericControl.Functions
{
    /// <summary>
    /// A Blacklight port mode function's new mode, and the regular (port number) of its port.
    /// </summary>
    public class BlacklightPortModeEventArgs : EventArgs
    {
        public BlacklightPortModeEventArgs(EnumValueEventArgs<BlacklightPortMode> value, int portNumber)
        {
            EnumValue = value.EnumValue;
            PortNumber = portNumber;
        }

        public BlacklightPortMode EnumValue { get; }

        public int PortNumber { get; }
    }

    /// <summary>
    /// A physical port mode function's new mode, and the regular (port number) of its port.
    /// </summary>
    public class PhysicalPortModeEventArgs : EventArgs
    {
        public PhysicalPortModeEventArgs(EnumValueEventArgs<PhysicalPortMode> value, int portNumber)
        {
            EnumValue = value.EnumValue;
            PortNumber = portNumber;
        }

        public PhysicalPortMode EnumValue { get; }

        public int PortNumber { get; }
    }
}
