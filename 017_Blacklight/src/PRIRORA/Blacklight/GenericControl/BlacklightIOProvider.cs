/*
 * Shared composition part that describes the Blacklight I/O environment. It holds one MADI I/O
 * range built over the audio engine's remote MADI connector indices, the console sample rate
 * status and a TDM scheme chosen when the field is initialised. Callers get per-port MADI
 * connectors as eight-entry slices of that range, and per-port Dante sample rate status from the
 * audio engine.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AudioEngineLib;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.ConsoleIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Blacklight.GenericControl
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    [Export(typeof(IProvidesBlacklightBridgeMadiResources))]
    [Export(typeof(IBlacklightEnvironment))]
    public sealed class BlacklightIOProvider : IBlacklightEnvironment, IProvidesBlacklightBridgeMadiResources, IProvidesDualDomainMadiResources
    {
        private readonly MadiIoRange _madiIoRange = new MadiIoRange(AudioEngineLib.AudioEngine.RemoteMadiConnectorIndices, AudioEngineLib.AudioEngine.RemoteMadiConnectorIndices, AudioEngineLib.AudioEngine.RemoteMadiConnectorIndices, ConsoleSampleRateStatus.Instance, DeterminedTdmScheme);

        public BlacklightIOProvider()
        {
        }

        /// <summary>
        /// Returns the external master clock scheme when the options allow locking to MADI over
        /// Blacklight, otherwise single-wire MADI. The field initializer reads it once.
        /// </summary>
        private static TdmScheme DeterminedTdmScheme
        {
            get
            {
                if (Options.Options.CanLockToMadiOverBlacklight)
                {
                    return TdmScheme.Mode2ExternalMasterClock;
                }

                return TdmScheme.SingleWireMadi;
            }
        }

        public SampleRateStatus SampleRateStatus
        {
            get { return   MadiIoRange.SampleRateStatus; }
        }

        public IControlsSrc SrcController
        {
            // No sample rate converter controller is offered here; callers receive null.
            get { return null; }
        }

        public IEnumerable<MadiConnector> GetMadiConnectors(int blacklightPortIndex)
        {
            // Same eight-per-port layout as the connector indices: port 1 gets connectors 8 to 15.
            return MadiIoRange.MadiConnectors.Skip(blacklightPortIndex * 8).Take(8);
        }

        public SampleRateStatus GetDanteSampleRateStatus(int blacklightPortIndex)
        {
            // Converts the port index to its regular DSP core before querying the engine.
            var dspCore = AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, blacklightPortIndex);
            return AudioEngineLib.AudioEngine.Instance.GetActiveDspBlacklightDeviceDanteSampleRateStatus(dspCore);
        }

        public MadiIoRange MadiIoRange
        {
            get { return _madiIoRange; }
        }
    }
}
