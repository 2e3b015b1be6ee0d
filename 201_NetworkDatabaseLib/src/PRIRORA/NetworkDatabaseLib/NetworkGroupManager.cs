using System;
using System.Configuration;

namespace PRIRORA.NetworkDatabaseLib
{
    /// <summary>
    /// This machine's place among the machines of one console: its network group, its rank in the group and
    /// its index, from the program's settings ("NetworkGroup", "MachineRank", "NetworkIndex",
    /// "PartOfMainControlSurface"). A machine with no group, or ranked Standalone or None, stands alone.
    /// </summary>
    public class NetworkGroupManager
    {
        private static readonly Lazy<NetworkGroupManager> s_instance = new Lazy<NetworkGroupManager>(() => new NetworkGroupManager(
            ConfigurationManager.AppSettings["NetworkGroup"],
            Enum.TryParse(ConfigurationManager.AppSettings["MachineRank"], true, out MachineRank rank) ? rank : MachineRank.Standalone,
            int.TryParse(ConfigurationManager.AppSettings["NetworkIndex"], out int index) ? index : 0,
            bool.TryParse(ConfigurationManager.AppSettings["PartOfMainControlSurface"], out bool partOfMain) && partOfMain));

        private readonly string m_networkGroup;
        private readonly MachineRank m_machineRank;
        private readonly int m_networkIndex;
        private readonly bool m_partOfMainControlSurface;

        public NetworkGroupManager(string networkGroup, MachineRank machineRank, int networkIndex, bool partOfMainControlSurface)
        {
            m_networkGroup = networkGroup ?? string.Empty;
            m_machineRank = machineRank;
            m_networkIndex = networkIndex;
            m_partOfMainControlSurface = partOfMainControlSurface;
        }

        public static NetworkGroupManager Instance => s_instance.Value;

        public string GetNetworkGroup() => m_networkGroup;

        /// <summary>The program's settings give this machine a network group (196's network group information).</summary>
        public bool NetworkGroupValid() => m_networkGroup.Length > 0;

        public MachineRank GetMachineRank() => m_machineRank;

        public int GetNetworkIndex() => m_networkIndex;

        public bool GetPartOfMainControlSurface() => m_partOfMainControlSurface;

        /// <summary>In a group with other machines (so one of several front panels).</summary>
        public bool PartOfMultiFppSystem()
        {
            return m_networkGroup.Length > 0 && m_machineRank != MachineRank.None && m_machineRank != MachineRank.Standalone;
        }

        /// <summary>The machine that leads its group (or stands alone).</summary>
        private bool IsLeader()
        {
            return !PartOfMultiFppSystem() || m_machineRank == MachineRank.Master || m_machineRank == MachineRank.Main ||
                   m_machineRank == MachineRank.Control;
        }

        /// <summary>Only the group's leader asks the others to shut down.</summary>
        public bool CanRequestRemoteShutdown() => PartOfMultiFppSystem() && IsLeader();

        /// <summary>Only the group's leader gathers the others' logs.</summary>
        public bool CanRequestRemoteLogs() => PartOfMultiFppSystem() && IsLeader();

        /// <summary>The other machines of a group shut down when the leader asks.</summary>
        public bool CanPerformRemoteShutdown() => PartOfMultiFppSystem() && !IsLeader();

        /// <summary>A machine shuts itself down unless its group's leader does that.</summary>
        public bool CanPerformSelfShutdown() => IsLeader();
    }
}
