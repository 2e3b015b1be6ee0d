/*
 * Holds the Dante routing device assigned to one device driver and keeps that driver's input and
 * output channel drivers in step with it. Assigning RoutingDevice unbinds the previous device,
 * clearing channel assignments and resetting readiness. It then subscribes to the new device's
 * communication, network, name, channel-validity and sample-rate notifications, which are mostly
 * forwarded to the driver. Assigning and clearing channels run through one static task chain
 * shared by every host, so such work runs one action at a time across all drivers, and each caller
 * blocks until its own action finishes. Subscribers learn of changes through RoutingDeviceChanged,
 * ReadyForAudioRouting and RoutingChannelAssignmentsChanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    public sealed class DanteRoutingDeviceHost : IHasRoutingDevice, IDisposable
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DraneNo.IODevice.Routing.DanteRoutingDeviceHost",
                SourceLevels.Information);
        
        /// <summary>
        /// Both fields are static, so the lock and the queue tail are shared by every host
        /// instance. lastQueuedTask is only read or replaced inside the lock.
        /// </summary>
        private static readonly object taskLock = new object();
        private static Task lastQueuedTask;
        
        private RoutingDevice currentRoutingDevice;
        private bool isReadyForAudioRouting;
        private DanteDeviceDriver deviceDriver;
        
        public DanteDeviceDriver DeviceDriver
        {
            get => deviceDriver;
            private set => deviceDriver = value;
        }

        public RoutingDevice RoutingDevice
        {
            get => currentRoutingDevice;
            // Assigning the value already held does nothing. Any other assignment, including null,
            // unbinds, rebinds and raises RoutingDeviceChanged.
            set
            {
                if (currentRoutingDevice == value)
                {
                    return;
                }
                
                // Unbinding first removes this host's handlers from the old device and clears its
                // channel assignments. Without it, the old device's events would keep driving this
                // driver.
                UnbindRoutingDevice();

                currentRoutingDevice = value;
                
                // ReSharper disable once InvertIf
                if (currentRoutingDevice != null)
                {
                    // The handler properties are cast to TimeoutRetryDeviceStatusHandler to reach
                    // StatusChanged. The cast throws InvalidCastException if a handler is of
                    // another type.
                    currentRoutingDevice.CanCommunicateChanged += HandleRoutingDeviceCanCommunicateChanged;
                    ((TimeoutRetryDeviceStatusHandler)currentRoutingDevice.NetworkInterfacesHandler).StatusChanged += HandleNetworkInterfaceStatusChanged;
                    currentRoutingDevice.NameChanged += HandleRoutingDeviceNameChanged;
                    currentRoutingDevice.HasValidChannelsChanged += HandleRoutingDeviceHasValidChannelsChanged;
                    ((TimeoutRetryDeviceStatusHandler)currentRoutingDevice.SampleRateHandler).StatusChanged += HandleSampleRateStatusChanged;
                }

                // The event fires for both a new device and null. Channel configuration runs only
                // when a device is present.
                TriggerRoutingDeviceChanged();
            }
        }
        
        /// <summary>
        /// Channel assignments are cleared and readiness reset before the handlers are detached and
        /// the field is nulled. Both steps still need the driver and run on the shared task chain.
        /// </summary>
        private void UnbindRoutingDevice()
        {
            if (currentRoutingDevice == null)
            {
                return;
            }
            
            ClearAssignments();
            IsReadyForAudioRouting = false;
            
            currentRoutingDevice.CanCommunicateChanged -= HandleRoutingDeviceCanCommunicateChanged;
            ((TimeoutRetryDeviceStatusHandler)currentRoutingDevice.NetworkInterfacesHandler).StatusChanged -= HandleNetworkInterfaceStatusChanged;
            currentRoutingDevice.NameChanged -= HandleRoutingDeviceNameChanged;
            currentRoutingDevice.HasValidChannelsChanged -= HandleRoutingDeviceHasValidChannelsChanged;
            ((TimeoutRetryDeviceStatusHandler)currentRoutingDevice.SampleRateHandler).StatusChanged -= HandleSampleRateStatusChanged;

            currentRoutingDevice = null;
        }

        /// <summary>
        /// The field is read once into a local, so the accessor always gets one consistent device
        /// even if RoutingDevice is reassigned meanwhile. With no device the accessor is not
        /// called.
        /// </summary>
        public void SafeAccessRoutingDevice(Action<RoutingDevice> accessor)
        {
            PriroraAssert.Assert(accessor != null);

            var routingDevice = currentRoutingDevice;
            
            if (routingDevice != null)
            {
                accessor(routingDevice);
            }
        }

        public TResult SafeAccessRoutingDevice<TResult>(Func<RoutingDevice, TResult> accessor, TResult defaultResult = default)
        {
            PriroraAssert.Assert(accessor != null);

            var routingDevice = currentRoutingDevice;
            
            return routingDevice == null ? defaultResult : accessor(routingDevice);
        }
        
        /// <summary>
        /// Null when there is no routing device, the device has no sample-rate handler, or that
        /// handler has no status yet. Otherwise the status's CurrentRate is converted to a
        /// SampleRate.
        /// </summary>
        public SampleRate? RemoteSampleRate =>
            SafeAccessRoutingDevice(routingDevice =>
            {
                var deviceSampleRateHandler = routingDevice.SampleRateHandler;
                if (deviceSampleRateHandler == null)
                {
                    return default(SampleRate?);
                }

                var status = deviceSampleRateHandler.LatestStatus;
                if (status == null)
                {
                    return default(SampleRate?);
                }

                var currentSampleRate = SampleRateHelper.ConvertToSampleRate(status.CurrentRate);
                return currentSampleRate;
            });

        public bool IsReadyForAudioRouting
        {
            get => isReadyForAudioRouting;
            // ReadyForAudioRouting is raised only on a change from false to true. Resetting to
            // false raises nothing.
            private set
            {
                if (isReadyForAudioRouting == value)
                {
                    return;
                }
                
                isReadyForAudioRouting = value;

                if (isReadyForAudioRouting)
                {
                    ReportReadyForAudioRouting();
                }
            }
        }

        private void TriggerRoutingDeviceChanged()
        {
            OnRoutingDeviceChanged();
            SafeAccessRoutingDevice(ConfigureRoutingChannels);
        }

        /// <summary>
        /// Runs when the device's channel validity changes. Losing valid channels, or having no
        /// device, clears assignments and readiness. Regaining them reassigns channels.
        /// </summary>
        private void UpdateChannelAssignments()
        {
            var routingDevice = RoutingDevice;
            if (routingDevice == null || !routingDevice.HasValidChannels)
            {
                var reason = routingDevice == null ? "routingDevice is null" : "routingDevice does not have valid channels";
                trace.TraceEvent(TraceEventType.Verbose, 0, "Clearing assignments of routing channels to channel drivers for " + DeviceDriver?.Name + " because " + reason + ".");
                ClearAssignments();
                IsReadyForAudioRouting = false;
                return;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "Configuring assignments of routing channels to channel drivers for " + DeviceDriver?.Name + ".");
            
            ConfigureRoutingChannels(routingDevice);
        }

        private void ConfigureRoutingChannels(RoutingDevice routingDevice)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "TryConfigureRoutingChannels for " + (DeviceDriver?.Name ?? "[No name]"));

            // This check rejects configuration early. RaiseReadyForAudioRouting checks again,
            // because it runs later on the shared chain, when validity may have changed.
            if (!routingDevice.HasValidChannels)
            {
                return;
            }

            AssignRoutingChannelsToChannelDrivers(routingDevice);
        }

        internal void AssignRoutingChannelsToChannelDrivers(RoutingDevice routingDevice)
        {
            SynchronizeWithStartStop(() => RaiseReadyForAudioRouting(routingDevice));
        }

        internal void ClearAssignments()
        {
            SynchronizeWithStartStop(ClearOutAssignments);
        }

        /// <summary>
        /// Queues the action behind the last queued action of any host and waits for it. Actions
        /// therefore run one at a time, in queue order. This must not be called from inside an
        /// action already on the chain, because it would wait on a task queued behind the running
        /// one.
        /// </summary>
        private static void SynchronizeWithStartStop(Action action)
        {
            var runAction = new RunAction { action = action };

            Task task;
            
            lock (taskLock)
            {
                if (lastQueuedTask == null)
                {
                    task = new Task(runAction.action);
                    task.Start();
                }
                else
                {
                    // ContinueWith without options runs RunAfter however the previous task ended,
                    // so a faulted action does not stop later ones.
                    task = lastQueuedTask.ContinueWith(runAction.RunAfter);
                }

                lastQueuedTask = task;
            }
            
            // Blocks the calling thread until this action completes. An exception thrown by the
            // action surfaces here wrapped in an AggregateException.
            task.Wait();
        }

        private void RaiseReadyForAudioRouting(RoutingDevice routingDevice)
        {
            // If the driver's IO drivers are not ready, nothing is assigned and
            // IsReadyForAudioRouting stays as it was.
            if (!routingDevice.HasValidChannels || !DeviceDriver.DeviceIODriversReady)
            {
                return;
            }
            
            var channelRanges = DeviceDriver.DanteChannelRanges;

            var updatedChannelDrivers = new System.Collections.Generic.List<DanteDeviceIO>();

            using (var inputChannelDrivers = DeviceDriver.GetInputAudioChannelDrivers())
            {
                // Input channel drivers are paired with the device's Tx channels and the Tx range.
                // Output channel drivers are paired with the Rx channels and Rx range below. Only
                // the drivers each call returns are counted as updated.
                updatedChannelDrivers.AddRange(global::DraneNo.IODevice.DanteDeviceIORoutingExtensions.UncheckDockingPane(inputChannelDrivers, routingDevice.DeviceTxChannels, channelRanges.TxChannels));
            }

            using (var outputChannelDrivers = DeviceDriver.GetOutputAudioChannelDrivers())
            {
                updatedChannelDrivers.AddRange(global::DraneNo.IODevice.DanteDeviceIORoutingExtensions.UncheckDockingPane(outputChannelDrivers, routingDevice.DeviceRxChannels, channelRanges.RxChannels));
            }

            // RoutingChannelAssignmentsChanged fires only when at least one channel driver was
            // updated. Readiness is set either way.
            if (updatedChannelDrivers.Count > 0)
            {
                OnRoutingChannelAssignmentsChanged(new ChannelDriversEventArgs(updatedChannelDrivers.ToArray()));
            }

            IsReadyForAudioRouting = true;
        }

        /// <summary>
        /// Runs on the shared chain and uses DeviceDriver, so it must run before Dispose nulls the
        /// driver.
        /// </summary>
        private void ClearOutAssignments()
        {
            var updatedChannelDrivers = new System.Collections.Generic.List<DanteDeviceIO>();

            using (var inputChannelDrivers = DeviceDriver.GetInputAudioChannelDrivers())
            {
                updatedChannelDrivers.AddRange(global::DraneNo.IODevice.DanteDeviceIORoutingExtensions.DeleteImage(inputChannelDrivers));
            }

            using (var outputChannelDrivers = DeviceDriver.GetOutputAudioChannelDrivers())
            {
                updatedChannelDrivers.AddRange(global::DraneNo.IODevice.DanteDeviceIORoutingExtensions.DeleteImage(outputChannelDrivers));
            }

            if (updatedChannelDrivers.Count > 0)
            {
                OnRoutingChannelAssignmentsChanged(new ChannelDriversEventArgs(updatedChannelDrivers.ToArray()));
            }
        }

        public bool TryApplyNameToRemoteDevice(string deviceName)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(deviceName));
            // Returns true only when a rename was requested. It returns false when there is no
            // device, the device has no names, or the name already matches.
            return SafeAccessRoutingDevice(routingDevice => RenameRemoteDeviceIfChanged(routingDevice, deviceName), false);

            bool RenameRemoteDeviceIfChanged(RoutingDevice routingDevice, string preferredName)
            {
                var routingDeviceNames = routingDevice.Names;
                if (routingDeviceNames == null)
                {
                    return false;
                }
                
                var remoteDeviceName = routingDeviceNames.ProvisionalName;

                // string.Equals(string, string) is ordinal and case-sensitive, so a name differing
                // only in case triggers a rename request.
                if (string.Equals(preferredName, remoteDeviceName))
                {
                    return false;
                }
                
                trace.TraceEvent(TraceEventType.Information, 0,
                    $@"Driver for ""{preferredName}"" is renaming Dante routing device (current name is ""{remoteDeviceName}"").");

                routingDevice.RequestRename(preferredName);
                
                return true;
            }
        }

        public event EventHandler RoutingDeviceChanged;

        private void OnRoutingDeviceChanged()
        {
            var subscribers = RoutingDeviceChanged;
            subscribers?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ReadyForAudioRouting;

        private void ReportReadyForAudioRouting()
        {
            var subscribers = ReadyForAudioRouting;
            subscribers?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<ChannelDriversEventArgs> RoutingChannelAssignmentsChanged;

        private void OnRoutingChannelAssignmentsChanged(ChannelDriversEventArgs channelDriversEventArgs)
        {
            var subscribers = RoutingChannelAssignmentsChanged;
            subscribers?.Invoke(this, channelDriversEventArgs);
        }

        /// <summary>
        /// The handlers that forward to the driver read DeviceDriver once. They do nothing after
        /// Dispose has nulled it.
        /// </summary>
        private void HandleRoutingDeviceCanCommunicateChanged(object sender, EventArgs e)
        {
            DanteDeviceDriver drivers = DeviceDriver;
            drivers?.NotifyNetworkConnectionsChanged();
        }

        private void HandleNetworkInterfaceStatusChanged(object sender, EventArgs e)
        {
            DanteDeviceDriver drivers = DeviceDriver;
            drivers?.NotifyNetworkConnectionsChanged();
        }

        private void HandleRoutingDeviceNameChanged(object sender, RenameEventArgs e)
        {
            DanteDeviceDriver drivers = DeviceDriver;
            drivers?.HandleRemoteNameChanged(e.OldName, e.NewName);
        }

        private void HandleRoutingDeviceHasValidChannelsChanged(object sender, EventArgs e)
        {
            UpdateChannelAssignments();
        }

        private void HandleSampleRateStatusChanged(object sender, EventArgs e)
        {
            DanteDeviceDriver drivers = DeviceDriver;
            drivers?.ApplySampleRate(RemoteSampleRate);
        }

        internal DanteRoutingDeviceHost(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            DeviceDriver = danteDeviceDriver;
        }

        public override string ToString()
        {
            DanteDeviceDriver drivers = DeviceDriver;
            return drivers == null ? "DETACHED ROUTING DEVICE HOST" : drivers.Name;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Subscribers are dropped first, so the channel clearing done while unbinding notifies no
        /// one. DeviceDriver is nulled only after unbinding, which still needs it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                RoutingDeviceChanged = null;
                ReadyForAudioRouting = null;
                RoutingChannelAssignmentsChanged = null;
                UnbindRoutingDevice();
                DeviceDriver = null;
            }
        }
        
        /// <summary>
        /// Adapts an Action to ContinueWith's Action&lt;Task&gt; signature. The antecedent task is
        /// ignored.
        /// </summary>
        private sealed class RunAction
        {
            public Action action;

            internal void RunAfter(Task task)
            {
                action();
            }
        }
    }
}
