using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using PRIRORA.UtilsLib;


namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// TDeviceController must be a reference type, so that a lookup that finds nothing leaves the
    /// out value as null.
    /// </summary>
    public abstract class ConMonMessagingGateway<TDeviceController> : ConMonMessagingGateway where TDeviceController : class
    {
        /// <summary>
        /// Set up new device with the ConMonClient.
        /// </summary>
        /// <param name="conMonClient">Specifying ConMon client.</param>
        protected abstract TDeviceController BuildDeviceController(Client conMonClient);

        /// <summary>
        /// Each child class defines the way to build their own ConMon device.
        /// </summary>
        protected abstract ConMonDevice BuildConMonDevice(DeviceConstructionArguments constructionArguments, TDeviceController deviceController);

        /// <summary>
        /// Invokes BuildDeviceController to store all new device at
        /// m_devicesControllersByConMonClient, query if ConMonClient matches
        /// a controller, if not, create one.
        /// </summary>
        /// <param name="conMonClient"></param>
        /// <returns></returns>
        protected TDeviceController GetOrBuildDevicesController(Client conMonClient)
        {
            // Locks the dictionary itself rather than m_lock, so the lookup and insert are atomic
            // even when this is called without BuildDevice.
            lock (m_devicesControllersByConMonClient)
            {
                TDeviceController deviceController;
                if (!m_devicesControllersByConMonClient.TryGetValue(conMonClient, out deviceController))
                {
                    // The controller is built while the lock is held, so each client gets exactly
                    // one controller. It is never removed when the client's devices are removed.
                    m_devicesControllersByConMonClient[conMonClient] = deviceController = BuildDeviceController(conMonClient);
                }
                return deviceController;
            }
        }


        protected readonly object m_lock = new object();
        protected ConMonMessagingGateway() : base() { }

        /// <summary>
        /// Devices built for the same ConMon client share one device controller.
        /// The dictionary stores clients as keys and the controller for
        /// the devices of that client as values.
        /// </summary>
        protected readonly Dictionary<Client, TDeviceController> m_devicesControllersByConMonClient = new Dictionary<Client, TDeviceController>();

        /// <summary>
        /// GetOrBuildDevicesController to construct deviceController, then
        /// BuildConMonDevice is invoked and the deviceId applied if given.
        /// 
        /// The device is registered, the process of device creation
        /// is traced, and the device returned.
        /// </summary>
        /// <param name="constructionArguments"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        protected ConMonDevice BuildDevice(DeviceConstructionArguments constructionArguments, DeviceId deviceId)
        {
            // Building, applying the id, registering and HandleDeviceBuilt all happen under one
            // lock, so a remove cannot run partway through a build.
            lock (m_lock)
            {
                var controller = GetOrBuildDevicesController(constructionArguments.ConMonClient);
                var conMonDevice = BuildConMonDevice(constructionArguments, controller);
                if (deviceId != null)
                {
                    // Offline devices keep the default DeviceId, and ApplyDeviceId is not called
                    // for them, so no DeviceIdChanged is raised.
                    conMonDevice.ApplyDeviceId(deviceId);
                }

                // A registration failure only reaches the assert. The device is still passed to
                // HandleDeviceBuilt and returned.
                if (!DeviceRegistry.Instance.RegisterDevice(conMonDevice))
                {
                    PriroraAssert.Fail(string.Format("Failed to Register ConMonDevice: {0} {1}", conMonDevice, deviceId));
                }

                HandleDeviceBuilt(conMonDevice);
                TraceEvent(TraceEventType.Information, string.Format("MessagingGateway.BuildDevice({0}): built {1} {2}.", constructionArguments, conMonDevice, deviceId));
                return conMonDevice;
            }
        }

        /// <summary>
        /// Finds the registered devices with the given device ID, deregisters them
        /// and handles the destruction of each of them.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public override bool RemoveDevice(DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);
            ConMonDevice[] conMonDevices;
            // This is only to aquire "conMonDevices". The real removal is performed in one by one basis
            // in following foreach-iteration.
            lock (m_lock)
            {
                // Null entries are filtered out, and a null result is treated the same as an empty
                // one.
                conMonDevices = DeviceRegistry.Instance.GetDevices(deviceId)
                    ?.WhereNotNull().ToArray();
                if (conMonDevices == null || conMonDevices.Any()== false)
                {
                    TraceEvent(TraceEventType.Warning, string.Format("PriroraConMonMessagingGateway.RemoveDevice({0}): failed to find RedNet ConMon device.", deviceId));
                    return false;
                }

                // Every online device with this id is deregistered in a single call. Destruction
                // handlers then run outside the lock for each device captured above.
                if (!DeviceRegistry.Instance.DeregisterAllOnlineDevicesWithId(deviceId))
                {
                    PriroraAssert.Fail(string.Format("Failed to Deregister device: {0}", deviceId));
                }
            }

            foreach (var conMonDevice in conMonDevices)
            {
                HandleDeviceDestroyed(conMonDevice);
                TraceEvent(TraceEventType.Information, string.Format("MessagingGateway.RemoveDevice({0}): removed {1}.", deviceId, conMonDevice));
            }

            return true;
        }

        /// <summary>
        /// Deregisters the device and handles its destruction.
        /// </summary>
        /// <param name="conMonDevice"></param>
        /// <returns></returns>
        public override bool RemoveDevice(ConMonDevice conMonDevice)
        {
            PriroraAssert.Assert(conMonDevice != null);
            lock (m_lock)
            {
                // An assert failure does not stop the method; HandleDeviceDestroyed still runs and
                // the method returns true.
                if (!DeviceRegistry.Instance.DeregisterDevice(conMonDevice))
                {
                    PriroraAssert.Fail(string.Format("Failed to Deregister device: {0}", conMonDevice));
                }
            }

            HandleDeviceDestroyed(conMonDevice);
            TraceEvent(TraceEventType.Information, string.Format("MessagingGateway.RemoveDevice({0}): removed {1}.", conMonDevice, conMonDevice));
            return true;
        }

        /// <summary>
        /// Construct the device with deviceId and constructionArguments that stating
        /// the device name and a ConMon client.
        /// BuildDevice then invoked.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="constructionArguments"></param>
        /// <returns></returns>
        public override ConMonDevice BuildOnlineDevice(DeviceId deviceId, DeviceConstructionArguments constructionArguments)
        {
            PriroraAssert.Assert(deviceId != null);
            PriroraAssert.Assert(constructionArguments != null);
            var device = BuildDevice(constructionArguments, deviceId);

            PriroraAssert.Assert(device != null);

            return device;
        }

        /// <summary>
        /// Build device without specifying device ID.
        /// BuildDevice then invoked.
        /// </summary>
        /// <param name="constructionArguments"></param>
        /// <returns></returns>
        public override ConMonDevice BuildOfflineDevice(DeviceConstructionArguments constructionArguments)
        {
            PriroraAssert.Assert(constructionArguments != null);
            var device = BuildDevice(constructionArguments, null);

            PriroraAssert.Assert(device != null);

            return device;
        }
    }
}
