/*
 * Declares two Blacklight interfaces. One raises an event when a device's status changes, and the
 * other gives a port's physical mode plus its requested and configured Blacklight modes.
 */
using System;
using System.ComponentModel.Composition;

namespace PRIRORA.Blacklight
{
    public interface IAnnouncesBlacklightHardwareStatusChanges
    {
        event EventHandler<BlacklightDeviceStatusEventArgs> BlacklightDeviceStatusChanged;
    }
    public interface IProvidesBlacklightPortFunctions
    {
        IProvidesPhysicalPortMode            PhysicalPortMode            { get; }
        IProvidesBlacklightPortMode          RequestedBlacklightPortMode { get; }
        IProvidesBlacklightPortMode          ConfiguredBlacklightPortMode  { get; }
    }
}
