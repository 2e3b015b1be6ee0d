using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DraneNo.IODevice.GenericControl;

namespace PRIRORA.DraneNo.IODevice.GenericControl.Snmp
{
    /// <summary>
    /// Info about a DraneNo device, needed to generate SNMP traps.
    /// </summary>
    public class DanteDeviceHealthInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostId">Initial value of the HostID of the dante device - will be updated when the device is connected.</param>
        /// <param name="indexOnHost">Value of Index we need to monitor (e.g. 5) </param>
        public DanteDeviceHealthInfo(HostID hostId, int indexOnHost, int psuCount)
        {
            // A psuCount of zero is allowed; otherwise it may not exceed the number of known PSU
            // indices, which is two.
            PriroraAssert.Assert(psuCount == 0 || psuCount <= PSU_INDICES.Count);
            // ResetData runs before the publishing service exists; the null-conditional there
            // makes that safe.
            this.ResetData();

            this.HostId = hostId;
            m_indexOnHost = indexOnHost;

            // Converts the per-host index into the regular index used to address assigner
            // functions.
            int regularIndex = AssignerRegularityHelper.ToRegular(DEVICE_REGULAR, indexOnHost);

            this.InitFunctions(regularIndex, psuCount);
            m_isPublishingSnmpCurValue = new IsDevicePublishingSnmpFunction(regularIndex);
        }

        private static readonly SeverityTraceSource s_Trace = new SeverityTraceSource("DanteDeviceHealthInfo", SourceLevels.Information);

        private const AssignerRegularity DEVICE_REGULAR = AssignerRegularity.DanteDevices;
        private const AssignerFunctionLocation FUNCTION_LOCATION = AssignerFunctionLocation.Centralised;

        /// <summary>
        /// Iteration order of this set decides which PSU indices are subscribed. For example, a
        /// psuCount of 1 subscribes only to the first index visited.
        /// </summary>
        private static readonly HashSet<int> PSU_INDICES = new HashSet<int> { PSU_IDX_1, PSU_IDX_2 };

        private const int PSU_IDX_1 = 1;
        private const int PSU_IDX_2 = 2;
        
        public HostID HostId
        {
            get { return m_hostId; }
            private set { m_hostId = value; }
        }
        
        public bool IsSelectedForPublishing
        {
            get
            {
                // Reads as false until a value has been loaded, so a device is not published by
                // default.
                return m_isPublishingSnmpCurValue?.CurrentBoolValue?.BoolValue == true;
            }
        }

        public void SetIsDevicePublishingSnmpValue(bool isDevicePublishingSnmp)
        {
            m_isPublishingSnmpCurValue.SetPublishingSnmp(isDevicePublishingSnmp);
        }

