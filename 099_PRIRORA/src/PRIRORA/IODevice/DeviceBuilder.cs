using System;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Builds devices and attaches them to the device host.
    /// </summary>
    /// <seealso cref="PRIRORA.IODevice.DeviceDriverBase" />
    /// <seealso cref="PRIRORA.IODevice.IHostsDevices" />
    public class DeviceBuilder : IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBuilder"/> class, associated with a given
        /// <see cref="IHostsDevices"/>.
        /// </summary>
        /// <param name="devicesHost">The I/O Manager that owns and manages I/O cards.</param>
        public DeviceBuilder(IHostsDevices devicesHost)
        {
            PriroraAssert.Assert(devicesHost != null);
            this.devicesHost = devicesHost;
        }

        #endregion // Public Methods

        #region Member Data


        // Class logger
        static readonly SeverityTraceSource Logger =
            new SeverityTraceSource("IODevice.DeviceBuilder",
                SourceLevels.Information);        

        private readonly IHostsDevices devicesHost;
        #endregion 

        #region Data Access

        /// <summary>
        /// Gets the host of devices.
        /// </summary>
        /// <value>The devices host.</value>
        public IHostsDevices DevicesHost
        {
            get { return devicesHost; }
        }

        #endregion

        #region Device Building

        /// <summary>
        /// Builds the device from the given settings, if possible.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="deviceFactoryRegistry">The device factory registry.</param>
        /// <param name="origin">The origin.</param>
        /// <returns>The device built, if successful.</returns>
        /// <exception cref="System.ArgumentException">No known factory produces a device classification of '<paramref name="deviceSettings" />.Classification.'</exception>
        /// <seealso cref="DeviceDriverBase.ApplySettings" />
        public DeviceDriverBase GetOrBuildDevice(DeviceSettings deviceSettings,
                                                    DeviceFactoryRegistry deviceFactoryRegistry, DeviceOrigin origin)
        {
            PriroraAssert.Assert(deviceFactoryRegistry != null);

            // Settings without an index use host index 0.
            var hostIndex = deviceSettings.Index.GetValueOrDefault();

            var factoryAndDeviceType = deviceFactoryRegistry.GetFactoryAndDeviceType(deviceSettings.Classification);

            if (factoryAndDeviceType == null)
            {
                var message = string.Format("No factory associated with classification \"{0}\"",
                    deviceSettings.Classification);
                Logger.TraceEvent(TraceEventType.Error, 0, message);
                // The error is logged before it is thrown, so it appears in the trace even when
                // the caller catches the exception.
                throw new ArgumentException(message, "deviceSettings");
            }

			var device = GetOrBuildDevice(hostIndex, factoryAndDeviceType.Item1, factoryAndDeviceType.Item2, origin);
			if (device == null)
				return null;
            // Settings are applied only after the device is attached. They are applied to an
            // existing device of the same type as well as to a newly built one.
            device.ApplySettings(0, deviceSettings);
            return device;
        }

        /// <summary>
        /// Builds the device from the given factory, if possible.
        /// </summary>
        /// <typeparam name="TDevice">The type of the device.</typeparam>
        /// <param name="factory">The factory, assumed to be able to build the device.</param>
        /// <param name="indexOnHost">The index on host.</param>
        /// <param name="origin">The origin.</param>
        /// <returns>A device built, if possible.</returns>
        public TDevice GetOrBuildDevice<TDevice>(ICreatesDeviceDrivers factory, int indexOnHost, DeviceOrigin origin)
            where TDevice : DeviceDriverBase
        {
            var device = GetOrBuildDevice(indexOnHost, factory, typeof(TDevice), origin);
            if (device == null)
                return default(TDevice);

            var result = device as TDevice;
            // A non-null device of another type returns null in release builds, because `as` fails
            // and only the assert reports it.
            PriroraAssert.Assert(result != null);
            return result;
        }

        /// <summary>
        /// Builds the device from the given factory, if possible.
        /// </summary>
        /// <param name="indexOnHost">The index on host.</param>
        /// <param name="factory">The factory, assumed to be able to build the device.</param>
        /// <param name="deviceType">Type of the device, assumed to be buildable by the factory.</param>
        /// <param name="origin">The origin.</param>
        /// <returns>A device built, if possible.</returns>
        public DeviceDriverBase GetOrBuildDevice(int indexOnHost, ICreatesDeviceDrivers factory, Type deviceType,
                                                    DeviceOrigin origin)
        {
            PriroraAssert.Assert(factory != null, "factory != null");
            PriroraAssert.Assert(deviceType != null, "deviceType != null");

            DeviceDriverBase existingDevice = this.DevicesHost.GetDeviceAtIndex(indexOnHost);

            if (existingDevice != null)
            {
                // Only an exact type match is reused. A derived or base type at the same index
                // leads to a new device being built.
                if (existingDevice.GetType() == deviceType)
                {
                    return existingDevice;
                }

                // A forced device is refused only when the device already there was auto-detected
                // and its net host reports Remote. Every other conflict goes on to build a
                // replacement.
                if (existingDevice.WasAutoDetected && (origin == DeviceOrigin.Forced))
                {
                    var netHost = existingDevice.NetHost;
                    if (netHost != null && netHost.NetStatus == IONet.NetworkStatus.Remote)
                    {
                        Logger.TraceEvent(TraceEventType.Warning ,0,                            
                            "{0} Not forcing device of type \"{1}\" due to conflict with \"{2}\"",
                            this, deviceType, existingDevice );
                        return null;
                    }
                }

                Logger.TraceEvent
                    (TraceEventType.Information, 0, 
                     "{0}: {1} device of type \"{2}\", conflicts with \"{3}\", but proceeding to build",
                        this, origin, deviceType, existingDevice );
            }

            // The existing device is not disposed or detached here. Whether it is replaced is left
            // to DevicesHost.AttachDevice.
            DeviceDriverBase device = this.CreateDevice(factory, deviceType, indexOnHost);

            if (device == null)
            {
                Logger.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "{0}: {1} device of type \"{2}\" on \"{3}\" failed to be built",
                     this,
                     origin,
                     deviceType,
                     this.DevicesHost);
                return null;
            }

            device.BuildSettings();
            // This flag marks a device that a later Forced request may treat as auto-detected.
            device.WasAutoDetected = origin == DeviceOrigin.Detected;

            DeviceDriverBase result = this.AttachDevice(device);
            return result;
        }

        private DeviceDriverBase CreateDevice(ICreatesDeviceDrivers factory, Type deviceType, int indexOnHost)
        {
            PriroraAssert.Assert(factory != null, "factory != null");
            PriroraAssert.Assert(deviceType != null, "deviceType != null");

            // Factory exceptions are logged and turned into null, so a caller sees one failure
            // path, a null return, for every cause.
            try
            {
                DeviceDriverBase device = factory.CreateDeviceDriver(deviceType, this.DevicesHost, indexOnHost);
                if (device == null)
                {
                    Logger.TraceEvent(TraceEventType.Warning, 0,
                        string.Format("\"{0}\" failed to build a device at \"{1}\"", factory, this.DevicesHost));
                }
                return device;
            }
            catch (Exception e)
            {
                string message = string.Format("Failed to build I/O device of type \"{0}\" at {1}.{2} because: {3}",
                                                deviceType, this.DevicesHost, indexOnHost, e.Message);
                Logger.TraceEvent(TraceEventType.Error, 0, "{0} {1}", this, message);
                return null;
            }
        }

        private DeviceDriverBase AttachDevice(DeviceDriverBase device)
        {
            PriroraAssert.Assert(device != null);
            if (!this.DevicesHost.AttachDevice(device))
            {
                string message = string.Format("Failed to attach \"{0}\" to \"{1}\".", device, this.DevicesHost);
                Logger.TraceEvent(TraceEventType.Error, 0, "{0} {1}", this, message);
                // A device that could not be attached is disposed here, so the caller never
                // receives it.
                device.Dispose();
                return null;
            }

            Logger.TraceEvent(TraceEventType.Verbose, 0,
                                     string.Format("Successfully attached \"{0}\".", device));

            return device;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("DeviceBuilder @ {0}", this.DevicesHost);
        }

        #endregion Overrides

        #region Begin IDisposable Members

        /// <summary>
        /// Calls the virtual Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion End IDisposable Members

        #region Protected Methods

        /// <summary>
        /// Releases the resources of the <see cref="DeviceBuilder"/> class.
        /// </summary>
        /// <param name="canDisposeManagedObjects">The can dispose managed objects.</param>
        protected virtual void Dispose(bool canDisposeManagedObjects)
        {

        }

        #endregion
    }
}
