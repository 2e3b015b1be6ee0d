using System;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.RemotingFramework;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    /// Class helping owner to access needed Sub host id providers.
    /// </summary>
    public class LogicalsSubHostIdProviders
    {
        private SubHostIdProvider m_ioDeviceSubHostIdProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PRIRORA.IONet.ViewModels.Logicals.LogicalsSubHostIdProviders"/> class.
        /// </summary>
        public LogicalsSubHostIdProviders()
        {
            // The provider is fetched once at construction; a later call never refreshes it.
            CreateIoDeviceSubHostIdProvider();
        }

        /// <summary>
        /// Lazy with the default mode is thread-safe, so only one instance, and one remote query,
        /// is made.
        /// </summary>
        private static readonly Lazy<LogicalsSubHostIdProviders> s_instance = new Lazy<LogicalsSubHostIdProviders>();

        /// <summary>
        /// Gets an instance of this class.
        /// </summary>
        /// <value>The instance.</value>
        public static LogicalsSubHostIdProviders Instance => s_instance.Value;

        /// <summary>Gets the SubHostIdProvider presenting access to IO devices.</summary>
        public SubHostIdProvider IoDeviceSubHostIdProvider
        {
            get { return m_ioDeviceSubHostIdProvider; }
            private set { m_ioDeviceSubHostIdProvider = value; }
        }

        private void CreateIoDeviceSubHostIdProvider()
        {
            SubHostIdProvider provider = null;

            // If the service call does not run the lambda, the provider stays null and the
            // property returns null.
            Imports.Instance.AccessService<INetQueryService, SubHostIdProvider>(
                queryService => provider = ((IQueriesDomains)queryService).GetSubHostIdProvider("IoDevice"));
            
            IoDeviceSubHostIdProvider = provider;
        }
    }
}
