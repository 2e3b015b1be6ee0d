/*
 * Runs Dante service discovery on every interface index that the Dante network interface manager
 * reports. It looks for two service types with a four-second browse timeout. The single shared
 * instance browses every 30 seconds while its timer runs, or once on demand. Both paths call
 * AddAndSetDebugName with the same thread name before browsing.
 */
using PRIRORA.Severity;
using CommentedDotNetServiceDiscovery = ServiceDiscovery;
using PRIRORA.DanteDotNet;
using System;
using System.Threading.Tasks;
using System.Timers;
using static PRIRORA.UtilsLib.ThreadManager;
namespace PRIRORA.DraneNo
{
    /// <summary>
    /// Browses the network interfaces for Dante services, on demand or periodically.
    /// </summary>
    public class ServiceDiscoveryManager
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ServiceDiscovery");
        private const int BrowseTimeoutMilliseconds = 4000;
        private const string ThreadName = "ServiceDiscoveryBrowsing";
        /// <summary>
        /// Lazy creates the shared instance on first access to Instance. The constructor is public,
        /// so other instances with their own timers can also be made.
        /// </summary>
        private static readonly Lazy<ServiceDiscoveryManager> instance = new Lazy<ServiceDiscoveryManager>(() => new ServiceDiscoveryManager());
        public static ServiceDiscoveryManager Instance { get { return instance.Value; } }
        private readonly Timer browseTimer;
        private const double BrowseIntervalMilliseconds = 30000;
        private readonly CommentedDotNetServiceDiscovery.ServiceBrowser serviceBrowser = new CommentedDotNetServiceDiscovery.ServiceBrowser();
        private readonly string[] serviceTypes = new string[] { "_netaudio-arc._udp", "_netaudio-cmc._udp" };
        public ServiceDiscoveryManager()
        {
            CommentedDotNetServiceDiscovery.ServiceBrowser.SetTraceSource(traceSource);
            // AutoReset keeps the timer firing every 30000 ms until BrowseStopTimer. The first
            // timed browse comes one interval after BrowseStartTimer, not at once.
            browseTimer = new Timer(BrowseIntervalMilliseconds) { AutoReset = true };
            browseTimer.Elapsed += OnBrowseTimerElapsed;
        }
        private void Browse()
        {
            // The interface indices are read again on every call, so each browse uses the list
            // current at that moment.
            serviceBrowser.Browse(DanteAPI.NetworkInterfaceManager.NetworkInterfaceIndices, serviceTypes, BrowseTimeoutMilliseconds);
        }
        public void BrowseStartTimer()
        {
            browseTimer.Start();
        }
        public void BrowseStopTimer()
        {
            browseTimer.Stop();
        }
        public void BrowseInvoke()
        {
            // Returns at once: the browse runs on a thread-pool thread, and the returned task is
            // discarded, so its exceptions are not observed here.
            Task.Run(BrowseOnce);
        }
        private void OnBrowseTimerElapsed(object sender, ElapsedEventArgs e)
        {
            AddAndSetDebugName(ThreadName);
            Browse();
        }
        private void BrowseOnce()
        {
            AddAndSetDebugName(ThreadName);
            Browse();
        }
    }
}