        /// <summary>
        /// When a Dante Device with a known IndexOnHost subsequently has a HostID change,
        /// we need to pass the new value here, and this will be reported in the Trap.
        /// </summary>
        /// <param name="hostId">New value of HostID</param>
        public void UpdateHostId(HostID hostId)
        {
            s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("HostID of device with IndexOnHost {0} changed from {1} to {2}", m_indexOnHost, this.HostId, hostId));
            this.HostId = hostId;
        }

        /// <summary>
        /// Reset data back to initial "unknown" values.
        /// </summary>
        public void ResetData()
        {
            // Every field goes back to the empty record's values, so a removed device reports as
            // unknown rather than its last state.
            m_deviceName = SysHealthNetworkIoDevice.Empty.DeviceName;
            m_psuStatus1 = SysHealthNetworkIoDevice.Empty.PsuStatusA;
            m_psuStatus2 = SysHealthNetworkIoDevice.Empty.PsuStatusB;
            m_netStatus1 = SysHealthNetworkIoDevice.Empty.NetworkStatusA;
            m_netStatus2 = SysHealthNetworkIoDevice.Empty.NetworkStatusB;
            m_isPublishingSnmpCurValue?.Reset();
        }

        /// <summary>
        /// Gets the Health data.
        /// </summary>
        /// <returns></returns>
        public SysHealthNetworkIoDevice GetHealthData()
        {
            return new SysHealthNetworkIoDevice(
                (int)this.HostId.Value,
                m_deviceName,
                m_psuStatus1,
                m_psuStatus2,
                m_netStatus1,
                m_netStatus2);
        }

        private void InitFunctions(int regularIndex, int psuCount)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(DEVICE_REGULAR, regularIndex));

            AutoEventAssignerControl deviceNameMonitor = new AutoEventAssignerControl("DeviceNameMonitor", DEVICE_REGULAR, regularIndex, 0);
            deviceNameMonitor.DisplayChanged += DeviceNameChangedEventHandler;
            AssignerLib.Assigner.TheAssigner.AssignByName(deviceNameMonitor, "DeviceName", DEVICE_REGULAR, regularIndex, 0, FUNCTION_LOCATION);
            s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Subscribing to 'DeviceName' Regular {0}", regularIndex));

            // The offset counts from 1, so psuCount caps how many PSU monitors are created. For
            // example, psuCount 2 subscribes indices 1 and 2, and psuCount 0 subscribes none.
            int idxOffset = 1;
            foreach (int psuIdx in PSU_INDICES)
            {
                if (idxOffset <= psuCount)
                {
                    AutoEventAssignerControl psuStatusMonitor = new AutoEventAssignerControl("PsuStatusMonitor", DEVICE_REGULAR, regularIndex, psuIdx);
                    psuStatusMonitor.DisplayChanged += PsuStatusChangedEventHandler;
                    AssignerLib.Assigner.TheAssigner.AssignByName(psuStatusMonitor, "Tempest.Psu.Status", DEVICE_REGULAR, regularIndex, psuIdx, FUNCTION_LOCATION);
                }
                idxOffset++;
                // This trace runs even for indices that were skipped.
                s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Subscribing to 'Tempest.Psu.Status' Regular {0}, Index {1}", regularIndex, psuIdx));
            }

            AutoEventAssignerControl deviceIpAddressesMonitor = new AutoEventAssignerControl("DeviceIpAddressesMonitor", DEVICE_REGULAR, regularIndex, 0);
            deviceIpAddressesMonitor.DisplayChanged += DeviceIpAddressesChangedEventHandler;
            AssignerLib.Assigner.TheAssigner.AssignByName(deviceIpAddressesMonitor, "DeviceIpAddresses", DEVICE_REGULAR, regularIndex, 0, FUNCTION_LOCATION);
            s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Subscribing to 'DeviceIpAddresses' Regular {0}", regularIndex));
        }

        /// <summary>
        /// Handle change of "DeviceName" value, by storing the string in our data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceNameChangedEventHandler(object sender, ValueEventArgs e)
        {
            TextValueEventArgs valueEventArgs = e as TextValueEventArgs;
            if(valueEventArgs != null)
            {
                // A null name is stored as an empty string, so the health record never carries
                // null.
                m_deviceName = valueEventArgs.TxtValue ?? string.Empty;
            }
            else
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0,
                    string.Format("Expected args of type {0} for DeviceName from Device with HostID {1}, received {2} instead.", typeof(TextValueEventArgs), this.HostId, e.GetType()));
            }

        }

        /// <summary>
        /// Handles the psu status changed event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PRIRORA.NetworkTypes.ValueEventArgs"/> instance containing the event data.</param>
        private void PsuStatusChangedEventHandler(object sender, ValueEventArgs e)
        {
            AutoEventAssignerControl control = sender as AutoEventAssignerControl;
            int idx;
            if (control != null)
            {
                // The control's Index is the PSU index it was assigned with, and it decides which
                // status field is updated.
                idx = control.Index;
            }
            else
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0, "PsuStatusChangedEventHandler received from unknown sender " + sender.ToString());
                return;
            }

            LedValueEventArgs valueEventArgs = e as LedValueEventArgs;
            if(valueEventArgs != null)
            {
                // currently, the only time we publish a Trap is if psu has failed, and then we want to do so within a minute.
                SysHealthStatus newValue = SysHealthStatus.Unknown;
                // A PSU LED that is off means normal (Good); on is an alert (Bad); any other state stays
                // Unknown.
                if (valueEventArgs.LedStatus == LedStatus.Off)
                {
                    newValue = SysHealthStatus.Good;
                }
                else if (valueEventArgs.LedStatus == LedStatus.On)
                {
                    // Usually if your lights are on, something's wrong, it's on DC but not AC perhaps, e.g. if it's off AC, then it's "on" DC anyway.
                    // so we'll consider that an alert condition.
                    newValue = SysHealthStatus.Bad;
                }
                else
                {
                    s_Trace.TraceEvent(TraceEventType.Warning, 0,
                        string.Format("PsuStatusChangedEventHandler: Unexpected LedStatus for Psu Status LedValueEventArgs: {0}, reporting as {1}", valueEventArgs.LedStatus, newValue));
                }

                // Indices other than the two known ones are ignored silently.
                if (idx == PSU_IDX_1)
                {
                    m_psuStatus1 = newValue;
                }
                else if (idx == PSU_IDX_2)
                {
                    m_psuStatus2 = newValue;
                }
            }
            else
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0,
                    string.Format("Expected args of type {0} for Tempest.Psu.Status from Device with HostID {1}, received {2} instead.", typeof(LedValueEventArgs), this.HostId, e.GetType()));
            }
        }

        /// <summary>
        /// Handles the device ip addresses changed event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PRIRORA.NetworkTypes.ValueEventArgs"/> instance containing the event data.</param>
        private void DeviceIpAddressesChangedEventHandler(object sender, ValueEventArgs e)
        {
            // Both statuses are cleared first, so missing list entries or bad arguments leave them
            // Unknown rather than stale.
            m_netStatus1 = SysHealthStatus.Unknown;
            m_netStatus2 = SysHealthStatus.Unknown;
            
            StringListValueEventArgs valueEventArgs = e as StringListValueEventArgs;
            if (valueEventArgs != null)
            {
                if (valueEventArgs.StringListValue != null)
                {
                    int i = 0;
                    foreach (string ipAddress in valueEventArgs.StringListValue)
                    {
                        if (i == 0)
                        {
                            // The first address maps to link 1 and the second to link 2. An empty
                            // address is Bad; a present one is Good.
                            m_netStatus1 = string.IsNullOrEmpty(ipAddress) ? SysHealthStatus.Bad : SysHealthStatus.Good;
                        }
                        else if (i == 1)
                        {
                            m_netStatus2 = string.IsNullOrEmpty(ipAddress) ? SysHealthStatus.Bad : SysHealthStatus.Good;
                        }
                        else
                        {
                            s_Trace.TraceEvent(TraceEventType.Warning, 0,
                                    string.Format("Found more than two ip addresses for dante device with HostID {0}.", this.HostId));
                            // A third address stops processing, but the first two statuses already
                            // set are kept.
                            return;
                        }
                      i++;
                    }
                }
            }
            else
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0,
                    string.Format("Expected args of type {0} for DeviceIpAddresses from Device with HostID {1}, received {2} instead.", typeof(StringListValueEventArgs), this.HostId, e.GetType()));
            }
        }

        public override string ToString()
        {
            return string.Format("DanteDeviceHealthInfo IndexOnHost {0}, HostID {1}, Name {2}, ", m_indexOnHost, this.HostId, m_deviceName) +
                                   string.Format("NET1 {0}, NET2 {1}, ", m_netStatus1, m_netStatus2) +
                                   string.Format("PSU1 {0}, PSU2 {1}", m_psuStatus1, m_psuStatus2);
        }


        private HostID m_hostId;
        private readonly int m_indexOnHost;
        
        private string m_deviceName;
        private SysHealthStatus m_psuStatus1;
        private SysHealthStatus m_psuStatus2;
        private SysHealthStatus m_netStatus1;
        private SysHealthStatus m_netStatus2;
        private readonly IsDevicePublishingSnmpFunction m_isPublishingSnmpCurValue;
    }
}
