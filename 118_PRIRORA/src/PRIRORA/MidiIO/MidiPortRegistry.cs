using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Threading;

namespace PRIRORA.MidiIO
{
    /// <summary>
    ///     Keeps track of all the MidiPortData objects ever created against a unique key for each ('uid')
    /// </summary>
    /// <remarks>
    ///     UIDs must not be reused otherwise it will not be possible to update MidiPortData from different threads
    /// </remarks>
    public sealed class MidiPortRegistry : Singleton<MidiPortRegistry>
    {
        /// <summary>
        /// Static, so UIDs keep increasing across the whole process and are never reused.
        /// </summary>
        private static int m_nextPortUid;


        private readonly Dictionary<int, IMidiPort> m_midiPorts = new Dictionary<int, IMidiPort>();

        /// <summary>
        ///     Create new instance
        /// </summary>
        public MidiPortRegistry()
        {
        }

        /// <summary>
        ///     A helper class, reserves a new port UID
        /// </summary>
        /// <returns></returns>
        public int RequestNewPortUid()
        {
            // The increment is interlocked, so simultaneous callers
            // each receive a distinct UID.
            return Interlocked.Increment(ref m_nextPortUid) - 1;
        }

        /// <summary>
        ///     Adds a port to the dictionary
        /// </summary>
        /// <param name="port"> </param>
        /// <returns>false if the port already exists.</returns>
        public bool Register(IMidiPort port)
        {
            var uid = port.Uid;
            // All dictionary access goes through this lock, so lookups and changes from different
            // threads are serialised.
            lock (m_midiPorts)
            {
                // Duplicate UIDs are rejected rather than replacing the existing port.
                if (m_midiPorts.ContainsKey(uid))
                {
                    return false;
                }

                m_midiPorts.Add(uid, port);
                return true;
            }
        }

        /// <summary>
        ///     Removes a port from the dictionary
        /// </summary>
        /// <param name="uid"></param>
        /// <returns>false if the ID doesn't exist.</returns>
        public bool Deregister(int uid)
        {
            lock (m_midiPorts)
            {
                if (!m_midiPorts.ContainsKey(uid))
                {
                    return false;
                }

                m_midiPorts.Remove(uid);
                return true;
            }
        }

        /// <summary>
        ///     Lookup a port by UID
        /// </summary>
        /// <param name="uid"> </param>
        /// <returns></returns>
        public IMidiPort Lookup(int uid)
        {
            lock (m_midiPorts)
            {
                // Returns null for an unknown UID instead of throwing.
                return m_midiPorts.ContainsKey(uid) ? m_midiPorts[uid] : null;
            }
        }
    }
}
