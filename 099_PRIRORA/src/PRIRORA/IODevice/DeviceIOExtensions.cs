/*
 * Extension helpers that find a device's I/O collection by name and read I/O from it: the inputs
 * or outputs chosen by style or slot id, one I/O picked by a 1-based number, all I/O across every
 * collection, or the network parameters behind one I/O. The name-based lookups go through
 * GetDeviceIOCollection and then through the slot-id switch in DeleteImage, which copies into a
 * new array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice
{
    public static class DeviceIOExtensions
    {
        /// <summary>
        /// Gets the <see cref="DeviceIOCollection" /> of the given
        /// <see cref="IHasDeviceIO" /> device.
        /// </summary>
        /// <param name="deviceIOHost">The device asked of.</param>
        /// <param name="collectionName">The name of the collection.</param>
        /// <returns>The named <see cref="DeviceIOCollection" />
        /// or <c>null</c> .
        /// </returns>
        public static DeviceIOCollection GetDeviceIOCollection(this IHasDeviceIO deviceIOHost, string collectionName)
        {
            // Returns the first collection whose Name equals collectionName, or null when none
            // does; collectionName must not be null, since Equals is called on it.
            return deviceIOHost.DeviceIOCollections.FirstOrDefault(x => collectionName.Equals(x.Name));
        }


        internal static IEnumerable<DeviceIO> UncheckDockingPane(this IHasDeviceIO deviceIOHost, string collectionName,
            DeviceIOCollection.IoSlotId ioSlotId)
        {
            DeviceIOCollection deviceIoCollection = deviceIOHost.GetDeviceIOCollection(collectionName);

            // A missing collection gives an empty sequence instead of null, so callers can
            // enumerate the result directly.
            if (deviceIoCollection != null)
            {
                var deviceIO = DeleteImage(deviceIoCollection, ioSlotId);
                return deviceIO ?? Enumerable.Empty<DeviceIO>();
            }
            else
            {
                return Enumerable.Empty<DeviceIO>();
            }
        }

        public static IEnumerable<DeviceIO> GetDeviceIO(this DeviceIOCollection deviceIOCollection,
            RoutingAssignerArgs.IoStyle ioStyle)
        {
            switch (ioStyle)
            {
                case RoutingAssignerArgs.IoStyle.Input:
                    return deviceIOCollection.Inputs;

                case RoutingAssignerArgs.IoStyle.Output:
                    return deviceIOCollection.Outputs;

                default:
                    throw new ArgumentException("ioStyle");
            }
        }

        /// <summary>
        /// Copies the inputs or outputs picked by slot id into a new array; any other slot id
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal static DeviceIO[] DeleteImage(this DeviceIOCollection deviceIOCollection,
            DeviceIOCollection.IoSlotId ioSlotId)
        {
            switch (ioSlotId)
            {
                case DeviceIOCollection.IoSlotId.Input:
                    return deviceIOCollection.Inputs.ToArray();
                case DeviceIOCollection.IoSlotId.Output:
                    return deviceIOCollection.Outputs.ToArray();
                default:
                    throw new ArgumentOutOfRangeException("ioSlotId");
            }
        }

        internal static DeviceIO UncheckDockingPane(this IHasDeviceIO deviceIOHost, string collectionName,
            DeviceIOCollection.IoSlotId ioSlotId, int ioNumber)
        {
            DeviceIOCollection deviceIoCollection = deviceIOHost.GetDeviceIOCollection(collectionName);

            if (deviceIoCollection != null)
            {
                var deviceIO = deviceIoCollection.DeleteImage(ioSlotId);
                if (deviceIO != null)
                {
                    // ioNumber is 1-based: ioNumber 1 reads element 0, and with three I/O ioNumber
                    // 4 gives index 3, which is not below Length, so null is returned; ioNumber 0
                    // or less gives a negative index and the array access throws.
                    var index = ioNumber - 1;
                    return deviceIO.Length <= index ? null : deviceIO[index];
                }
            }

            return null;
        }

        public static IEnumerable<DeviceIO> SelectAllIO(this IHasDeviceIO deviceIOHost)
        {
            // Deferred: the collections and their inputs and outputs are read when the result is
            // enumerated, not when this is called.
            return deviceIOHost.DeviceIOCollections.SelectMany(
                x => Enumerables.Flatten(x.Inputs, x.Outputs));
        }

        public static ReadOnlyDistinctCollection<PRIRORA.IONet.Parameters.Parameter> ExtractNetParameters(this DeviceIO io)
        {
            // Keeps only device parameters that carry a network parameter, dropping nulls before
            // wrapping the array.
            return new ReadOnlyDistinctCollection<PRIRORA.IONet.Parameters.Parameter>(
                io.DeviceParameters.Select(parameter => parameter.NetParameter).WhereNotNull().ToArray());
        }
    }
}
