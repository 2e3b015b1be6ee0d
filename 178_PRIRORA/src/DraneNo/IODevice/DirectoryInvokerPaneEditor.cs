using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using System.Linq;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Utility methods for IEnumerable objects whose items are DeviceDriverFactory objects,
    /// for the Dante IODevice project.
    /// </summary>
    internal static class DirectoryInvokerPaneEditor
    {
        /// <summary>
        /// Returns a dictionary of device classifications paired with their device types without regard to build details (i.e.
        /// IO channels counts, etc).
        /// </summary>
        public static Dictionary<Classification, Type> ListDomain(
            this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            // PriroraAssert only reports a failed check; a null sequence still throws from the LINQ
            // call below.
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");

            // ToDictionary throws ArgumentException if two factories share a classification, so
            // each classification must appear at most once in the sequence.
            return deviceDriverFactories.ToDictionary<DeviceDriverFactory, Classification, Type>(
                    factory => factory.DeviceClassification,
                    factory => factory.DeviceType);

        }

        /// <summary>
        /// Returns an array of DeviceDriverFactory items that are applicable to the given browsedDeviceProperties.
        /// </summary>
        /// <param name="deviceDriverFactories">IEnumerable of DeviceDriverFactory</param>
        /// <param name="browsedDeviceProperties">The browsed device properties.</param>
        /// <returns>An array of DeviceDriverFactory.  If no items match the given
        /// criteria, then an empty array is returned.</returns>
        public static DeviceDriverFactory[] SplitFunction(
            this IEnumerable<DeviceDriverFactory> deviceDriverFactories, BrowsedDeviceProperties browsedDeviceProperties)
        {
            // The browsed properties sit in a field so that the instance method IsApplicable can
            // be handed straight to Where as the predicate.
            var matcher = new ApplicableFactoryFilter();
            matcher.browsedDeviceProperties = browsedDeviceProperties;
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            PriroraAssert.Assert(matcher.browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // Where reads lazily, so ToArray enumerates the factories once, here, and gives an
            // empty array when none match.
            return deviceDriverFactories
                .Where(matcher.IsApplicable)
                .ToArray();
        }

        /// <summary>
        /// From a list of DeviceDriverFactory, returns the Type for the one with DeviceClassification.IsGeneric true.
        /// </summary>
        public static Type ConnectDevice(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");

            // Only the first generic factory counts; if several report IsGeneric, any later ones
            // are ignored.
            DeviceDriverFactory factory = deviceDriverFactories.FirstOrDefault(
                candidate => candidate.DeviceClassification.IsGeneric);
            // Null means no factory is generic; callers must handle a null Type.
            if (factory == null)
                return null;

            return factory.DeviceType;
        }

        /// <summary>
        /// Selects factories whose classification accepts the browsed device.
        /// </summary>
        private sealed class ApplicableFactoryFilter
        {
            public BrowsedDeviceProperties browsedDeviceProperties;

            internal bool IsApplicable(DeviceDriverFactory factory)
            {
                DanteDeviceClassification classification = factory.DeviceClassification;
                // A factory with no classification never matches, so CheckBrowsedDevice is never
                // called on null.
                return classification != null && classification.CheckBrowsedDevice(browsedDeviceProperties);
            }
        }
    }
}
