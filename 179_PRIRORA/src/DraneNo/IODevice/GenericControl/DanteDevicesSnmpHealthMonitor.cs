/*
 * Keeps one SNMP health record per Dante device index and serves the records to the system health
 * cache. The device host's integrated and removed events maintain the set of hosted IndexOnHost
 * values. The monitor's AllocatedIndicesChanged event, and each newly integrated device, trigger
 * RefreshHealthData, which creates or re-binds a DanteDeviceHealthInfo for each controlled index.
 * GetHealthData reports only indices that are both hosted and have a record selected for
 * publishing. Records are only ever added: a removed device's record is reset and reused for the
 * same index. Every method that touches the dictionary or the set takes the single tracking lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.GenericControl.Snmp;
using PRIRORA.DraneNo.IODevice.GenericControl.Construction;
using PRIRORA.AssignerLib;
using System.Text;

namespace DraneNo.IODevice.GenericControl
{
    class DanteDevicesSnmpHealthMonitor
    {
        #region Constructors
        internal DanteDevicesSnmpHealthMonitor(DanteDevicesMonitor danteDevicesMonitor)
        {
            PriroraAssert.Assert(null != danteDevicesMonitor, "danteDevicesMonitor is null");
            m_danteDevicesMonitor = danteDevicesMonitor;

            // Only devices integrated after these subscriptions enter m_hostedDevicesIndices; the
            // constructor does not enumerate devices that are already hosted.
            var devices = DanteDevicesHost.Instance.HostedDevices;
            devices.HostedDeviceIntegrated += this.HostedDeviceEventHandler;
            devices.RemovedDevice += this.RemovedDeviceEventHandler;
            m_danteDevicesMonitor.AllocatedIndicesChanged += this.RefreshHealthData;
            SetupCmds();
        }

        private void RefreshHealthData(object sender, EventArgs e)
        {
            // ControlledIndices is read outside the lock, which guards only this class's own
            // collections.
            IReadOnlyCollection<int> indices = m_danteDevicesMonitor.ControlledIndices;
            List<int> notFound = new List<int>();
            lock (m_healthInfoTrackingLock)
            {
                foreach (int index in indices)
                {
                    DeviceDriverBase deviceDriverBase = DanteDevicesHost.Instance.HostedDevices.GetDevice(index);
                    if (null != deviceDriverBase)
                    {
                        // A driver without a NetHost gets HostID.Default. The record can therefore
                        // exist before the address is known, and a later refresh rebinds it when
                        // the HostID differs.
                        HostID hostId = deviceDriverBase.NetHost?.Address.HostID ?? HostID.Default;
                        // An existing record is kept rather than replaced, so its publishing
                        // selection and function subscriptions survive; only the HostID may
                        // change.
                        if (!m_healthInfo.ContainsKey(index))
                        {
                            // PsuCount decides how many PSU status subscriptions the new record
                            // sets up, e.g. 1 subscribes only PSU index 1, and 0 subscribes none.
                            ushort psuCount = DeviceSpecificationAttribute.GetValue<ushort>(deviceDriverBase, dds => dds.PsuCount);
                            m_healthInfo.Add(index, new DanteDeviceHealthInfo(hostId, index, psuCount));
                            s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Creating health info for HostID {0} and IndexOnHost {1}", hostId, index));
                        }
                        else
                        {
                            HostID oldHostId = m_healthInfo[index].HostId;
                            if (oldHostId != hostId)
                            {
                                // if we're re-using a cache info with a different host id, update it, but we don't need to force a re-publishing of traps
                                m_healthInfo[index].UpdateHostId(hostId);
                                s_Trace.TraceEvent(TraceEventType.Verbose, string.Format("Health data with HostID {0} (IndexOnHost {1}) being re-used for HostID: {2}, updating HostID.", oldHostId, index, hostId));
                                s_Trace.TraceEvent(TraceEventType.Verbose, string.Format("Health info: {0}", m_healthInfo[index]));
                            }
                        }
                    }
                    else
                    {
                        notFound.Add(index);
                    }
                }
            }
            // The ShouldTrace check avoids building the index list when verbose tracing is off,
            // and the trace is written after the lock is released.
            if (notFound.Count > 0 && s_Trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                StringBuilder list = new StringBuilder();
                notFound.ForEach(index => list.Append(index.ToString() + " "));
                s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Unable to find dante drivers for the following controlled indices: {0}, possibly purged by the user.", list));
            }
        }

        /// <summary>
        /// Iterates hosted indices rather than the record dictionary, so records kept for removed
        /// devices are left out. For example, with hosted {3,5}, records {3,5,7} and record 5 not
        /// selected, only 3 is reported. A hosted index with no record, such as one that is not
        /// controlled, only logs a warning.
        /// </summary>
        public SysHealthDataType GetHealthData()
        {
            List<SysHealthNetworkIoDevice> healthDataCollection = new List<SysHealthNetworkIoDevice>();
            lock (m_healthInfoTrackingLock)
            {
                foreach (int index in m_hostedDevicesIndices)
                {
                    DanteDeviceHealthInfo dandaDevHealthInfo;
                    if (m_healthInfo.TryGetValue(index, out dandaDevHealthInfo))
                    {
                        if (dandaDevHealthInfo.IsSelectedForPublishing)
                        {
                            healthDataCollection.Add(dandaDevHealthInfo.GetHealthData());
                        }
                    }
                    else
                    {
                        s_Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Found hosted device with IndexOnHost {0}, but no associated health data.", index));
                    }
                }
            }

            // When nothing qualifies, an empty array is wrapped, not null.
            return new SysHealthNetworkIoDevicesData(healthDataCollection.ToArray());
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Called when the device host signals that a device has been integrated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HostedDeviceEventHandler(object sender, DeviceEventArgs e)
        {
            // Null args are logged and ignored, leaving the tracked set unchanged.
            if(null == e)
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0, "HostedDeviceEventHandler received null DeviceEventArgs.");
                return;
            }

            DanteDeviceDriver driver = e.DeviceDriver as DanteDeviceDriver;
            if (null != driver)
            {
                HostID hostId = driver.NetHost.Address.HostID;

                // The flag carries the outcome out of the lock, so the trace and RefreshHealthData
                // run after the lock is released.
                bool added = false;
                lock (m_healthInfoTrackingLock)
                {
                    if (!m_hostedDevicesIndices.Contains((int)driver.IndexOnHost))
                    {
                        m_hostedDevicesIndices.Add((int)driver.IndexOnHost);
                        added = true;
                    }
                }
                if (added)
                {
                    s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Adding '{0}' with HostID {1} to the list of hosted devices that we track.", driver.Name, hostId));
                    // Creates the record for this index at once if the monitor already controls
                    // it, without waiting for the next AllocatedIndicesChanged.
                    RefreshHealthData(this, EventArgs.Empty);
                }
                else
                {
                    // A duplicate integration only warns; no refresh is triggered.
                    s_Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Attempted to add '{0}' with HostID {1} to the list of hosted devices that we track, but it already exist. It should've been purged before re-adding.", driver.Name, hostId));
                }
            }
            else
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0, 
                    string.Format("{0} received args with driver of type {1}, expected: {2}.", nameof(HostedDeviceEventHandler), e.DeviceDriver.GetType(), typeof(DanteDeviceDriver)));
            }
        }

        /// <summary>
        /// Called when the device host signals that a device has been removed/invalidated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemovedDeviceEventHandler(object sender, DeviceEventArgs e)
        {
            if (null == e)
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0, 
                    string.Format("{0} received null args, expected: {1}.", nameof(RemovedDeviceEventHandler), typeof(DanteDeviceDriver)));
                return;
            }

            // Drivers of any other type fall through to the warning at the end and change nothing.
            DanteDeviceDriver driver = e.DeviceDriver as DanteDeviceDriver;
            if (null != driver)
            {
                HostID hostId = driver.NetHost.Address.HostID;
                s_Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("{0} received notification of dante device being removed with NetHost.Address.HostID: {1}.", nameof(RemovedDeviceEventHandler), hostId));

                lock (m_healthInfoTrackingLock)
                {
                    // Dropping the index from the hosted set is what removes the device from
                    // GetHealthData output, while its record stays in m_healthInfo.
                    if (m_hostedDevicesIndices.Contains((int)driver.IndexOnHost))
                    {
                        m_hostedDevicesIndices.Remove((int)driver.IndexOnHost);
                    }
                    else
                    {
                        s_Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("{0} received args with driver {1} with HostID {2}, but was not currently being tracked.", nameof(RemovedDeviceEventHandler), e.DeviceDriver.Name, hostId));
                    }

                    DanteDeviceHealthInfo dandaDevHealthInfo;
                    if (m_healthInfo.TryGetValue((int)driver.IndexOnHost, out dandaDevHealthInfo))
                    {
                        // we keep the health data around in case we replug the same device, but we want to reset its data.
                        // note if it's a different physical device with the same IndexOnHost, that data is re-used as well when it's plugged in.
                        dandaDevHealthInfo.ResetData();
                    }
                }
            }
            else
            {
                s_Trace.TraceEvent(TraceEventType.Warning, 0,
                    string.Format("{0} received args with driver of type {1}, expected: {2}.", nameof(RemovedDeviceEventHandler), e.DeviceDriver.GetType(), typeof(DanteDeviceDriver)));
            }
        }

        /// <summary>
        /// Setups the commands.
        /// </summary>
        private void SetupCmds()
        {
            // Registers one diagnostics command whose bool argument is passed to UpdateEnable.
            var myLevel = Singleton<Interp>.Instance.FindOrAddLevel("DanteDeviceSnmp", "Diagnostics for Dante Device SNMP.");
            myLevel.AddCmd(new SetAllDevicesPublishingSnmpCommand(UpdateEnable).Cmd);
        }

        /// <summary>
        /// Applies the flag to every record currently held, including those kept for removed
        /// devices. Records created later do not get this value from this call.
        /// </summary>
        private void UpdateEnable(bool enable)
        {
            lock (m_healthInfoTrackingLock)
            {
                foreach (var value in m_healthInfo.Values)
                {
                    value.SetIsDevicePublishingSnmpValue(enable);
                }
            }
        }

        #endregion

        #region Private fields
        private readonly DanteDevicesMonitor m_danteDevicesMonitor;
        /// <summary>
        /// Keyed by IndexOnHost; entries are added by RefreshHealthData and never removed, only
        /// reset.
        /// </summary>
        private readonly Dictionary<int, DanteDeviceHealthInfo> m_healthInfo = new Dictionary<int, DanteDeviceHealthInfo>();
        /// <summary>
        /// IndexOnHost values of currently integrated Dante devices; this set is the filter
        /// GetHealthData applies.
        /// </summary>
        private readonly HashSet<int> m_hostedDevicesIndices = new HashSet<int>();
        /// <summary>
        /// Taken by every method that reads or changes the two collections above.
        /// </summary>
        private readonly object m_healthInfoTrackingLock = new object();
        private static readonly SeverityTraceSource s_Trace = new SeverityTraceSource("DanteDevicesSnmpHealthMonitor", SourceLevels.Information);
        #endregion
    }
}
