/*
 * Keeps a map from native handle to Devices object. Every access locks on the dictionary itself,
 * so registration on one thread and enumeration on another don't interleave. Register and
 * Deregister report through their bool result whether the map changed.
 */
using System;
using System.Collections.Generic;

namespace DanteFacade
{
    internal class DeviceRegistry
    {
        public Routing.Devices[] All
        {
            get
            {
                lock (m_instances)
                {
                    Dictionary<IntPtr, Routing.Devices>.ValueCollection values = m_instances.Values;

                    // Values are copied into a fresh array inside the lock, so callers can iterate
                    // the snapshot after release while other threads register or deregister.
                    Routing.Devices[] all = new Routing.Devices[values.Count];

                    int nIndex = 0;

                    foreach (Routing.Devices value in values)
                    {
                        all[nIndex] = value;

                        ++nIndex;
                    }

                    return all;

                }
            }
        }

        public bool Register(IntPtr key, Routing.Devices value)
        {
            lock (m_instances)
            {
                // A duplicate key returns false and leaves the existing entry in place.
                if (m_instances.ContainsKey(key))
                {
                    return false;
                }

                m_instances.Add(key, value);

                return true;
            }
        }

        public bool Deregister(IntPtr key)
        {
            lock (m_instances)
            {
                if (!m_instances.ContainsKey(key))
                {
                    return false;
                }

                m_instances.Remove(key);

                return true;
            }
        }
        

        // Device instances.
        private Dictionary<IntPtr, Routing.Devices> m_instances = new Dictionary<IntPtr, Routing.Devices>();

        private object m_lock;
    }
}
