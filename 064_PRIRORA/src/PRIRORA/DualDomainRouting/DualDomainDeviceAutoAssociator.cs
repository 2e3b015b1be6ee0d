/*
 * Ties Dante device drivers to connection indices by MAC address, and calls a configurer callback
 * with an index and a driver name when both sides are known. One table holds, per connection
 * index, the last MAC address reported by the connected-device monitor; a dictionary maps every
 * MAC string a Dante driver reports to that driver. Driver integration, name changes and
 * network-connection changes refresh the dictionary, while monitor events refresh the table;
 * either path then calls UpdateConnectionNames, which needs a match on both sides before calling
 * back. SubscribeToEventNotifications must be called after construction for any of this to start,
 * and one lock guards both collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DraneNo.IODevice.GenericControl;
using PRIRORA.Severity;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    /// <summary>
    ///     Matches Dante device MAC addresses to the management devices that emit them, once a Device Driver has been created.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class DualDomainDeviceAutoAssociator
    {
        #region Trace

        static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DualDomainDeviceAutoAssociator", SourceLevels.Information);

        #endregion

        #region Construction

        /// <summary>
        /// Receives the matched connection index as portNumber and the driver's current name.
        /// </summary>
        public delegate void DualDomainDeviceConfigurerFunc(int portNumber, string name);

        /// <summary>
        ///     Initialise a new instance of the <see cref="DualDomainDeviceAutoAssociator" /> class.
        /// </summary>
        public DualDomainDeviceAutoAssociator(int connections, ConnectedDeviceDetectionMonitor connectedDeviceDetectionMonitor, DualDomainDeviceConfigurerFunc dualDomainDeviceConfigurerFunc)
        {
            this.connectedDeviceDetectionMonitor = connectedDeviceDetectionMonitor;
            this.dualDomainDeviceConfigurerFunc  = dualDomainDeviceConfigurerFunc;

            lock(detectedConnectedDevicesLock)
            {
                // Every slot starts as an empty string, so Equals on a slot never meets null and
                // no empty lookup value is matched, because LookupConnection skips empty strings.
                detectedConnectedDevices = new string[connections];

                for(var connectionIndex = 0; connectionIndex < connections; connectionIndex++)
                    detectedConnectedDevices[connectionIndex] = string.Empty;


                // The connection count is only an initial capacity; one driver can add several MAC
                // entries.
                deviceDrivers = new Dictionary<string, DanteDeviceDriver>(connections);
            }
        }

        #endregion

        #region Methods
        
        #region Public

        /// <summary>
        ///     Start detecting newly created Device Drivers so that AVIO devices with Dante may be matched to
        ///     their control, and vice versa.
        /// </summary>
        public void SubscribeToEventNotifications()
        {
            var danteHostedDevices = DanteDevicesHost.Instance?.HostedDevices;

            // Asserts that the Dante device host exists before any handler is attached.
            PriroraAssert.Assert(danteHostedDevices != null,
                             "danteHostedDevices != null");

            danteHostedDevices.HostedDeviceIntegrated               += OnHostedDeviceIntegrated;
            this.connectedDeviceDetectionMonitor.ConnectedDeviceChanged += ConnectedDeviceChanged;
        }

        #endregion

        #region Private

        private readonly object                                              detectedConnectedDevicesLock = new object();
        private readonly string[]                                            detectedConnectedDevices;
        private readonly Dictionary<string, DanteDeviceDriver>               deviceDrivers;
        private readonly ConnectedDeviceDetectionMonitor                     connectedDeviceDetectionMonitor;
        private readonly DualDomainDeviceConfigurerFunc dualDomainDeviceConfigurerFunc;

        /// <summary>
        /// Equals the value Array.FindIndex returns when nothing matches, so one constant serves as
        /// both "not found" and "no result".
        /// </summary>
        private const int
            undetectedConnectionIndex = -1;

        private void OnHostedDeviceIntegrated(object sender, DeviceEventArgs e)
        {
            var danteDeviceDriver = e?.DeviceDriver as DanteDeviceDriver;
            
            if(danteDeviceDriver == null)
                return;

            // Handlers are attached before the first registration, so later name or network
            // changes are also picked up.
            danteDeviceDriver.NameChanged                += NameChanged;
            danteDeviceDriver.NetworkConnectionsChanged += OnNetworkConnectionsChanged;

            GetAndRegisterMacAddresses(danteDeviceDriver);
        }

        private void NameChanged(object sender, EventArgs e)
        {
            var danteDeviceDriver = sender as DanteDeviceDriver;

            if(danteDeviceDriver == null)
                return;

            GetAndRegisterMacAddresses(danteDeviceDriver);
        }

        private void OnNetworkConnectionsChanged(object sender, EventArgs e)
        {
            var danteDeviceDriver = sender as DanteDeviceDriver;

            if(danteDeviceDriver == null)
                return;

            GetAndRegisterMacAddresses(danteDeviceDriver);
        }

        private void GetAndRegisterMacAddresses(DanteDeviceDriver danteDeviceDriver)
        {
            var macAddressStrings = danteDeviceDriver.GetMacAddressStrings();

            // Registration comes before the name update so UpdateConnectionNames can find this
            // driver by its MAC addresses.
            RegisterDeviceDriverLookupByMacAddresses(macAddressStrings, danteDeviceDriver);
            UpdateConnectionNames(macAddressStrings);
        }

        private void ConnectedDeviceChanged(object sender, ConnectedDeviceEventArgs e)
        {
            // MACs are compared as exact strings, so this ToString output must have the same
            // format as the driver's GetMacAddressStrings values to match.
            var newMacAddress     = e.MacAddress.ToString();
            // Used directly as an array index, so it must be from 0 to the connection count minus
            // one.
            var connectionIndex = e.ConnectionIndex;

            
            lock(detectedConnectedDevicesLock)
            {
                // A repeat of the same MAC on the same connection changes nothing and triggers no
                // callback.
                if(detectedConnectedDevices[connectionIndex].Equals(newMacAddress))
                    return;

                detectedConnectedDevices[connectionIndex] = newMacAddress;
            }

            // Runs after the lock is released; UpdateConnectionNames takes the same lock again.
            UpdateConnectionNames(new List<string> {newMacAddress});
        }

        private void UpdateConnectionNames(List<string> macAddresses)
        {
            string          detectedConnectedDevice;
            int             lookupConnectionIndex;
            DanteDeviceDriver deviceDriver;

            lock(detectedConnectedDevicesLock)
            {
                // Needs the MAC both in the connection table and in the driver dictionary, and a
                // driver with a non-empty name, before the callback runs.
                if(!LookupConnection(macAddresses, out detectedConnectedDevice, out lookupConnectionIndex))
                    return;

                if(!deviceDrivers.TryGetValue(detectedConnectedDevice, out deviceDriver))
                    return;

                if(!string.IsNullOrEmpty(deviceDriver.Name))
                    dualDomainDeviceConfigurerFunc(lookupConnectionIndex, deviceDriver.Name);
            }
        }

        #region Lookup

        /// <summary>
        /// The caller must hold the lock. MACs are tried in list order and the first one found
        /// wins, at its lowest index. Example: with table ["", "AA", "BB"] and lookup ["BB", "AA"],
        /// "BB" is found first, giving index 2 and "BB".
        /// </summary>
        private bool LookupConnection(List<string> lookupMacAddresses, out string resultMacAddress, out int resultConnectionIndex)
        {
            resultConnectionIndex = undetectedConnectionIndex;
            resultMacAddress = null;

            foreach(var lookupMacAddress in lookupMacAddresses)
            {
                if(string.IsNullOrEmpty(lookupMacAddress))
                    continue;

                var outcome = Array.FindIndex(detectedConnectedDevices, other => lookupMacAddress == other);

                if(outcome == undetectedConnectionIndex)
                    continue;

                resultConnectionIndex = outcome;
                resultMacAddress      = detectedConnectedDevices[resultConnectionIndex];

                break;
            }

            return resultConnectionIndex != undetectedConnectionIndex;
        }

        private void RegisterDeviceDriverLookupByMacAddresses(List<string> macAdressStrings, DanteDeviceDriver deviceDriver)
        {
            lock(detectedConnectedDevicesLock)
            {
                foreach(var macAdressString in macAdressStrings)
                {
                    if(!string.IsNullOrEmpty(macAdressString))
                    {
                        // An existing entry for the same MAC is overwritten, so the most recently
                        // registered driver wins.
                        deviceDrivers[macAdressString] = deviceDriver;

                        traceSource.TraceEvent(TraceEventType.Verbose, 0, $"RegisterDeviceDriverLookupByMacAddresses: Associating MAC address {macAdressString} with {deviceDriver.Name}");
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, $"RegisterDeviceDriverLookupByMacAddresses: Unable to associate 'IsNullOrEmpty' MAC address with {deviceDriver.Name}");
                    }
                }
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
