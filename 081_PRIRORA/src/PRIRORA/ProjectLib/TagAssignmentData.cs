/*
 * Holds the data used to assign a tag to an application instance: its component type, network
 * group, slot index, machine IP address and process id. All of these are fixed at construction
 * except the IP address, which has a public setter.
 */
namespace PRIRORA.ProjectLib
{
    using System;
    using PRIRORA.NetworkTypes;

    public class TagAssignmentData
    {
        private readonly ComponentType appType;
        private readonly string networkGroupName;
        private readonly uint slotIndex;
        private string machineIpAddr;
        private readonly int appProcessId;
        public TagAssignmentData(ComponentType appType, string ipAddr, string networkGroup, UInt32 slotIndex, int processId = -1)
        {
            // Rejects null, empty or whitespace-only addresses; no other format check is made. The
            // processId parameter falls back to -1 when the caller omits it.
            if (string.IsNullOrWhiteSpace(ipAddr))
            {
                throw new InvalidOperationException("Bad IP address string");
            }
            this.appType = appType;
            this.MachineIpAddr = ipAddr;
            this.networkGroupName = networkGroup;
            this.slotIndex = slotIndex;
            this.appProcessId = processId;
        }
        public ComponentType AppType
        {
            get { return this.appType; }
        }
        public string NetworkGroupName
        {
            get { return this.networkGroupName; }
        }
        public UInt32 SlotIndex
        {
            get { return this.slotIndex; }
        }
        public string MachineIpAddr
        {
            get { return this.machineIpAddr; }
            set { this.machineIpAddr = value; }
        }
        public int AppProcessId
        {
            get { return this.appProcessId; }
        }
    }
}
