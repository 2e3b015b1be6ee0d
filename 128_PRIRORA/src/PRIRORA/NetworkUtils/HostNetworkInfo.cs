using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Holds at most one adapter provider, set once; every getter falls back to loopback or a fixed
    /// MAC while it is unset, so callers never get null from an uninitialised instance.
    /// </summary>
    public class HostNetworkInfo : Singleton<HostNetworkInfo>
    {
        /// <summary>
        /// The one NIC we got handed for our IP address
        /// </summary>
        private IHostNetworkInfoProvider m_mainNetworkInterface = null;

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("HostNetworkInfo", SourceLevels.Information);

        /// <summary>
        /// Separate failure counters so each kind of failure is throttled on its own; both reset
        /// only after a good address is returned.
        /// </summary>
        private int m_failedGetMainIpAddressWithNoInterface = 0;
        private int m_failedGetMainIpAddressWithInvalidIp = 0;

        public event EventHandler<IpAddressChangeEventArgs> HostProviderInitialised;

        /// <summary>
        /// Default constructor
        /// </summary>
        public HostNetworkInfo()
        {
        }

        /// <summary>
        /// Save this both for our usage and for subscribers to look up the host IP address
        /// </summary>
        /// <param name="mainNetworkInterfaceInfoProvider"></param>
        public void InitialiseFromHostProvider(IHostNetworkInfoProvider mainNetworkInterfaceInfoProvider)
        {
            // The assert guards against a second call, but the assignment below still runs and
            // replaces the provider if the assert does not stop execution.
            PriroraAssert.Assert(m_mainNetworkInterface == null, "HostNetworkInfo.Initialise() cannot be called more than once!");

            m_mainNetworkInterface = mainNetworkInterfaceInfoProvider;

            // Subscribers are told before the null check, so they are notified even when the
            // provider is null, with a new address of null and an old address of loopback.
            HostProviderInitialised?.Invoke(this, new IpAddressChangeEventArgs(IPAddress.Loopback.ToString(), m_mainNetworkInterface?.IpAddress));

            if (m_mainNetworkInterface == null)
            {
                s_trace.TraceEvent(TraceEventType.Critical, 0,
                                   "Initialise: no host system network adapter information!");
            }           
        }

        /// <summary>
        /// Return IP address for main network interface 
        /// </summary>
        public string GetMainIpAddress()
        {
            if (m_mainNetworkInterface == null)
            {
                // Starter often calls this test before LAN config saved
                m_failedGetMainIpAddressWithNoInterface++;

                // Repeated polling before configuration would flood the log; the counter lets the
                // throttler drop most of these messages as failures keep climbing.
                if (!ExpBackoffThrottler.ShouldThrottle(m_failedGetMainIpAddressWithNoInterface))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        "GetMainIpAddress: no LAN adapter config available! Returning loopback address");
                }

                return IPAddress.Loopback.ToString();
            }

            // A provider can exist but report an unusable address, so it is validated on every
            // call instead of once at initialisation.
            if (!IpAddressUtils.IsLegalAdapterIpv4Address(m_mainNetworkInterface.IpAddress))
            {
                m_failedGetMainIpAddressWithInvalidIp++;
                if (!ExpBackoffThrottler.ShouldThrottle(m_failedGetMainIpAddressWithInvalidIp))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        "GetMainIpAddress: invalid Ipv4 address for LAN adapter. Returning loopback address");
                }

                return IPAddress.Loopback.ToString();
            }

            // Both counters reset on success so a later run of failures starts logging from the
            // first failure again.
            m_failedGetMainIpAddressWithNoInterface = 0;
            m_failedGetMainIpAddressWithInvalidIp = 0;

            return m_mainNetworkInterface.IpAddress;
        }

        /// <summary>
        /// The main IP address; GetMainIpAddress already falls back to loopback.
        /// </summary>
        public string GetMainOrLoopbackIpAddress() => GetMainIpAddress();

        /// <summary>
        /// Obsolete, previous implementation, which just returned loopback address.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [Obsolete("Obsolete: please update the code")]
        public String RegisterAndGetCurrentIpAddress(EventHandler<IpAddressChangeEventArgs> args)
        {
            s_trace.TraceEvent(TraceEventType.Critical, 0, "RegisterAndGetCurrentIpAddress: call to obsolete method, please update your code");
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// This is not the IP address for a specific network, rather it uses this same "main" network device used by GetMainIpAddress()
        /// </summary>
        /// <param name="args"></param>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public Boolean RegisterAndGetCurrentIpAddress(EventHandler<IpAddressChangeEventArgs> args, out String ipAddress)
        {
            // Returns false with loopback instead of registering, so the handler is never attached
            // while no provider exists.
            if (m_mainNetworkInterface == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "RegisterAndGetCurrentIpAddress: no LAN adapter config available!");
                ipAddress = IPAddress.Loopback.ToString();
                return false;
            }

            // The provider both subscribes the handler and returns its current address, so the
            // caller gets the address and later changes from one call.
            ipAddress = m_mainNetworkInterface.RegisterForIpAddressChanges(args);
            return true;
        }

        /// <summary>
        /// Get the name of the local machine.
        /// </summary>
        /// <returns>The machine name, as provided by ProcessUtil.</returns>
        public string GetMachineName()
        {
            return ProcessUtil.MachineName;
        }

        /// <summary>
        /// Get the main (first or primary) network adapter MAC address
        /// </summary> 
        /// <returns>MAC address, or "001122334455" if interface not yet initialised</returns>
        public string GetMainMacAddress()
        {
            if (m_mainNetworkInterface == null)
            {
                return "001122334455";
            }
            
            return m_mainNetworkInterface.MacAddress;
        }

        /// <summary>
        /// True when the host (an address, "localhost" or this machine's name) is this machine.
        /// </summary>
        public static bool IsLocalHost(string host)
        {
            if (!IPAddress.TryParse(host, out IPAddress address))
            {
                return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
            }

            return IPAddress.IsLoopback(address) ||
                   System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                       .Any(i => i.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(address)));
        }
    };
}
