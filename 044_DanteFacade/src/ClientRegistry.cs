/*
 * Maps native client handles to their managed Client objects so a native handle can be resolved
 * back to its owner. Every operation locks the dictionary, so register, remove, lookup and
 * snapshot never interleave. A duplicate registration or the removal of an absent key returns
 * false instead of throwing.
 */
using System;
namespace DanteFacade
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using DanteFacade.ConMon;
    internal class ClientRegistry
    {
        private object m_lock;
        private Dictionary<IntPtr, DanteFacade.ConMon.Client> m_instances = new Dictionary<IntPtr, DanteFacade.ConMon.Client>();
        public ClientRegistry()
        {
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Register(IntPtr key, DanteFacade.ConMon.Client value)
        {
            lock (m_instances)
            {
                // Checking first keeps Add from throwing on a duplicate handle, and the client
                // registered first stays in place.
                if (m_instances.ContainsKey(key))
                    return false;
                m_instances.Add(key, value);
            }
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Deregister(IntPtr key)
        {
            lock (m_instances)
            {
                if (!m_instances.ContainsKey(key))
                    return false;
                m_instances.Remove(key);
            }
            return true;
        }
        public Client Get(IntPtr key)
        {
            lock (m_instances)
            {
                // An unknown handle yields null instead of an exception.
                return (m_instances.ContainsKey(key)) ? m_instances[key] : null;
            }
        }
        public Client[] All
        {
            get
            {
                lock (m_instances)
                {
                    // The copy is made under the lock, so callers can iterate the returned array
                    // while other threads register or deregister.
                    var values = m_instances.Values;
                    Client[] instances = new Client[values.Count];
                    var index = 0;
                    foreach (var value in values)
                        instances[index++] = value;
                    return instances;
                }
            }
        }
    }
}
