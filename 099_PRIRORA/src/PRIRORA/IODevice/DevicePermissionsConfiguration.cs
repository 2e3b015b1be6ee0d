/*
 * Sets up an I/O device's permissions in the network's PermissionsManager, taken from the
 * NetManager service of a given environment. There are two permissions: one from the local host to
 * the device, whose levels depend on HostCanTransmitToDevice, and one from the device to itself.
 * RegisterPermissions registers both, while RefreshPermissions adjusts both. Each call builds new
 * Permission objects, so a change in HostCanTransmitToDevice takes effect on the next refresh.
 */
using System;
using System.Diagnostics;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;

using Trace = System.Diagnostics.Trace;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Defines IO cards permissions.
    /// </summary>
    public sealed class DevicePermissionsConfiguration : DeviceDriverPropertyManager
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePermissionsConfiguration"/> class
        /// associated with an IO device.
        /// </summary>
        /// <param name="deviceDriver">The device driver to associate with a host.</param>
        public DevicePermissionsConfiguration(DeviceDriverBase deviceDriver)
            : base(deviceDriver)
        {
        }

        #endregion //Public Methods

        #region Private Methods

        private static PermissionsManager GetPermissionsManager(IEnvironment environment)
        {
            return environment.Services.Get<NetManager>().Permissions;
        }
        
        private static Host GetLocalHost(IEnvironment environment)
        {
            var netManager = environment.Services.Get<NetManager>();
            var address = new Address(netManager.LocalId);
			// The local host is found by the NetManager's own id; if that domain is not a Host,
			// null is returned and the Address lookup in the caller throws.
			return netManager.Domains.GetDomain(address) as Host;
        }

        private TraceSource Logger
        {
            get { return DeviceDriver.Trace; }
        }


        private Permission CreateLocalHostPermission(IEnvironment environment)
        {
            // deviceAddress holds the local host's address and is the permission's first argument;
            // the device's own address is the second.
            Address deviceAddress = GetLocalHost(environment).Address;

            // With HostCanTransmitToDevice the host gets full ownership, high priority and full
            // control; otherwise the permission is still issued, with every level set to None.
            return this.HostCanTransmitToDevice ?
                new Permission( deviceAddress, DeviceAddress, 
                    OwnerLevel.Full, 
                    Priority.High, 
                    ControlLevel.Full ) :
                new Permission( deviceAddress, DeviceAddress, 
                    OwnerLevel.None, 
                    Priority.None, 
                    ControlLevel.None );
        }

        /// <summary>
        /// Creates the permission of the device on itself.
        /// </summary>
        private Permission CreateSelfPermission()
        {
            // The device takes no ownership or priority over itself but keeps full control.
            return new Permission(DeviceAddress, DeviceAddress,
                OwnerLevel.None,
                Priority.None,
                ControlLevel.Full);
        }

        /// <summary>
        /// Defines this I/O device permissions within the network, and the local Host's permissions to
        /// use this I/O device.
        /// </summary>
        public bool RegisterPermissions(IEnvironment environment)
        {
            // && short-circuits, so the self permission is registered only after the host
            // permission succeeds.
            return this.RegisterPermission(environment, this.CreateLocalHostPermission(environment)) &&
                   this.RegisterPermission(environment, this.CreateSelfPermission());
        }

        public bool RefreshPermissions(IEnvironment environment)
        {           
            var          permissionsManager = GetPermissionsManager(environment);
            var result = permissionsManager.Adjust(this.CreateLocalHostPermission(environment));

            if (result != Result.Ok)
            {
                this.Logger.TraceEvent(TraceEventType.Error, 0,
                    "Failed to adjust local host permission: {0}", result);
                return false;
            }
            else
            {
              // Reached only when the host permission was adjusted; a failed self adjustment is
              // logged but still returns true, while a failed host adjustment returns false.
              result = permissionsManager.Adjust(this.CreateSelfPermission());
              if (result != Result.Ok)
              {
                  this.Logger.TraceEvent(TraceEventType.Error, 0,
                              "Failed to adjust self permission: {0}", result);
              }
              return true;
            }

        }

        private bool RegisterPermission(IEnvironment environment, Permission permission)
        {
            var result = GetPermissionsManager(environment).Register(permission);

            // Registration outcomes reduce to a bool: a repeated registration or adjustment counts
            // as success, None and Whitelisted are logged errors, NodeNotFound fails without
            // logging, and any other Result value throws.
            switch (result)
            {
                case Result.None:
                case Result.Whitelisted:
                    DeviceDriver.Trace.TraceEvent(TraceEventType.Error, 0,
                            "Failed to register permission for {0}: {1}", this.DeviceDriver, result);
                    return false;
                case Result.AlreadyRegistered:
                case Result.AlreadyPermitted:
                case Result.AlreadyAdjusted:
                    DeviceDriver.Trace.TraceEvent(TraceEventType.Information, 0,
                            "Permission already registered for {0}: {1}", this.DeviceDriver, result);
                    return true;
                case Result.NodeNotFound:
                    return false;
                case Result.Ok:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
