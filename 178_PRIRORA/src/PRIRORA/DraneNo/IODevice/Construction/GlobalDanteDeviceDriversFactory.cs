using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

using DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Creates the device drivers immediately after a device is listed in the system.
    /// </summary>
    public sealed class GlobalDanteDeviceDriversFactory : ICreatesDeviceDrivers
    {
        /// <summary>
        /// The registered device driver factories.
        /// </summary>
        private readonly List<DeviceDriverFactory> factories;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalDanteDeviceDriversFactory"/> class.
        /// </summary>
        private GlobalDanteDeviceDriversFactory()
        {
            // The list is the only registry; lookups scan it in registration order, so the first
            // factory registered for a driver type wins.
            factories = new List<DeviceDriverFactory>();
        }

        #endregion Constructor

        #region Singleton

        /// <summary>
        /// The static singleton instance of the <see cref="GlobalDanteDeviceDriversFactory"/> class. For making this class thread safe we are using the
        /// <see href="http://msdn.microsoft.com/en-us/library/bb384474.aspx">Lazy</see> class which coordinates access to the instance.
        /// </summary>
        private static readonly Lazy<GlobalDanteDeviceDriversFactory> instance = new Lazy<GlobalDanteDeviceDriversFactory>(() => new GlobalDanteDeviceDriversFactory());

        /// <summary>
        /// Gets the instance of the GlobalDanteDeviceDriversFactory. This is a singleton class, only one instance is guaranteed.
        /// </summary>
        public static GlobalDanteDeviceDriversFactory Instance
        {
            get
            {
                // Lazy uses thread-safe initialization by default, so concurrent first callers all
                // get the same instance.
                return instance.Value;
            }
        }

        #endregion Singleton

        /// <summary>
        /// Registers a new device driver factory for building device drivers.
        /// </summary>
        /// <param name="deviceDriverFactory">The device driver factory to register.</param>
        public void RegisterDeviceDriverFactory(DeviceDriverFactory deviceDriverFactory)
        {
            // The assert reports the null; execution still continues, so a null would reach the
            // list below.
            PriroraAssert.Assert(deviceDriverFactory != null, "deviceDriverFactory != null");
            // Duplicates are skipped by reference (or the factory's Equals), so registering the
            // same factory twice is harmless.
            if (!factories.Contains(deviceDriverFactory))
            {
                factories.Add(deviceDriverFactory);
            }
        }

        /// <summary>
        /// Registers new device driver factories for building device drivers.
        /// </summary>
        /// <param name="deviceDriverFactories">The device driver factories to register.</param>
        public void RegisterDeviceDriverFactories(params DeviceDriverFactory[] deviceDriverFactories)
        {
            // Each factory goes through the single-item path, so the same duplicate check applies;
            // an empty array registers nothing.
            deviceDriverFactories.ForEach(RegisterDeviceDriverFactory);
        }

        /// <summary>
        /// Evaluates a given query for the device driver factory of a type. Returns a default 
        /// query result if no device driver factory is found.
        /// </summary>
        /// <typeparam name="TResult">Generic return type.</typeparam>
        /// <param name="deviceDriverType">Device driver type of the device driver factory to use.</param>
        /// <param name="query">The query to evaluate.</param>
        /// <param name="defaultResult">The value to return if no device driver factory matches the <paramref name="deviceDriverType"/>.</param>
        /// <returns>The query evaluate result.</returns>
        private TResult EvaluateQuery<TResult>(Type deviceDriverType, Func<DeviceDriverFactory, TResult> query, TResult defaultResult = default(TResult))
        {
            // Only the first factory whose DeviceType matches exactly is used; a factory for a
            // base or derived type does not match.
            var factory = factories.FirstOrDefault(delegate (DeviceDriverFactory deviceDriverFactory) { return deviceDriverFactory.DeviceType == deviceDriverType; });
            if (factory == null)
            {
                // With no matching factory the query is never run, so callers get defaultResult,
                // which is null or false unless they pass otherwise.
                return defaultResult;
            }

            return query(factory);
        }

        #region ICreatesDeviceDrivers

        /// <summary>
        /// Gets the supported classifications.
        /// </summary>
        /// <value>The supported classifications.</value>
        public Dictionary<Classification, Type> SupportedClassifications
        {
            get
            {
                return DeviceDriverFactoryExtensions.UncheckDockingPane(factories);
            }
        }

        /// <summary>
        /// Indicates if a device driver can be created for the provided discovered device, that is, whether no device driver with the same id exists yet.
        /// </summary>
        /// <param name="browsedDeviceProperties">Application properties of the device to check.</param>
        /// <param name="deviceDriverType">Type of device driver that would be created for the provided device.</param>
        /// <returns>True if a device driver can be build with this factory, false otherwise.</returns>
        internal bool CanCreateDeviceDriver(BrowsedDeviceProperties browsedDeviceProperties, Type deviceDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceDriverType != null, "deviceDriverType != null");
            PriroraAssert.Assert(deviceDriverType.IsSubclassOf(typeof(DanteDeviceDriver)), "deviceDriverType.IsSubclassOf(typeof(DanteDeviceDriver))");

            // Returns false when no factory is registered for the type, so an unknown driver type
            // is never creatable.
            return EvaluateQuery(
                deviceDriverType,
                delegate (DeviceDriverFactory deviceDriverFactory)
                {
                    // The id is converted by the factory because a subclass may override the
                    // conversion; comparing raw Dante ids against driver ids would miss existing
                    // drivers.
                    var driverDeviceId = deviceDriverFactory.ConvertDanteDeviceIdToDriverDeviceId(browsedDeviceProperties.DeviceId);
                    // Creation is allowed only when no existing driver already has this driver id.
                    return !DeviceDriverLookup.Instance.GetDeviceDrivers(deviceDriver => deviceDriver.DeviceId == driverDeviceId).Any();
                },
                false);
        }

        /// <summary>
        /// Creates the device driver for a listed an appropriate device driver for the list device.
        /// </summary>
        /// <param name="deviceType">The type of the device driver to create.</param>
        /// <param name="host">The name of the device.</param>
        /// <param name="indexOnHost">The index of the device on the provided host.</param>
        /// <returns>A device driver for the device. Null if no device driver factory for the specified <paramref name="deviceType"/> is registered.</returns>
        DeviceDriverBase ICreatesDeviceDrivers.CreateDeviceDriver(Type deviceType, IHostsDevices host, int indexOnHost)
        {
            return EvaluateQuery(
                deviceType,
                delegate (DeviceDriverFactory deviceDriverFactory)
                {
                    // indexOnHost is cast to ushort without a range check, so values outside
                    // 0..65535 wrap. A factory result that is not a DanteDeviceDriver becomes null
                    // and skips the setup below.
                    var deviceDriver = deviceDriverFactory.CreateDevice(host, (ushort)indexOnHost) as DanteDeviceDriver;
                    if (deviceDriver != null)
                    {
                        // The ConMon host is built before the classification is set; this order is
                        // kept from the shown code.
                        deviceDriver.BuildConMonDeviceHost();
                        deviceDriver.DanteDeviceClassification = deviceDriverFactory.DeviceClassification;
                    }

                    // Null is returned both when the factory yields no Dante driver and when no
                    // factory matches.
                    return deviceDriver;
                });
        }

        /// <summary>
        /// Get the CLASSES that are available (no duplicate).
        /// </summary>
        /// <param name="browsedDeviceProperties">The browsed device properties of the discovered device.</param>
        /// <returns>This is needed so we don't show the user duplicate classes.</returns>
        internal IEnumerable<Type> GetAvailableDeviceTypes(BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // Factories matched to the browsed device come first; if any match, the generic
            // fallback below is never offered.
            var deviceDriverFactories = DeviceDriverFactoryExtensions.DeleteImage(factories, browsedDeviceProperties);
            if (deviceDriverFactories.Length > 0)
            {
                foreach (var deviceDriverFactory in deviceDriverFactories)
                {
                    yield return deviceDriverFactory.DeviceType;
                }
                yield break;
            }

            // With no specific match, only the first registered generic factory is offered, so the
            // caller never sees more than one generic type.
            if (factories.Count(factory => factory.DeviceClassification.IsGeneric) > 0)
            {
                var deviceDriverFactory = factories.First(factory => factory.DeviceClassification.IsGeneric);
                yield return deviceDriverFactory.DeviceType;

                yield break;
            }

            // With neither a match nor a generic factory the sequence is empty.
            yield break;
        }

        #endregion ICreatesDeviceDrivers
    }
}
