/*
 * Decodes the Blacklight port status push into one BlacklightDeviceStatus per port and passes each
 * to the base class cache, which completes it with host controller data and announces it. Messages
 * from every redundancy rank are accepted; the rank is taken from the message's menu item and
 * stamped on every record.
 */
using System.Collections.Generic;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.Redundancy;

namespace AudioEngine
{
    /// <summary>
    /// Handles the Blacklight port status message: each status is one record per Blacklight port, for
    /// any host controller type in the set.
    /// </summary>
    internal class BlacklightPortsStatusPushHandler : BlacklightStatusPushHandler
    {
        private const int BlacklightPortsStatusMessageId = 68;

        private static readonly HashSet<HcDeviceType> hcDeviceTypes = new HashSet<HcDeviceType>
                                                                {
                                                                    HcDeviceType.UnknownHc,
                                                                    HcDeviceType.NoHostController
                                                                };

        internal BlacklightPortsStatusPushHandler(PRIRORA.AudioEngineLib.DspConnections dspConnections)
            : base(dspConnections, hcDeviceTypes)
        {
            DspConnections.RegisterHandler(BlacklightPortsStatusMessageId, HandleStatusMessage);
        }

        internal override void HandleStatusMessage(RxMessage m)
        {
            RedundancyRank rank = m.ResolveMenuItem.DspRedundancyRank;

            // The record count is not carried in the message: urlInitialized fixes it, so the
            // sender must supply exactly that many records of four fields each (lock, status,
            // location, SRC flag) or every later read falls out of step.
            for (int i = 0; i < urlInitialized; ++i)
            {
                uint lockStatus = m.ReadUInt();
                uint status = m.ReadUInt();
                int locationNumber = (int)m.ReadInt();
                // Only a value of exactly 1 means the device has SRC; 0, 2 or any other value
                // reads as false.
                bool deviceHasSrc = m.ReadInt() == 1;

                UpdateStatus(new BlacklightDeviceStatus
                                   {
                                       DspCoreRedundancyRank = rank,
                                       BlacklightPortIndex = i,
                                       LowerVer = lockStatus,
                                       UpperVer = status,
                                       DeviceLocation = (BlacklightDeviceLocation)locationNumber,
                                       DeviceHasSrc = deviceHasSrc
                                   });
            }
        }
    }
}
