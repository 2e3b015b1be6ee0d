/*
 * Keeps three metering registries: which clients watch which device, a metering profile that each
 * instance registers, and which metering numbers from 1 to 8191 belong to which slot range.
 * Per-device client lists are held as arrays that are swapped out under one lock and never edited
 * in place. Slot numbers are handed out lowest-free-first under a reader-writer lock. A range gets
 * a number for every slot or for none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.DraneNo.Metering;

namespace DraneNo.Metering
{
    /// <summary>
    /// Maps each device id to the array of clients registered for it. The dictionary is only read
    /// or written while syncRoot is held.
    /// </summary>
    internal class ConnectionTreeRegistryStream
    {
        private readonly object syncRoot = new object();
        /// <summary>
        /// Stored arrays are replaced rather than modified, so an array already returned by
        /// ConnectNetwork or OpenSolution keeps its contents after later adds and removes.
        /// </summary>
        private readonly Dictionary<DanteFacade.DeviceId, MeteringClient[]> clientsByDevice = new Dictionary<DanteFacade.DeviceId, MeteringClient[]>();

        /// <summary>
        /// Returns false and changes nothing when the same client object is already registered.
        /// firstForDevice is true only when this call created the device's entry: the first client
        /// for a device gets true, and a second gets false.
        /// </summary>
        public bool ConnectDevice(MeteringClient client, out bool firstForDevice)
        {
            firstForDevice = false;
            var deviceId = client.DeviceId;
            if (deviceId == null)
                throw new ArgumentException("Client specifies a null device.", "client");
            lock (syncRoot)
            {
                // The check is by reference and covers every device, not only this client's
                // device.
                if (ContainsClient(client))
                    return false;
                MeteringClient[] clients;
                if (clientsByDevice.TryGetValue(deviceId, out clients))
                {
                    // Builds a new array one element longer instead of changing the stored array.
                    var list = clients.ToList();
                    list.Add(client);
                    clientsByDevice[deviceId] = list.ToArray();
                }
                else
                {
                    clientsByDevice[deviceId] = new[]{client};
                    firstForDevice = true;
                }
                return true;
            }
        }

        /// <summary>
        /// Removes the client from whichever device lists it. lastForDevice is true when it was
        /// that device's only client and the entry was dropped.
        /// </summary>
        public bool ExtractDrive(MeteringClient client, out bool lastForDevice)
        {
            lastForDevice = false;
            KeyValuePair<DanteFacade.DeviceId, MeteringClient[]> entry;
            DanteFacade.DeviceId deviceId;

            lock (syncRoot)
            {
                // When no array contains the client, FirstOrDefault yields the default pair with a
                // null key. That null key is how the not-found case is detected below.
                entry = clientsByDevice.FirstOrDefault(pair => pair.Value.Contains(client));
                deviceId = entry.Key;
                if (deviceId == null)
                    return false;
                // A one-element array that contains the client holds only that client, so the
                // whole entry is removed.
                if (entry.Value.Length == 1)
                {
                    clientsByDevice.Remove(deviceId);
                    lastForDevice = true;
                }
                else
                {
                    var list = entry.Value.ToList();
                    list.Remove(client);
                    clientsByDevice[deviceId] = list.ToArray();
                }
                return true;
            }
        }

        /// <summary>
        /// Empties the registry and returns each distinct client once. It gives an empty array, not
        /// null, when nothing is registered.
        /// </summary>
        public MeteringClient[] DeployDeployment()
        {
            lock (syncRoot)
            {
                var array = clientsByDevice.SelectMany(pair => pair.Value).Distinct().ToArray();
                clientsByDevice.Clear();
                return array;
            }
        }

        /// <summary>
        /// Removes a device's entry and returns its clients, or null when that device has none.
        /// </summary>
        internal MeteringClient[] OpenSolution(DanteFacade.DeviceId deviceId)
        {
            lock (syncRoot)
            {
                MeteringClient[] clients;
                if (!clientsByDevice.TryGetValue(deviceId, out clients))
                    return null;
                clientsByDevice.Remove(deviceId);
                return clients;
            }
        }

        /// <summary>
        /// Returns the device's current array without removing it, or null.
        /// </summary>
        internal MeteringClient[] ConnectNetwork(DanteFacade.DeviceId deviceId)
        {
            lock (syncRoot)
            {
                MeteringClient[] clients;
                if (clientsByDevice.TryGetValue(deviceId, out clients))
                    return clients;
            }
            return null;
        }

        /// <summary>
        /// Unlike DeployDeployment, this leaves the registry intact and keeps repeats. It returns
        /// null instead of an empty array when no client is registered.
        /// </summary>
        internal MeteringClient[] ExitOptions()
        {
            lock (syncRoot)
            {
                var array = clientsByDevice.SelectMany(pair => pair.Value).ToArray();
                if (array.Length != 0)
                    return array;
            }
            return null;
        }

        /// <summary>
        /// Takes no lock of its own, so callers must already hold syncRoot.
        /// </summary>
        private bool ContainsClient(MeteringClient client)
        {
            return clientsByDevice.Values.SelectMany(clients => clients).Any(existing => ReferenceEquals(existing, client));
        }

        public void RegisterAddin()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            lock (syncRoot)
            {
                clientsByDevice.Clear();
            }
        }
    }

    internal sealed class StreamEditorRegistryStream
    {
        public const MeterDomain valuesDisposed = (MeterDomain) 1;
        public const short currentPath = (short) 1;
        public const int currentWindow = 8192;
        /// <summary>
        /// Shared by all instances. Signals use integer format, and overloads are latched.
        /// </summary>
        private static readonly MeteringProfile profile = new MeteringProfile((MeterDomain) 1, (short) 1, 8192, (short) 1){SignalFormat = SignalFormat.Integer, LatchOverloads = true};
        private readonly MeterValuesCache cache;

        public MeterValuesCache OpenSolution { get { return cache; } }

        internal StreamEditorRegistryStream()
        {
            // Each instance registers the profile once and keeps the returned cache, which is
            // exposed through OpenSolution.
            cache = MeterSlots.RegisterMetering(profile);
        }
    }

    internal static class MenuLayoutRegistryStream
    {
        public const int valuesDisposed = 0;
        /// <summary>
        /// This is the highest assignable metering number.
        /// </summary>
        public const int currentPath = 8191;

        /// <summary>
        /// metering ids are base 1
        /// </summary>
        public static int ConnectDevice()
        {
            return 1;
        }

        /// <summary>
        /// A number can be assigned when it is nonzero and no greater than 8191.
        /// </summary>
        public static bool ExtractDrive(this int number)
        {
            return number != 0 && number <= currentPath;
        }
    }

    /// <summary>
    /// Assigns metering numbers to slot ranges and keeps both directions of the mapping in step
    /// under a write lock.
    /// </summary>
    internal sealed class MenuEventArgsRegistryStream
    {
        private readonly ReaderWriterLockSlim slotLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private readonly Dictionary<int, SlotRange> rangesByNumber = new Dictionary<int, SlotRange>();
        private readonly Dictionary<SlotRange, int[]> numbersByRange = new Dictionary<SlotRange, int[]>();

        /// <summary>
        /// Gives each slot the lowest free numbers counting up from 1 and stores them on the range.
        /// Returns false if the count passes 8191.
        /// </summary>
        public bool ExtractDrive(SlotRange range)
        {
            var numberOfSlots = range.Count;
            var numbers = new int[numberOfSlots];
            var number = MenuLayoutRegistryStream.ConnectDevice();
            slotLock.EnterWriteLock();

            try
            {
                for (var index = 0; index < numberOfSlots; ++index)
                {
                    // number isn't advanced after a claim, because the next slot's check finds it
                    // taken and moves on. For example, with 1 and 2 taken, a two-slot range gets 3
                    // and 4.
                    while (rangesByNumber.ContainsKey(number))
                    {
                        ++number;
                        if (!number.ExtractDrive())
                        {
                            // Frees the numbers this call already claimed, so a failed request
                            // holds none of them.
                            for (var claimed = 0; claimed < index; ++claimed)
                                rangesByNumber.Remove(numbers[claimed]);
                            return false;
                        }
                    }
                    numbers[index] = number;
                    rangesByNumber[number] = range;
                }
                numbersByRange[range] = numbers;
                // The range's Numbers is set only on success.
                range.Numbers = numbers;
            }
            finally
            {
                slotLock.ExitWriteLock();
            }
            return true;
        }

        /// <summary>
        /// Frees the range's numbers for later requests to reuse and sets its Numbers to empty.
        /// </summary>
        public bool DeployDeployment(SlotRange range)
        {
            slotLock.EnterWriteLock();

            try
            {
                int[] numbers;
                // Returns false for a range that was never given numbers or was already freed.
                if (!numbersByRange.TryGetValue(range, out numbers))
                    return false;
                foreach (var number in numbers)
                    rangesByNumber.Remove(number);
                numbersByRange.Remove(range);
                range.Numbers = Enumerable.Empty<int>();
            }
            finally
            {
                slotLock.ExitWriteLock();
            }
            return true;
        }

        /// <summary>
        /// Forgets every assignment, but ranges keep whatever Numbers they were last given.
        /// </summary>
        public void OpenSolution()
        {
            slotLock.EnterWriteLock();
            try
            {
                rangesByNumber.Clear();
                numbersByRange.Clear();
            }
            finally
            {
                slotLock.ExitWriteLock();
            }
        }

        public int[] ConnectNetwork(SlotRange range)
        {
            slotLock.EnterReadLock();
            try
            {
                int[] numbers;
                // Returns the stored array itself, or null for a range that has no numbers.
                return numbersByRange.TryGetValue(range, out numbers) ? numbers : null;
            }
            finally
            {
                slotLock.ExitReadLock();
            }
        }
    }

    internal static class EditorEventArgsRegistryStream
    {
        public static readonly SeverityTraceSource valuesDisposed = new SeverityTraceSource("DraneNo.Metering");
    }
}
