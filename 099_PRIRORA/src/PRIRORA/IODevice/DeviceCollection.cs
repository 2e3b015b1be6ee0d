using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Stores a collection of IO devices indexed by "IndexOnHost".
    /// The most basic tenet of this class is that devices are keyed by their "IndexOnHost" acting on the assumption there 
    /// cannot be two devices with the same "IndexOnHost".
    /// </summary>
    public sealed class DeviceCollection : IEnumerable<DeviceDriverBase>, IEnumerable
    {
        #region classes
        /// <summary>
        /// Used to select the device removal policy in the "RemoveAll" and "RemoveAtIndex" methods
        /// </summary>
        /// <seealso cref="DeviceCollection"/>
        /// <seealso cref="DeviceDriverBase.IsOnline"/>
        /// <seealso cref="DeviceDriverBase.WasAutoDetected"/>
        [ Serializable ]
        public enum RemovalPolicy
        {
            /// <summary>
            /// Indicates to remove only detachable devices
            /// </summary>
            Try, 

            /// <summary>
            /// Indicates to remove devices regardless of status
            /// </summary>
            Force,

            // The names the MADI port controls (030) give the same two policies: clearing a port's
            // snapshot data keeps its online auto-detected devices, clearing all its devices
            // cleans them out, and the SetDevice function clears a device even if initialised.
            KeepDevice = Try,
            CleanDevice = Force,
            EvenIfInitialised = Force,
            // 017's bridge-mode clearer clears the device configuration of a Blacklight port's MADI
            // connectors whatever the devices' status.
            ClearDeviceConfiguration = Force
        }

        /// <summary>
        /// Captures an enumeration of return codes that is reflected by the "RemoveAll" and "RemoveAtIndex" methods
        /// </summary>
        /// <seealso cref="DeviceCollection"/>
        [Serializable]
        public enum Result
        {
            /// <summary>
            /// No device found at index
            /// </summary>
            NoDevice, 

            /// <summary>
            /// Action inhibited (unable to remove online auto-detected devices without force flag)
            /// </summary>
            ActionInhibited, 

            /// <summary>
            /// The device was removed
            /// </summary>
            Success
        }
        #endregion

        private readonly Dictionary<int, DeviceDriverBase> deviceCollection = new Dictionary<int, DeviceDriverBase>();
        private readonly ReaderWriterLockSlim @lock = new ReaderWriterLockSlim();

        #region exposed diagnostics
        /// <summary>
        /// Source must be configured in XML config file
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("IODevice.DeviceCollection");

        /// <summary>
        /// Accessor property for diagnostical information 
        /// </summary>
        public static SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }
        #endregion


        /// <summary>
        /// Applies <paramref name="predicate"/> to all devices that match <typeparamref name="TDeviceDriver"/> in the collection 
        /// in a snapshot
        /// </summary>
        /// <typeparam name="TDeviceDriver">Device driver type to filter for</typeparam>
        /// <param name="predicate">Function to test each element for a condition</param>
        /// <returns>Snapshot set of the matching device drivers</returns>
        public HashSet<TDeviceDriver> GetDeviceDrivers<TDeviceDriver>(Func<TDeviceDriver, bool> predicate) 
            where TDeviceDriver : DeviceDriverBase
        {
            using (@lock.Read())
            {
                // The result is a new set built under the read lock, so later changes to the
                // collection do not affect it.
                return new HashSet<TDeviceDriver>(deviceCollection.Values.OfType<TDeviceDriver>().Where(predicate));
            }
        }

        /// <summary>
        /// Retrieves a device from a specified logical board index
        /// </summary>
        /// <param name="index">Logical index in IODevice board</param>
        /// <returns>Device driver at index or <c>null</c> if no device there</returns>

        public DeviceDriverBase GetDevice(int index)
        {
            using (@lock.Read())
            {
                // Returns null when no device is registered at this index.
                return deviceCollection.TryGetValueOrDefault(index);
            }
        }

        public bool DeviceIsDetachable(DeviceDriverBase device)
        {
            // A device is detachable when it is offline or was not auto-detected. Only a device
            // that is both online and auto-detected is protected under RemovalPolicy.Try.
            return !device.IsOnline || !device.WasAutoDetected;
        }

        #region update collection
        /// <summary>
        /// Adds a device keyed by its IndexOnHost, and can replace a device of another
        /// classification at the same index. Returns false when the device cannot be added.
        /// </summary>
        internal bool TestNode(DeviceDriverBase device, bool updatePolicy = false)
        {
            // The traced method names differ from the member names.
            trace.TraceEvent(TraceEventType.Start, default, "{0} Add(\"{1}\")", this, device);
            try
            {
                DeviceDriverBase replacementDevice = null;
                using (@lock.Write())
                {
                    // With updatePolicy, a device already at this index is taken out first, but
                    // only when its Classification differs from the new device's. With the same
                    // Classification the old device stays, and CopyOptions then refuses the new
                    // one because the key is taken.
                    if (updatePolicy)
                    {
                        replacementDevice = deviceCollection.TryGetValueOrDefault(device.IndexOnHost);
                        if (replacementDevice != null && !replacementDevice.Classification.Equals(device.Classification))
                            if (!InsertEditor(replacementDevice))
                                trace.TraceEvent(TraceEventType.Verbose, default, 
                                    "{0} CoreAdd({1}): unable to replace device at {2}", this, device, device.IndexOnHost);
                    }
                    if (!CopyOptions(device))
                    {
                        trace.TraceEvent(TraceEventType.Warning, default,
                            "{0} Add(\"{1}\") failed to add to collection", this, device);
                        return false;
                    }
                }
                // The events are raised after the write lock is released, so a handler can call
                // back into this collection without deadlocking on the lock.
                DeployView(new DeviceEventArgs(device)); // do not fire event inside write lock
                if (replacementDevice != null)
                {
                    // The replaced device gets its RemovedDevice event after the new device's
                    // AddedDevice event. It is disposed only after listeners have seen it.
                    EditXmlFile(new DeviceEventArgs(replacementDevice));
                    replacementDevice.Dispose();
                }
                // CollectionChanged is raised once per successful add, after the add and any
                // replacement events.
                DisposeTemplate();
                return true;
            }
            finally
            {
                trace.TraceEvent(TraceEventType.Stop, default, "{0} Add(\"{1}\")", this, device);
            }
        }

        /// <summary>
        /// Removes a specified device
        /// </summary>
        /// <param name="device">Device whose logical device index is used as a key</param>
        /// <param name="removalPolicy"><see cref="RemovalPolicy.Try"/>: only removes detachable devices <br/>
        ///                              <see cref="RemovalPolicy.Force"/>: will remove devices regardless of status
        /// </param>
        /// <returns>Device removal action result</returns>
        public Result Remove(DeviceDriverBase device, RemovalPolicy removalPolicy)
        {
            trace.TraceEvent(TraceEventType.Start, default, "{0} Remove(\"{1}\")", this, device);
            try
            {
                // Only one thread at a time can hold the upgradeable read lock, so the
                // detachability check and the removal below happen as one step with respect to
                // other removers, while plain readers can still run until the write lock is taken.
                @lock.EnterUpgradeableReadLock();
                try
                {
                    // Under Try the policy is checked before the device is looked up, so a
                    // non-detachable device gives ActionInhibited even when it is not in the
                    // collection.
                    if (removalPolicy == RemovalPolicy.Try && !DeviceIsDetachable(device))
                        return Result.ActionInhibited;
                    // InsertEditor matches on the device instance, not only on its index, so a
                    // different device at the same IndexOnHost gives NoDevice and is left in
                    // place.
                    using (@lock.Write())
                    {
                        if (!InsertEditor(device))
                            return Result.NoDevice;
                    }
                }
                finally
                {
                    @lock.ExitUpgradeableReadLock();
                }
                trace.TraceEvent(TraceEventType.Verbose, default, "{0} Remove(\"{1}\"): removed device", this, device);
                EditXmlFile(new DeviceEventArgs(device)); // never fired from inside write lock
                DisposeTemplate();
                return Result.Success;
            }
            finally
            {
                trace.TraceEvent(TraceEventType.Stop, default, "{0} Remove(\"{1}\")", this, device);
            }
        }

        /// <summary>
        /// Removes a device at a specified logical device index
        /// </summary>
        /// <remarks>
        /// With <see cref="RemovalPolicy.Try"/> devices that are online and were auto detected are not removed.
        /// </remarks>
        /// <param name="index">Key specifying device to remove</param>
        /// <param name="device">out parameter holding the device found at <paramref name="index"/>, <c>null</c> if there is none</param>
        /// <param name="removalPolicy"><see cref="RemovalPolicy.Try"/>: only removes detachable (offline or not auto-detected) devices 
        ///                              <see cref="RemovalPolicy.Force"/>: will remove devices regardless of status
        /// </param>
        /// <returns>Removal action result</returns>
        /// <seealso cref="RemovalPolicy"/>
        /// <seealso cref="Result"/>
        public Result RemoveAtIndex(int index, out DeviceDriverBase device, RemovalPolicy removalPolicy)
        {
            trace.TraceEvent(TraceEventType.Start, default, "{0} RemoveAtIndex({1})", this, index);
            try
            {
                @lock.EnterUpgradeableReadLock();
                try
                {
                    // The lookup and the removal both happen under the same upgradeable lock, so
                    // the device found here is still the one at this index when it is removed.
                    if ((device = deviceCollection.TryGetValueOrDefault(index)) == null)
                    {
                        trace.TraceEvent(TraceEventType.Verbose, default, "{0} RemoveAtIndex({1}): no device at index", this, index);
                        return Result.NoDevice;
                    }
                    if (removalPolicy == RemovalPolicy.Try && !DeviceIsDetachable(device))
                    {
                        trace.TraceEvent(TraceEventType.Verbose, default, "{0} RemoveAtIndex({1}): removal of \"{2}\" was prohibited", this, index, device);
                        return Result.ActionInhibited;
                    }
                    // The write lock is entered from inside the upgradeable read lock, which
                    // ReaderWriterLockSlim allows; it is released before the upgradeable lock is
                    // exited in the finally block.
                    using (@lock.Write())
                        InsertEditor(device);
                }
                finally
                {
                    @lock.ExitUpgradeableReadLock();
                }
                trace.TraceEvent(TraceEventType.Verbose, default, "{0} RemoveAtIndex({1}): removed \"{2}\"", this, index, device);
                // The out parameter still holds the removed device after this method returns, so
                // the caller and the RemovedDevice listeners see the same instance.
                EditXmlFile(new DeviceEventArgs(device)); // never fired from inside write lock
                DisposeTemplate();
                return Result.Success;
            }
            finally
            {
                trace.TraceEvent(TraceEventType.Stop, default, "{0} RemoveAtIndex({1})", this, index);
            }
        }

        /// <summary>
        /// Removes all devices in collection in a snapshot
        /// </summary>
        /// <remarks>
        /// With <see cref="RemovalPolicy.Try"/> devices that are online and were auto detected are not removed.
        /// </remarks>
        /// <param name="removalPolicy"><see cref="RemovalPolicy.Try"/>: only removes detachable (offline or not auto-detected) devices 
        ///                              <see cref="RemovalPolicy.Force"/>: will remove devices regardless of status
        /// </param>
        /// <returns>Devices selected for removal</returns>
        /// <seealso cref="RemovalPolicy"/>
        internal DeviceDriverBase[] UpdateReference(RemovalPolicy removalPolicy)
        {
            trace.TraceEvent(TraceEventType.Start, default, "{0} RemoveAll({1})", this, removalPolicy);
            try
            {
                DeviceDriverBase[] list;
                using (@lock.Write())
                {
                    // The count taken before removal is compared afterwards to tell whether any
                    // InsertEditor call actually removed something.
                    var originalCt = deviceCollection.Count;
                    // The selection is built with ToArray while the write lock is held, so
                    // removing from the dictionary in the loop below does not invalidate the
                    // enumeration.
                    list = removalPolicy == RemovalPolicy.Force ?
                              deviceCollection.Values.ToArray() :
                              deviceCollection.Values.Where(DeviceIsDetachable).ToArray();
                    // An empty selection returns at once with no events. Under Try this happens
                    // when every device is online and auto-detected.
                    if (list.Length == 0)
                        return list;
                    trace.TraceEvent(TraceEventType.Verbose, default, "{0} RemoveAll({1}): Attempting to remove {2} devices", this, removalPolicy, originalCt);
                    foreach (var device in list)
                    {
                        trace.TraceEvent(TraceEventType.Verbose, default, "{0} RemoveAll({1}): removing \"{2}\"", this, removalPolicy, device);
                        InsertEditor(device);
                    }
                    // When nothing was removed, the method returns the selection without raising
                    // any removal or change events.
                    if (deviceCollection.Count == originalCt)
                    {
                        trace.TraceEvent(TraceEventType.Verbose, default, "{0} RemoveAll({1}): no devices removed", this, removalPolicy);
                        return list;
                    }
                }
                // One RemovedDevice event is raised per selected device, outside the write lock,
                // followed by a single CollectionChanged.
                foreach (var device in list)
                    EditXmlFile(new DeviceEventArgs(device)); // never fired from inside write lock
                DisposeTemplate();
                return list;
            }
            finally
            {
                trace.TraceEvent(TraceEventType.Stop, default, "{0} RemoveAll({1})", this, removalPolicy);
            }
        }

        /// <summary>
        /// Internal call to add a device to collection
        /// </summary>
        /// <param name="device">Device driver to add to the collection</param>
        /// <returns>If false device already in map</returns>
        private bool CopyOptions(DeviceDriverBase device)
        {
            // A device is refused if its index is taken or if the same instance is already stored
            // under another key. This keeps the one-device-per-index and one-index-per-device
            // rules.
            if (deviceCollection.ContainsKey(device.IndexOnHost))
            {
                trace.TraceEvent(TraceEventType.Verbose, default,
                    "{0} CoreAdd({1}): already has a device at {2}", this, device, device.IndexOnHost);
                return false;
            }
            if (deviceCollection.ContainsValue(device))
            {
                trace.TraceEvent(TraceEventType.Error, default,
                    "{0} CoreAdd({1}): already in collection", this, device);
                return false;
            }
            // The handlers are attached only after the dictionary insert succeeds, so a refused
            // device never has this collection subscribed to it.
            deviceCollection.Add(device.IndexOnHost, device);
            device.IntegratedIntoEnvironment += DisposeSymbol;
            device.SettingsChanged += ExitEmulator;
            device.FirmwareVersionsChanged += ListEmulator;
            return true;
        }

        /// <summary>
        /// Internal call to remove a device from collection
        /// </summary>
        /// <param name="device">Device driver to remove from the collection</param>
        /// <returns>If false device not in map</returns>
        private bool InsertEditor(DeviceDriverBase device)
        {
            // The check is by value, so a different device at the same index is never removed by
            // mistake.
            if (!deviceCollection.ContainsValue(device))
            {
                trace.TraceEvent(TraceEventType.Verbose, default,
                    "{0} CoreRemove({1}): device not in collection", this, device);
                return false;
            }
            if (!deviceCollection.Remove(device.IndexOnHost))
            {
                trace.TraceEvent(TraceEventType.Error, default,
                    "{0} CoreRemove({1}): failed to remove device at {2}", this, device, device.IndexOnHost);
                return false;
            }
            // The handlers are detached so a removed device no longer relays its events through
            // this collection.
            device.IntegratedIntoEnvironment -= DisposeSymbol;
            device.SettingsChanged -= ExitEmulator;
            device.FirmwareVersionsChanged -= ListEmulator;
            return true;
        }
        #endregion

        #region propagate events from member devices
        private void DisposeSymbol(object sender, DeviceEventArgs e)
        {
            ChangeAssistant(e);
        }

        private void ExitEmulator(object sender, SettingsEventArgs e)
        {
            EnableDatabase(e);
        }

        private void ListEmulator(object sender, VersionListValueEventArgs e)
        {
            // The sender is relayed as the device. If the sender is not a DeviceDriverBase, the
            // event carries null.
            ConnectSolution(new DeviceEventArgs(sender as DeviceDriverBase));
        }
        #endregion

        #region add device event relay support
        public event EventHandler<DeviceEventArgs> AddedDevice;
        private void DeployView(DeviceEventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber that unsubscribes between
            // the null check and the call cannot cause a null invocation.
            EventHandler<DeviceEventArgs> handler = AddedDevice;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region remove device event relay support
        public event EventHandler<DeviceEventArgs> RemovedDevice;
        private void EditXmlFile(DeviceEventArgs e)
        {
            EventHandler<DeviceEventArgs> handler = RemovedDevice;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region changed event support
        public event EventHandler CollectionChanged;
        private void DisposeTemplate()
        {
            EventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region device integrated event relay support
        public event EventHandler<DeviceEventArgs> HostedDeviceIntegrated;
        private void ChangeAssistant(DeviceEventArgs e)
        {
            EventHandler<DeviceEventArgs> handler = HostedDeviceIntegrated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region settings changed event relay support
        public event EventHandler<SettingsEventArgs> SettingsChanged;
        private void EnableDatabase(SettingsEventArgs e)
        {
            EventHandler<SettingsEventArgs> handler = SettingsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion


        #region firmware versions changed event relay support
        public event EventHandler<DeviceEventArgs> FirmwareVersionsChanged;
        private void ConnectSolution(DeviceEventArgs e)
        {
            EventHandler<DeviceEventArgs> handler = FirmwareVersionsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        public IEnumerator<DeviceDriverBase> GetEnumerator()
        {
            using (@lock.Read())
                return deviceCollection.Values.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
