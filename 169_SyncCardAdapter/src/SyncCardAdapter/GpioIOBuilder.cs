// Written here: the builder of the sync card's GPIO IO, which GpioPair (the adapter's GPIO pair)
// uses and no file of the first commit holds. Built as the KVM card proxy's GPIO builder (110) builds its IO.
using System;
using System.Globalization;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SyncCardAdapter
{
    /// <summary>
    /// The sync card's GPIO as network IO: one IO (number 1, the drivers' index) of 12 lines for each direction. A
    /// domain already published is reused, so a collection built again (to set the status) holds the registered ones.
    /// </summary>
    internal sealed class GpioIOBuilder : DeviceIOBuilder
    {
        private const ushort IoNumber = 1;

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            Io io = UnregisterControl(ioFamilyProfile.Slot.Address.CreateNested(IoNumber, ioFamilyProfile.IoStyle),
                () => new Io(ioFamilyProfile.Slot, IoNumber, ioFamilyProfile.IoStyle, IoNumber.ToString(CultureInfo.InvariantCulture), Signals.Gpi, int.MaxValue));
            // Both drivers carry 12 lines (GpioInputsDriver and GpioOutputsDriver).
            Component[] lines = Enumerable.Range(1, GpioInputsDriver.generatorInitializedAndurlInitialized)
                .Select(i => (ushort)i)
                .Select(i => UnregisterControl(io.Address.CreateNested(i, IoStyle.None),
                    () => new Component(io, i, i.ToString(CultureInfo.InvariantCulture), Signals.Gpi, int.MaxValue)))
                .ToArray();
            return new[] { new DeviceIO(io, lines) };
        }
    }
}
