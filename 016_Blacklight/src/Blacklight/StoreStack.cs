using System.Linq;
using Options;
using PRIRORA.BulkIO;
using PRIRORA.Blacklight;
using PRIRORA.DspIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    internal static class StoreStack
    {
        /// <summary>
        /// Slot parity selects the DSP core, so consecutive slots alternate between the two cores.
        /// </summary>
        private const int MaxTdmSlots = 2;

        private static readonly int ChannelsPerPort
            = AssignerRegularityHelper.Max(AssignerRegularity.MaxEnvironmentCount);

        /// <summary>
        /// Maps a TDM slot to a global port index. Even slots map to slot/2 on core 1. Odd slots
        /// map past the core-1 range, to ((slot+1)/2) + ChannelsPerPort - 1. For example, with
        /// ChannelsPerPort 8, slot 4 gives 2 and slot 3 gives 9.
        /// </summary>
        private static int ToCanonicalNodeIndex(int originalTdmSlot)
        {
            int value;
            // Slots are assumed to be non-negative. A negative odd slot gives a remainder of -1,
            // which still takes the else branch.
            if (originalTdmSlot%MaxTdmSlots == 0)
            {
                // retrieve DSP Core 1 port
                value = originalTdmSlot/MaxTdmSlots;
            }
            else
            {
                // retrieve DSP Core 2 port
                value = ((originalTdmSlot + MaxTdmSlots - 1)/MaxTdmSlots) + ChannelsPerPort - 1;
            }

            return value;
        }

        /// <summary>
        ///     Get the <see cref="BlacklightPortDriver" /> handle from <see cref="BlacklightPortDriversRegistry" />.
        /// </summary>
        /// <param name="eventArgs">
        ///     The <see cref="RedundantEnvironmentResourceEventArgs" /> indicating the
        ///     current DSP Core and TDM slot.
        /// </param>
        /// <returns>
        ///     A <see cref="BlacklightPortDriver" />.
        /// </returns>
        public static BlacklightPortDriver GetPortByEventIndex(
            RedundantEnvironmentResourceEventArgs eventArgs)
        {
            PriroraAssert.Assert(
                  eventArgs != null,
                "eventArgs != null");

            // The lookup uses both the redundancy rank and the derived global index, so the same
            // slot can resolve to different drivers per rank.
            return BlacklightPortDriversRegistry.GetPortByGlobalIndex(
                eventArgs.EnvironmentRedundancyRank,
                ToCanonicalNodeIndex(eventArgs.Index));
        }

        /// <summary>
        ///     Checks whether not redundant mode.
        /// </summary>
        /// <param name="blacklightPortDriversManager">
        ///     The <see cref="BlacklightPortDriversManager" /> requesting the device.
        /// </param>
        /// <returns>
        ///     True if not redundant mode.
        /// </returns>
        public static bool IsRedundancyDisabled(
             this BlacklightPortDriversManager blacklightPortDriversManager)
        {
            PriroraAssert.Assert(
                blacklightPortDriversManager != null,
                "blacklightPortDriversManager != null");

            return
                 !blacklightPortDriversManager.IsRedundancyEnabled;
        }

        /// <summary>
        ///     Gets the corresponding "matching" port from the other DSP Core.
        /// </summary>
        /// <param name="blacklightPortDriversManager">
        ///     The <see cref="BlacklightPortDriversManager" /> requesting the port.
        /// </param>
        /// <param name="port">
        ///     The <see cref="BlacklightPortDriver" /> for this DSP Core.
        /// </param>
        /// <returns>
        ///     A <see cref="BlacklightPortDriver" />.
        /// </returns>
        public static BlacklightPortDriver GetOppositePort(
            this BlacklightPortDriversManager blacklightPortDriversManager,
            BlacklightPortDriver port)
        {
            PriroraAssert.Assert(
                blacklightPortDriversManager != null,
                "blacklightPortDriversManager != null");
            PriroraAssert.Assert(
                port != null,
                "port != null");

            // The match must share the range index and the redundancy rank but have a different
            // global index. The result is null when no such driver exists.
            return
                 blacklightPortDriversManager.AllBlacklightPortDrivers
                                                .FirstOrDefault(
                                                              (candidate) =>
                                                              candidate.IndexInRange
                                                              == port.IndexInRange
                                                              && candidate.DspCoreRedundancyRank
                                                              == port.DspCoreRedundancyRank
                                                              && candidate.GlobalIndex
                                                              !=
                                                              port.GlobalIndex);
        }

        /// <summary>
        ///     Gets the BlacklightDeviceType.
        /// </summary>
        /// <param name="blacklightPortDriversManager">
        ///     The
        ///     <see cref="BlacklightPortDriversManager" />
        ///     requesting the device.
        /// </param>
        /// <param name="port">
        ///     The <see cref="BlacklightPortDriver" /> for this DSP Core.
        /// </param>
        /// <returns>
        ///     A <see cref="BlacklightDeviceType" />
        /// </returns>
        public static BlacklightDeviceType GetConfiguredDeviceType(
             this BlacklightPortDriversManager blacklightPortDriversManager,
             BlacklightPortDriver port)
        {
            PriroraAssert.Assert(
                blacklightPortDriversManager != null,
                "blacklightPortDriversManager != null");
            PriroraAssert.Assert(
                port != null,
                "port != null");

            // A primary driver answers with its own configured type. A missing configured value
            // becomes the enum default.
            PrimaryBlacklightPortDriver primaryBlacklightPortDriver
                = port as PrimaryBlacklightPortDriver;
            if (primaryBlacklightPortDriver != null)
            {
                return primaryBlacklightPortDriver.ConfiguredDeviceType.GetValueOrDefault();
            }

            // Without redundancy there is no partner port to borrow a type from.
            if (blacklightPortDriversManager.IsRedundancyDisabled())
            {
                return BlacklightDeviceType.Null;
            }

            // A non-primary port takes the device type configured on its matching primary on the
            // other core. If there is no match, or the match is not primary, the result is Null.
            PrimaryBlacklightPortDriver matchingPort
                = blacklightPortDriversManager.GetOppositePort(port) as PrimaryBlacklightPortDriver;
            if (matchingPort != null)
            {
                return matchingPort.ConfiguredDeviceType.GetValueOrDefault();
            }

            return BlacklightDeviceType.Null;
        }
    }
}
