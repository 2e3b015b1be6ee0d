using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// The audio processing packs the system runs (reached through <c>Singleton&lt;SystemAudioProcessingPack&gt;</c>):
    /// a pack is on only while the licence manager grants the licence of the pack's name, so the packs follow the
    /// licences (and with no licence held, every pack is off).
    /// </summary>
    public sealed class SystemAudioProcessingPack
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SystemAudioProcessingPack", SourceLevels.Information);

        private readonly object m_lock = new object();
        private readonly HashSet<AudioProcessingPack> m_packsOn = new HashSet<AudioProcessingPack>();

        private SystemAudioProcessingPack()
        {
        }

        /// <summary>
        /// Turns each pack on or off as its licence says. With <paramref name="reportChanges"/>, each pack turned on or
        /// off is also reported on the status bar (the server's start applies the licences without reporting).
        /// </summary>
        public void ApplyPackLicences(bool reportChanges)
        {
            var licenceManager = Singleton<LicenceManager.LicenceManager>.Instance;
            foreach (AudioProcessingPack pack in Enum.GetValues(typeof(AudioProcessingPack)))
            {
                bool licensed = licenceManager.IsFeatureLicensed(pack.ToString());
                bool changed;
                lock (m_lock)
                {
                    changed = licensed ? m_packsOn.Add(pack) : m_packsOn.Remove(pack);
                }
                if (!changed)
                    continue;

                string message = "Audio processing pack " + pack + (licensed ? " is licensed and on." : " is not licensed and off.");
                s_trace.TraceEvent(TraceEventType.Information, 0, message);
                if (reportChanges)
                    StatusBar.SendMessage(new StatusMsgEventArgs(message, NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long));
            }
        }
    }
}
