/*
 * Maps native handle values to Browser objects. Every operation locks the dictionary itself, and
 * All copies the values into a new array inside the lock, so callers can walk the result without
 * holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DanteFacade.Browsing;

namespace DanteFacade
{
    class BrowserRegistry
    {
        private Dictionary<IntPtr, Browser> m_instances = new Dictionary<IntPtr, Browser>();

        /// <summary>
        /// Returns false and keeps the existing entry when the key is already present, so the first
        /// object registered for a handle stays registered.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Register(IntPtr key, Browser value)
        {
            lock (m_instances)
            {
                if (m_instances.ContainsKey(key))
                    return false;
                m_instances.Add(key, value);
            }

            return true;
        }

        /// <summary>
        /// Returns null for a key that was never registered.
        /// </summary>
        public Browser Get(IntPtr key)
        {
            lock (m_instances)
            {
                if (m_instances.ContainsKey(key))
                    return m_instances[key];
            }
            return null;
        }

        public Browser[] All
        {
            get
            {
                Browser[] all;

                // The array is filled while the lock is held, so later Register calls never change
                // an array that has already been returned.
                lock (m_instances)
                {
                    Dictionary<IntPtr, Browser>.ValueCollection instances = m_instances.Values;
                    all = new Browser[instances.Count];
                    int i = 0;
                    foreach (Browser instance in instances)
                    {
                        all[i++] = instance;
                    }
                }

                return all;
            }
        }
    }
}
