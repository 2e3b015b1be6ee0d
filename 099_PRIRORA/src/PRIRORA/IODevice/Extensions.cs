using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice
{
    public static class Extensions
    {
        #region Extension Methods

        /// <summary>
        /// Determines whether a kind of collection has an even number of elements.  Useful for balanced collections.
        /// </summary>
        /// <typeparam name="T">The type of elements in the collection.</typeparam>
        /// <param name="collection">Any collection that can be counted.</param>
        /// <returns>True if the number of elements is even, false if odd.</returns>
        public static bool CanBePaired<T>(this ICollection<T> collection)
        {
            // An empty collection counts as pairable, since zero is even.
            return (collection.Count % 2 == 0);
        }

        /// <summary>
        /// Returns a dictionary of IO objects for a given list of elements and direction.
        /// </summary>
        public static Dictionary<T, Io> MakeAudioIO<T>(this IEnumerable<T> enumerable,
                                            Slot slot, RoutingAssignerArgs.IoStyle ioStyle)
        {
            // Numbering is ordinal plus FirstIONumber, so three elements get Io numbers 1, 2 and
            // 3, named "1", "2" and "3". Duplicate elements make ToDictionary throw.
            return
                enumerable.Select(
                    (identity, ordinal) =>
                        Tuple.Create(identity,
                            new Io(slot, (ushort) (ordinal + DeviceIOBuilder.FirstIONumber), ioStyle,
                                ((ushort) (ordinal + DeviceIOBuilder.FirstIONumber)).ToString(
                                    CultureInfo.InvariantCulture), Signals.Audio, 1)))
                    .ToDictionary(pair => pair.Item1, pair => pair.Item2);
        }

        public static IEnumerable<Component> MakeAudioComponent(this IEnumerable<Io> ioDomains)
        {
            // Every component gets the same number and name, FirstIONumber, whatever Io it belongs
            // to.
            return ioDomains.Select(io => new Component(io, DeviceIOBuilder.FirstIONumber,
                DeviceIOBuilder.FirstIONumber.ToString(CultureInfo.InvariantCulture), Signals.Audio, 1));
        }

        /// <summary>
        /// Each key in connectedKeys must exist in io, or the indexer throws. Every other key is
        /// set to disconnected, so the list fully decides the final state.
        /// </summary>
        public static void ConfigureIODomainConnections<TKey>(this Dictionary<TKey, Io> io, IList<TKey> connectedKeys)
        {
            // Connect those in the list
            foreach (TKey key in connectedKeys) io[key].IsConnected = true;

            // Disconnect those not in the list
            foreach (TKey key in io.Keys.Except(connectedKeys)) io[key].IsConnected = false;
        }

        public static IEnumerable<DeviceSettings> Settings(this IEnumerable<DeviceDriverBase> deviceDrivers)
        {
            // This is deferred, so Settings is read only when the result is enumerated.
            return deviceDrivers.Select(deviceDriver => deviceDriver.Settings);
        }

        #endregion
    }
}
