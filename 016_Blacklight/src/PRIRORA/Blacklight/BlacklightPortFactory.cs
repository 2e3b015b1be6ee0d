/*
 * Builds the driver objects for one Blacklight port of a DSP core: always a primary driver, plus a
 * secondary driver when redundant Blacklight is supported. Each driver is registered with
 * BlacklightPortDriversRegistry as it is produced. The main-core entry point also passes its
 * primary drivers to BlacklightPortsRegistrar. The primary driver gets the shared environment and
 * the device type handlers, which the factory imports and passes on unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using Options;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class BlacklightPortFactory
    {
        private readonly IBlacklightEnvironment _blacklightEnvironment;
        private readonly BlacklightDeviceTypeHandlers _mainDictionary;
        private readonly BlacklightPortsRegistrar _fileSerializer;

        [ImportingConstructor]
        private BlacklightPortFactory(IBlacklightEnvironment blacklightEnvironment,
                                       BlacklightDeviceTypeHandlers mainDictionary,
                                       BlacklightPortsRegistrar fileSerializer)
        {
            _blacklightEnvironment = blacklightEnvironment;
            _mainDictionary = mainDictionary;
            _fileSerializer = fileSerializer;
        }

        /// <summary>
        /// Offset added to a port index to form a secondary driver's GlobalIndex; it is the maximum
        /// that AssignerRegularityHelper reports for BlacklightPort.
        /// </summary>
        private static readonly int SecondaryPortsStartIndex =
            AssignerRegularityHelper.Max(AssignerRegularity.BlacklightPort);

        /// <summary>
        /// ToArray forces the lazy builder to run at once, so both drivers are created and
        /// registered before the primary ones go to the registrar.
        /// </summary>
        public IEnumerable<BlacklightPortDriver> BuildMainDspCoreBlacklightPortDrivers(int blacklightPortIndex,
                                                                                       BlacklightPortNetDomains blacklightPortNetDomains)
        {
            PriroraAssert.Assert(blacklightPortNetDomains != null, "blacklightPortNetDomains != null");

            var blacklightPortDrivers = BuildBlacklightPortDrivers(blacklightPortIndex,
                                                                   blacklightPortNetDomains,
                                                                   RedundancyRank.Main).ToArray();

            // Only primary drivers of the main core reach the registrar; backup-core drivers and
            // secondary drivers are never passed to it.
            _fileSerializer.RegisterBlacklightPorts(blacklightPortDrivers.OfType<PrimaryBlacklightPortDriver>());

            return blacklightPortDrivers;
        }

        /// <summary>
        /// Returns the lazy sequence unchanged, so drivers are built and registered only when the
        /// caller enumerates it, and again on each further enumeration.
        /// </summary>
        public IEnumerable<BlacklightPortDriver> BuildBackupDspCoreBlacklightPortDrivers(int blacklightPortIndex,
                                                                                         BlacklightPortNetDomains blacklightPortNetDomains)
        {
            PriroraAssert.Assert(blacklightPortNetDomains != null, "blacklightPortNetDomains != null");

            return BuildBlacklightPortDrivers(blacklightPortIndex,
                                              blacklightPortNetDomains,
                                              RedundancyRank.Backup);
        }

        /// <summary>
        /// This is an iterator method, so nothing in it, not even the assertion, runs until the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<BlacklightPortDriver> BuildBlacklightPortDrivers(int blacklightPortIndex,
                                                                                         BlacklightPortNetDomains blacklightPortNetDomains,
                                                                                         RedundancyRank dspCoreRedundancyRank)
        {
            PriroraAssert.Assert(blacklightPortNetDomains != null, "blacklightPortNetDomains != null");

            var startPortIndex = blacklightPortIndex;

            // Naming example: with index 0 the name is "Main port 1" when redundancy is supported
            // and "Blacklight port 1" otherwise; the number shown is the index plus one.
            var primaryPortDriver = new PrimaryBlacklightPortDriver(startPortIndex,
                                                   blacklightPortNetDomains,
                                                   _blacklightEnvironment,
                                                   _mainDictionary,
                                                   dspCoreRedundancyRank)
                   {
                       GlobalIndex = startPortIndex,
                       Name = new System.Text.StringBuilder(Options.Options.SupportsRedundantBlacklight ? "Main" : "Blacklight")
                              .Append(" port " + (startPortIndex + 1))
                              .ToString()
                   };

            // The driver is registered before it is yielded, so a consumer that receives it can
            // already find it in the registry.
            BlacklightPortDriversRegistry.Register(primaryPortDriver);

            yield return primaryPortDriver;

            if (Options.Options.SupportsRedundantBlacklight)
            {
                // The secondary driver shares the port index and core rank but gets no environment
                // or handlers; for index 2 it is named "Backup port 3", with GlobalIndex 2 plus
                // SecondaryPortsStartIndex.
                var secondaryPortDriver = new SecondaryBlacklightPortDriver(startPortIndex,
                                                         dspCoreRedundancyRank)
                       {
                           GlobalIndex = startPortIndex + SecondaryPortsStartIndex,
                           Name = "Backup port " + (startPortIndex + 1)
                       };

                BlacklightPortDriversRegistry.Register(secondaryPortDriver);

                yield return secondaryPortDriver;
            }
        }
    }
}
