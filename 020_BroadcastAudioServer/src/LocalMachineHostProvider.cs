using System.ComponentModel.Composition;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Provides host details based on the machine running the program.
    /// </summary>
    public class LocalMachineHostProvider : IProvidesLocalHost
    {
        private readonly Host _localHost;
        private readonly GroupingID _hostGroupingId;

        /// <summary>
        /// Constructs/initialises a new "host provider" that will provide details
        /// based on the machine running this program.
        /// </summary>
        public LocalMachineHostProvider()
        {
            // Every host this provider reports shares this one grouping, "Local" at index 1.
            _hostGroupingId = new GroupingID("Local", new Index(1));
            // The host is named after the machine running the process, with a fixed device ID "0"
            // and a fixed classification.
            _localHost = new Host(ProcessUtil.MachineName, new DeviceID("0"),
                            new Classification("SystemT Console", false));
        }

        #region IProvidesLocalHost Members

        /// <summary>
        /// (Only used when creating an <see cref="IONetworkConnection"/>) - The session grouping.
        /// </summary>
        public GroupingID HostGroupingId
        {
            // Fixed at construction, so every caller gets the same grouping instance.
            get { return _hostGroupingId; }
        }

        /// <summary>
        /// A function to get the TE's local host.
        /// </summary>
        public Host LocalHost
        {
            // Built once in the constructor and never replaced.
            get { return _localHost; }
        }

        #endregion
    }
}
