using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// The process's register of its managed services: each ManagedService adds itself when it is built,
    /// so the network database can publish the services this program provides.
    /// </summary>
    public class NetworkServiceManager
    {
        private static readonly Lazy<NetworkServiceManager> s_instance = new Lazy<NetworkServiceManager>(() => new NetworkServiceManager());
        private readonly List<ManagedService> m_services = new List<ManagedService>();

        public static NetworkServiceManager Instance => s_instance.Value;

        /// <summary>The program's name on the network (the process name).</summary>
        public string NetworkComponentName { get; } = Process.GetCurrentProcess().ProcessName;

        /// <summary>The last dotted part of NetworkComponentName, for pipe addresses.</summary>
        public string NetworkComponentShortName => NetworkComponentName.Substring(NetworkComponentName.LastIndexOf('.') + 1);

        public void AddService(ManagedService service)
        {
            lock (m_services)
            {
                m_services.Add(service);
            }
        }

        /// <summary>The services registered so far.</summary>
        public List<ManagedService> Services
        {
            get
            {
                lock (m_services)
                {
                    return m_services.ToList();
                }
            }
        }
    }
}
