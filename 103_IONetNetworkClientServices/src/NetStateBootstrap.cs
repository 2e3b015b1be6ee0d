using System.ComponentModel.Composition;
using PRIRORA.UtilsLib.Platform.Composition;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// Establishes basic mechanism in framework for accessing the global network state.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class NetStateBootstrap : ServerBootstrapComponent
    {
        /// <summary>
        /// Constructed by MEF only; the Shared creation policy means one instance per container,
        /// which the constructor then publishes through Instance.
        /// </summary>
        private NetStateBootstrap()
        {
            // Instance stays null until composition creates this part, so every service reaching
            // NetState depends on bootstrap having run first.
            NetStateBootstrap.Instance = this;
        }
        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        public static NetStateBootstrap Instance
        // Singleton pattern.
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the global network state.
        /// </summary>
        public PRIRORA.IONet.NetManager NetState
        {
            get
            {
                // Not cached; each read goes to the current NetManager singleton.
                return PRIRORA.IONet.NetManager.Instance;
            }
        }
    }
}
