/*
 * Turns each Dante status push from the active DSP connection into two Blacklight port records and
 * hands them to the shared cache in BlacklightStatusPushHandler, which announces a record once the
 * matching host controller status is also known. The base constructor runs first and builds the
 * host controller status provider for the types in hcDeviceTypes; only after that is
 * HandleStatusMessage registered for this message id.
 */
using System.Collections.Generic;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

// ReSharper disable once CheckNamespace
namespace AudioEngine
{
    internal class BackstageDanteStatusPushHandler : BlacklightStatusPushHandler
    {
        private const int BackstageDanteStatusMessageId = 65;

        /// <summary>
        /// Passed to the base, which forwards it to HcDeviceStatusPushHandler; this set is wider
        /// than the one in BlacklightPortsStatusPushHandler, adding EmberPlus, Aes67 and Dante.
        /// </summary>
        private static readonly HashSet<HcDeviceType> hcDeviceTypes = new HashSet<HcDeviceType>
                                                                {
                                                                    HcDeviceType.UnknownHc,
                                                                    HcDeviceType.NoHostController,
                                                                    HcDeviceType.EmberPlus,
                                                                    HcDeviceType.Aes67,
                                                                    HcDeviceType.Dante,
                                                                };




        internal BackstageDanteStatusPushHandler(DspConnections dspConnections)
            : base(dspConnections, hcDeviceTypes)
        {
            DspConnections.RegisterHandler(BackstageDanteStatusMessageId, HandleStatusMessage);
        }




        internal override void HandleStatusMessage(RxMessage m)
        {
            // Only the active connection's reports are used, unlike BlacklightPortsStatusPushHandler, which takes
            // messages from every rank.
            if (!DspConnections.MessageSourceIsActiveConnection(m.ResolveMenuItem))
            {
                return;
            }

            // The payload is read strictly in order, both lock words first and then both status
            // words, so lock0 and status0 belong to port 0 and lock1 and status1 to port 1.
            uint lock0 = m.ReadUInt();
            uint lock1 = m.ReadUInt();
            uint status0 = m.ReadUInt();
            uint status1 = m.ReadUInt();
            RedundancyRank rank = m.ResolveMenuItem.DspRedundancyRank;

            // Only index, lock word, status word and rank are set here; device location and the
            // SRC flag keep their defaults, unlike the records built by
            // BlacklightPortsStatusPushHandler.
            UpdateStatus(new BlacklightDeviceStatus
                               {
                                   BlacklightPortIndex = 0,
                                   LowerVer = lock0,
                                   UpperVer = status0,
                                   DspCoreRedundancyRank = rank,
                               });
            UpdateStatus(new BlacklightDeviceStatus
                               {
                                   BlacklightPortIndex = 1,
                                   LowerVer = lock1,
                                   UpperVer = status1,
                                   DspCoreRedundancyRank = rank,
                               });
        }
    }
}
