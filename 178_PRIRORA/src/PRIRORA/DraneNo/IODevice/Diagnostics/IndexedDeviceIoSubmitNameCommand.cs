/*
 * Adds an "IOSubmitName" command bound to one device index. When run, it looks that device up on
 * the host and picks the input or output at the given I/O index in each of the device's I/O
 * collections. It then asks every audio-carrying one that can be labelled to take the new name.
 * The device is looked up again on every run, so if the device at that index is gone, the command
 * reports it and stops.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IODevice;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Diagnostics
{
    public class IndexedDeviceIoSubmitNameCommand
    {
        private readonly IHostsDevices devicesHost;
        /// <summary>
        /// The index is fixed at construction; the driver itself is never cached.
        /// </summary>
        private readonly int deviceIndex;

        private const string idOption = "Name";
        private const string indexOption = "Index";
        private const string channelNumberOption = "IoSlot";

        public IndexedDeviceIoSubmitNameCommand(
            IHostsDevices devicesHost, int deviceIndex, PRIRORA.CmdInterp.CmdLevel cmdLevel)
        {
            PriroraAssert.Assert(null != devicesHost, "devicesHost != null");
            PriroraAssert.Assert(null != cmdLevel, "cmdLevel != null");

            this.devicesHost = devicesHost;
            this.deviceIndex = deviceIndex;

            // The slot switch's help text is built from every IoSlotId name joined by spaces, so
            // it follows the enum as it changes.
            cmdLevel.AddCmd(
                new Cmd("IOSubmitName",
                String.Format("Submit a new name to the device IO at index {0}",
                deviceIndex),
                this.submitName,
                new Argument[]
                {
                    new SwitchValueArgument('i', indexOption, "Index to set."),
                    new SwitchValueArgument('n', idOption, "Name to set."),
                    new SwitchValueArgument('s', channelNumberOption,
                    Enum.GetNames(typeof(DeviceIOCollection.IoSlotId)).AsString(false, true, " "))
                }));
        }

        private void submitName(UserArgumentValues userArgs)
        {
            DeviceDriverBase deviceDriver =
                this.devicesHost.GetDeviceAtIndex(this.deviceIndex);

            if (null == deviceDriver)
            {
                Console.WriteLine("No device at index {0}", this.deviceIndex);
                return;
            }

            // The device line prints before the arguments are checked, so a run with missing
            // arguments still shows which device was targeted.
            Console.WriteLine("Device at {0}: \"{1}\"", this.deviceIndex, deviceDriver.Name);

            String name;
            UInt32 index;
            DeviceIOCollection.IoSlotId slotId;

            // All three lookups must succeed. The || operators short-circuit, so the first failure
            // returns silently without touching any label.
            if (!userArgs.GetValueForArgument(idOption, out name) ||
                !userArgs.GetUInt32ValueForArgument(indexOption, out index) ||
                !userArgs.GetEnumValueForArgument(
                    channelNumberOption, out slotId))
            {
                return;
            }

            // Only Input selects inputs; every other slot value selects outputs. Narrowing the index
            // to UInt16 drops its high bits, so 65537 becomes 1.
            IEnumerable<DeviceIO> ios = deviceDriver.DeviceIOCollections
                 .Select(diot =>
                   slotId != DeviceIOCollection.IoSlotId.Input
                   ? (DeviceIO)diot.GetOutput((UInt16)index)
                   : diot.GetInput((UInt16)index))
                  .Where(dio => null != dio &&
                         dio.NetIO.CarriedSignals == IONet.Signals.Audio)
                  ;

            // ForEach enumerates the lazy query, so the input and output lookups happen here.
            // Entries that aren't INamed are skipped without any message.
            ios.ForEach(
                dio =>
                 {
                     INamed named = dio as INamed;
                     if (null != named)
                     {
                         named.RequestSetLabel(name, null);
                     }
                 });
        }
    }
}
