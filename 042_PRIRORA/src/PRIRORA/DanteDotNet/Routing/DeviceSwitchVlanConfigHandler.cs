/*
 * Tracks a routing device's switch/VLAN configuration: the list of configurations it supports, the
 * active one and the one it will use after a reboot. Requests go out through the parent device's
 * CheckTreeNode: a query from RequestStatusUpdate, or a control message from
 * RequestSetSwitchVlanConfig. DeployView takes the reported values, replaces all three under one
 * lock, and then raises the status events. ResetStatus clears the same three values under that
 * lock.
 */
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceSwitchVlanConfigHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice _routingDevice;
        /// <summary>
        /// Lock object that guards _supportedConfigs and the writes to the current and on-reboot
        /// configurations, so DeployView and ResetStatus each change all three as one step.
        /// </summary>
        private readonly object _namesToken = new object();
        private SwitchVlanConfig[] _supportedConfigs;

        private SwitchVlanConfig _currentSwitchVlanConfig;

        private SwitchVlanConfig _switchVlanConfigOnReboot;

        internal DeviceSwitchVlanConfigHandler(RoutingDevice routingDevice, TraceSource traceSource)
            : base(traceSource)
        {
            _routingDevice = routingDevice;
        }

        public SwitchVlanConfig[] SupportedSwitchVlanConfigs
        {
            get
            {
                lock (_namesToken)
                {
                    // Returns a copy of the array so callers cannot alter the stored list. Null
                    // means no list is held: either no view has been deployed since ResetStatus,
                    // or the last view carried none.
                    return _supportedConfigs == null ? null : (SwitchVlanConfig[])_supportedConfigs.Clone();
                }
            }
        }

        public SwitchVlanConfig CurrentSwitchVlanConfig
        {
            get { return _currentSwitchVlanConfig; }
            private set { _currentSwitchVlanConfig = value; }
        }

        public SwitchVlanConfig SwitchVlanConfigOnReboot
        {
            get { return _switchVlanConfigOnReboot; }
            private set { _switchVlanConfigOnReboot = value; }
        }

        /// <summary>
        /// Sends control switch/VLAN configuration message.
        /// </summary>
        /// <param name="switchVlanId">The config ID to set.</param>
        public void RequestSetSwitchVlanConfig(SwitchVlanId switchVlanId)
        {
            TraceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Sending request to change switch/VLAN configuration of {0} to {1}.",
                _routingDevice,
                switchVlanId);

            // A builder delegate is handed over rather than a finished message, with the requested
            // ID captured in the closure.
            _routingDevice.CheckTreeNode(() => BuildSetSwitchVlanConfigMessage(switchVlanId));
        }

        protected override void ResetStatus()
        {
            lock (_namesToken)
            {
                _supportedConfigs = null;
                CurrentSwitchVlanConfig = null;
                SwitchVlanConfigOnReboot = null;
            }
        }

        protected override void RequestStatusUpdate()
        {
            _routingDevice.CheckTreeNode(BuildGetSwitchVlanConfigMessage);
        }

        internal void DeployView(SwitchVlanConfig[] allConfigs, SwitchVlanId currentConfigId, SwitchVlanId configOnRebootId)
        {
            lock (_namesToken)
            {
                _supportedConfigs = allConfigs;

                if (allConfigs != null)
                {
                    // Both lookups match by Id, and an ID missing from the list leaves that
                    // property null. For example, if currentConfigId is not in allConfigs, the
                    // list is still stored but CurrentSwitchVlanConfig becomes null.
                    CurrentSwitchVlanConfig = _supportedConfigs.FirstOrDefault(config => config.Id == currentConfigId);

                    SwitchVlanConfigOnReboot =
                        _supportedConfigs.FirstOrDefault(config => config.Id == configOnRebootId);
                }
                else
                {
                    CurrentSwitchVlanConfig = SwitchVlanConfigOnReboot = null;
                }
            }

            // Events are raised after the lock is released, so subscribers run without holding it.
            OnStatusChanged();
            OnStatusUpdateReceived();
        }

        private TxMessage BuildGetSwitchVlanConfigMessage()
        {
            // A new factory is created for each message, and both builders address the parent's
            // ExitDevice.
            return new SwitchVlanControlMessageFactory().BuildQueryMessage(_routingDevice.ExitDevice);
        }

        private TxMessage BuildSetSwitchVlanConfigMessage(SwitchVlanId switchVlanId)
        {
            return new SwitchVlanControlMessageFactory().BuildControlMessage(_routingDevice.ExitDevice, switchVlanId);
        }
    }
}
