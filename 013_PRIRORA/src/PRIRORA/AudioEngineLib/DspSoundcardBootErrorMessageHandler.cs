/*
 * Handles soundcard boot error messages that DspConnections routes to the handler registered under
 * 104. The handler reads two unsigned integers (board ID, then firmware version), logs them as an
 * error with the DSP rank's description, then asks that rank's connection manager to mark a
 * console restart required for its current hardware variant.
 */
using System.Diagnostics;
using AudioEngine;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class DspSoundcardBootErrorMessageHandler
    {
        public DspSoundcardBootErrorMessageHandler(DspConnections dspConnections)
        {
            dspConnections.RegisterHandler(104, new Connection.StubInfo(HandleSoundcardBootErrorMessage));
        }

        /// <summary>
        /// Set at Warning level; the boot error is traced at Error, so it passes this filter.
        /// </summary>
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("DspSoundCardBootErrorMessageHandler", SourceLevels.Warning);

        private void InvokeHardwareReboot(RedundancyRank dspRank)
        {
            // Looks up the per-connection manager for the reporting DSP rank through the
            // AudioEngine singleton, so the restart request targets only that DSP's updater.
            AudioEngine.AudioEngineConnectionManager audioEngineConnectionManager = AudioEngine.Instance.GetPerConnectionManager(dspRank);
            DspHardwareVariant dspHardwareVariant = audioEngineConnectionManager.CurrentDspHardwareVariant;
            audioEngineConnectionManager.DspSoftwareUpdater.SetConsoleRestartRequired(dspHardwareVariant);
        }

        private void HandleSoundcardBootErrorMessage(RxMessage message)
        {
            var dspRank = message.ResolveMenuItem.DspRedundancyRank;
            string dspRankName = dspRank.ToDescription();
            var sscbId = message.ReadUInt();
            var sscbVersion = message.ReadUInt();

            logger.TraceEvent(TraceEventType.Error, 0, "Received Soundcard Boot Error message from {0} DSP. Soundcard board ID {1}, firmware version {2}.", dspRankName, sscbId, sscbVersion);

            InvokeHardwareReboot(dspRank);
        }
    }
}
