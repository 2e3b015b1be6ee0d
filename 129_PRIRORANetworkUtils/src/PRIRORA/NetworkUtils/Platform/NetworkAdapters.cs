using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// The process's network adapters. DetectAdapters picks the console's embedded hardware or a
    /// computer's own adapters; the configurations are then found by unique identifier or by role.
    /// </summary>
    public class NetworkAdapters : Singleton<NetworkAdapters>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NetworkAdapters", SourceLevels.Information);
        private readonly object m_lock = new object();
        private AdapterHardware m_hardware;

        /// <summary>
        /// Raised once a licence adapter is chosen; listeners may subscribe before detection starts.
        /// </summary>
        public event EventHandler LicenceAdapterAssigned;

        public SolsaAdapterUtils SolsaAdapters { get; private set; }

        public EmbeddedAdapterUtils EmbeddedAdapters { get; private set; }

        /// <summary>
        /// Runs once per process; later calls are traced and ignored.
        /// </summary>
        public void DetectAdapters(DetectionScope scope, bool tryFixAdapterErrorStatus, bool shouldRestorePhysicalAdapters, bool saveAdapterSelectionOnDisk)
        {
            AdapterHardware hardware;
            lock (m_lock)
            {
                if (m_hardware != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "DetectAdapters: adapters are already being detected");
                    return;
                }
                if (TempestUtils.ProcessUtil.HasEmbeddedNetworkHardware)
                {
                    EmbeddedAdapters = new EmbeddedAdapterUtils(new BroadcastFppAdapterDetection(), scope, saveAdapterSelectionOnDisk);
                    hardware = new EmbeddedHardware(EmbeddedAdapters, shouldRestorePhysicalAdapters, tryFixAdapterErrorStatus);
                }
                else
                {
                    SolsaAdapters = new SolsaAdapterUtils(scope, saveAdapterSelectionOnDisk);
                    hardware = new SolsaHardware(SolsaAdapters);
                }
                hardware.LicenceAdapterAssigned += (sender, args) => LicenceAdapterAssigned?.Invoke(this, args);
                m_hardware = hardware;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "DetectAdapters: detecting {0} adapters with {1}", scope, hardware.GetType().Name);
            hardware.DetectAdapters(scope);
        }

        /// <summary>
        /// Null for an unknown identifier or before detection.
        /// </summary>
        public AdapterConfig GetAdapterConfig(string adapterUniqueIdentifier)
        {
            return string.IsNullOrEmpty(adapterUniqueIdentifier) ? null : m_hardware?.GetAdapterConfig(adapterUniqueIdentifier);
        }

        /// <summary>
        /// The adapter saved for the role; null when the role has none.
        /// </summary>
        public AdapterConfig GetAdapterConfig(NetAdapterId id)
        {
            var savedAdapter = ((AdapterUtils)EmbeddedAdapters ?? SolsaAdapters)?.GetCurrentSavedAdapter(id);
            return savedAdapter == null ? null : GetAdapterConfig(savedAdapter.GetAdapterUniqueIdentifier());
        }

        public AdapterConfig GetLicenceAdapterConfiguration()
        {
            return m_hardware?.GetLicenceAdapterConfig();
        }
    }
}
