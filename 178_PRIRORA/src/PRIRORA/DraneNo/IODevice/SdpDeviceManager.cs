/*
 * Keeps a registry of SDP devices as a shared MEF part, keyed by the smallest unused integer
 * index. Devices come from SDP descriptors or from online hosts classified as SDP devices. Public
 * entry points only enqueue work on DriverOperationQueue, so the dictionary changes inside queued
 * actions. After each queued action the whole list is pushed through
 * SdpDeviceListAssignerFunction. The optional routing integration is told about new devices and
 * status updates, and each loaded snapshot triggers a rebuild for online hosts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.DraneNo.IODevice
{

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SdpDeviceManager : IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// Set by the constructor, so it stays null until MEF creates the part, and a later
        /// construction would replace it.
        /// </summary>
        private static SdpDeviceManager instance;
        /// <summary>
        /// With AllowDefault the import may be null when nothing provides it, which is why every
        /// call to it uses ?.
        /// </summary>
        [Import(AllowDefault = true)]
        private IIntegratesSdpDevicesIntoRouting routingIntegration;
        /// <summary>
        /// No shown code removes entries, so once assigned an index stays with its device.
        /// </summary>
        private readonly Dictionary<int, SdpDevice> sdpDevicesByIndex;
        private readonly global::DraneNo.IODevice.SdpDeviceListAssignerFunction sdpDeviceListFunction;


        internal SdpDeviceManager()
        {
            this.sdpDevicesByIndex = new Dictionary<int, SdpDevice>();
            this.sdpDeviceListFunction = new global::DraneNo.IODevice.SdpDeviceListAssignerFunction();
            SdpDeviceManager.Instance = this;
        }


        public static SdpDeviceManager Instance
        {
            get
            {
                return SdpDeviceManager.instance;
            }
            private set
            {
                SdpDeviceManager.instance = value;
            }
        }


        private Dictionary<int, SdpDevice> SdpDevicesByIndex
        {
            get
            {
                return this.sdpDevicesByIndex;
            }
        }


        private global::DraneNo.IODevice.SdpDeviceListAssignerFunction SdpDeviceListFunction
        {
            get
            {
                return this.sdpDeviceListFunction;
            }
        }


        public void OnImportsSatisfied()
        {
            // The handler is attached before the first build, so later snapshot loads rebuild
            // devices for the hosts that are online then.
            NetManager.Instance.Snapshotter.LoadedSnapshot += new EventHandler(this.OnLoadedSnapshot);
            this.BuildSdpDevicesForOnlineHosts();
        }


        /// <summary>
        /// The update runs later on the driver queue, not on the caller's thread.
        /// </summary>
        public void UpdateOrBuildSdpDevice(DanteFacade.Browsing.Sdp sdp, NodeNetworkStatus nodeNetworkStatus)
        {
            DriverOperationQueue.Instance.EnqueueAction(new Action(() => this.UpdateOrBuildSdpDeviceQueued(sdp, nodeNetworkStatus)));
        }


        private void BuildSdpDevice(Host host)
        {
            DriverOperationQueue.Instance.EnqueueAction(new Action(() => this.BuildSdpDeviceQueued(host)));
        }


        private void OnLoadedSnapshot(object sender, EventArgs e)
        {
            this.BuildSdpDevicesForOnlineHosts();
        }


        private void BuildSdpDevicesForOnlineHosts()
        {
            // Selects hosts that are both classified as SDP devices and currently online.
            foreach (Host host in NetManager.Instance.Hosts.AllHosts.Where(candidate => candidate.Classification.Equals(SdpDevice.Classification) && candidate.NetStatus == NetworkStatus.Online))
                this.BuildSdpDevice(host);
        }


        private void UpdateOrBuildSdpDeviceQueued(DanteFacade.Browsing.Sdp sdp, NodeNetworkStatus nodeNetworkStatus)
        {
            string guid = sdp.Guid;
            // Devices are matched by the SDP Guid. A host-built device is matched only if its Guid
            // equals the descriptor's.
            SdpDevice sdpDevice = this.SdpDevicesByIndex.Values.FirstOrDefault(device => device.Guid.Equals(guid));
            // An existing device is updated whatever its status, while a new device is created
            // only when the status is Online. An offline status for an unknown Guid just resends
            // the list.
            if (sdpDevice != null)
            {
                sdpDevice.UpdateFromSdp(sdp, nodeNetworkStatus);
                this.routingIntegration?.UpdateRoutingData(sdpDevice, nodeNetworkStatus);
            }
            else if (nodeNetworkStatus == NodeNetworkStatus.Online)
            {
                // Finds the smallest unused key. For example, with keys {0, 1, 3} the new device
                // gets index 2.
                int index = Enumerable.Range(0, int.MaxValue).First(candidate => !this.SdpDevicesByIndex.ContainsKey(candidate));
                SdpDevice newDevice = new SdpDevice(sdp);
                this.SdpDevicesByIndex.Add(index, newDevice);
                this.routingIntegration?.IntegrateIntoRouting(newDevice);
                this.routingIntegration?.UpdateRoutingData(newDevice, nodeNetworkStatus);
            }
            // Sent even when nothing changed, so displays always get the full current list.
            this.SdpDeviceListFunction.SendDeviceList(this.SdpDevicesByIndex);
        }


        private void BuildSdpDeviceQueued(Host host)
        {
            // Skips hosts that already have a device, so repeated snapshot loads add no
            // duplicates.
            if (this.SdpDevicesByIndex.Values.Any(device => device.Host == host))
                return;
            int index = Enumerable.Range(0, int.MaxValue).First(candidate => !this.SdpDevicesByIndex.ContainsKey(candidate));
            SdpDevice sdpDevice = new SdpDevice(host);
            this.SdpDevicesByIndex.Add(index, sdpDevice);
            this.routingIntegration?.IntegrateIntoRouting(sdpDevice);
            // Converts the host's network status into the node status form that routing updates
            // use.
            this.routingIntegration?.UpdateRoutingData(sdpDevice, global::DraneNo.IODevice.NetworkStatusExtensions.ToNodeNetworkStatus(host.NetStatus));
            this.SdpDeviceListFunction.SendDeviceList(this.SdpDevicesByIndex);
        }
    }
}
