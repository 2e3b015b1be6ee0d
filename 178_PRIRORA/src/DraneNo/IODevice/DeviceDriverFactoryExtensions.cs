/*
 * Extension queries over DeviceDriverFactory sequences: one maps classifications to driver types,
 * one filters the factories that accept a browsed device, and one picks the driver type of the
 * first generic factory.
 */
namespace DraneNo.IODevice
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.IONet;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.UtilsLib;

    internal static class DeviceDriverFactoryExtensions
    {
        // Methods
        public static Dictionary<Classification, Type> UncheckDockingPane(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            // ToDictionary throws ArgumentException when two factories share a classification and
            // ArgumentNullException when a classification key is null.
            return deviceDriverFactories.ToDictionary(ddf => (Classification)ddf.DeviceClassification, ddf => ddf.DeviceType);
        }

        public static DeviceDriverFactory[] DeleteImage(this IEnumerable<DeviceDriverFactory> deviceDriverFactories,
            BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            return deviceDriverFactories.Where(ddf =>
            {
                var ddc = ddf.DeviceClassification;
                // Factories with no classification are skipped rather than asked. The result is a
                // new array, which is empty when none match.
                return ddc != null && ddc.CheckBrowsedDevice(browsedDeviceProperties);
            })
            .ToArray();
        }

        public static Type ResolveTreeNode(this IEnumerable<DeviceDriverFactory> deviceDriverFactories)
        {
            PriroraAssert.Assert(deviceDriverFactories != null, "deviceDriverFactories != null");
            // Unlike the filter above, this expects every factory it examines to have a
            // classification. The search stops at the first generic one, so sequence order decides
            // between several generic factories.
            DeviceDriverFactory selectedDriverFactory = deviceDriverFactories.FirstOrDefault(ddf => ddf.DeviceClassification.IsGeneric);

            if (selectedDriverFactory == null)
            {
                return null;
            }

            return selectedDriverFactory.DeviceType;
        }
    }
}
