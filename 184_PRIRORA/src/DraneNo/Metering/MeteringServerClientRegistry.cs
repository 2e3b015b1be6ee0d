/*
 * Keeps a lock-guarded map from device id to the array of metering clients attached to that
 * device. Connecting appends a client unless that exact object is already listed under any device,
 * and reports whether the device entry was created. Disconnecting finds the array holding the
 * client and either shrinks it or drops the device entry, reporting when the last client left.
 * Removal methods hand back the removed clients so the caller can release and notify them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.DraneNo.Metering;

namespace DraneNo.Metering
{
    /// <summary>
    /// A thread-safe, self tracking list of MeteringClient objects connected to MeteringServer (as clients).
    /// </summary>
    /// <remarks>
    /// This class does not try to disconnect or inform the clients about anything, it is just a thread-safe repository of information.
    /// </remarks>
    internal class MeteringServerClientRegistry
    {
        private readonly object m_Lock = new object();
        /// <summary>
        /// Arrays are replaced on every change, never edited in place, so an array returned by
        /// TryGetClients or RemoveDevice stays stable while a caller iterates it outside the lock.
        /// </summary>
        private readonly Dictionary<DeviceId, MeteringClient[]> m_Registry = new Dictionary<DeviceId, MeteringClient[]>();

        public bool ConnectClient(MeteringClient client, out bool newClient)
        {
            newClient = false;
            var deviceId = client.DeviceId;
            if (deviceId == null)
            {
                throw new ArgumentException("Client specifies a null device.", nameof(client));
            }

            lock (m_Lock)
            {
                // Compares by reference across every device, so the same object is never listed
                // twice; a distinct but equal client object is still added.
                if (IsConnected(client))
                {
                    return false;
                }

                MeteringClient[] deviceClients;
                if (m_Registry.TryGetValue(deviceId, out deviceClients))
                {
                    // Copies the array, appends and stores a new array; the old array is left
                    // unchanged.
                    var list = deviceClients.ToList();
                    list.Add(client);
                    m_Registry[deviceId] = list.ToArray();
                }
                else
                {
                    m_Registry[deviceId] = new[] { client };
                    // True only when the device had no entry before, so a second client for a
                    // known device leaves it false.
                    newClient = true;
                }

            }

            return true;
        }

        public bool DisconnectClient(MeteringClient client, out bool lastClientForDevice)
        {
            lock (m_Lock)
            {
                lastClientForDevice = false;

                // Uses Contains, which relies on default equality rather than the reference check
                // in IsConnected; when nothing matches, the default pair's Key is compared with
                // null to detect the miss.
                var deviceClientsEntry = m_Registry.FirstOrDefault(pair => pair.Value.Contains(client));
                var deviceId = deviceClientsEntry.Key;
                if (deviceId == null)
                {
                    // The client isn't connected somewhere else, so no need to do anything
                    return false;
                }

                // The matched array contains the client, so length 1 means it is the only one; for
                // example, removing a from [a] drops the key, while removing a from [a, b] leaves
                // [b].
                if (deviceClientsEntry.Value.Length == 1)
                {
                    // it was the only one in there, remove the device entry entirely
                    m_Registry.Remove(deviceId);
                    lastClientForDevice = true;
                }
                else
                {
                    // it wasn't the only one, so just we remove it from the list.
                    var clientsList = deviceClientsEntry.Value.ToList();
                    clientsList.Remove(client);
                    m_Registry[deviceId] = clientsList.ToArray();
                }

            }

            return true;
        }

        public MeteringClient[] RemoveAllClients()
        {
            MeteringClient[] clients;
            lock (m_Lock)
            {
                // Returns an empty array, not null, when nothing was registered, unlike
                // GetClients.
                clients = m_Registry.SelectMany(pair => pair.Value).Distinct().ToArray();
                m_Registry.Clear();
            }
            return clients;
        }

        internal MeteringClient[] RemoveDevice(DeviceId deviceId)
        {
            lock (m_Lock)
            {
                MeteringClient[] deviceClients;
                if (!m_Registry.TryGetValue(deviceId, out deviceClients))
                {
                    // A null result means the device had no entry.
                    return null;
                }

                m_Registry.Remove(deviceId);

                return deviceClients;
            }
        }

        internal MeteringClient[] TryGetClients(DeviceId deviceId)
        {
            lock (m_Lock)
            {
                MeteringClient[] deviceClients;
                if (m_Registry.TryGetValue(deviceId, out deviceClients))
                {
                    return deviceClients;
                }
            }

            return null;
        }

        internal MeteringClient[] GetClients()
        {
            lock (m_Lock)
            {
                var clients = m_Registry.SelectMany(pair => pair.Value).ToArray();
                // An empty registry yields null rather than an empty array, so callers must
                // null-check.
                if (clients.Length != 0)
                {
                    return clients;
                }
            }
            return null;
        }


        /// <summary>
        /// Takes no lock itself and is called only from ConnectClient while m_Lock is held.
        /// </summary>
        private bool IsConnected(MeteringClient client)
        {
            return m_Registry.Values.SelectMany(v => v).Any(c => ReferenceEquals(c, client));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed state is released: the map is cleared without notifying any client.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing == false)
            {
                return;
            }

            lock (m_Lock)
            {
                m_Registry.Clear();
            }
        }
    }
}
