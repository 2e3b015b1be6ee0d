/*
 * Maps native handle pointers to DomainHandler objects in one dictionary. Each member does its
 * dictionary work inside a using scope of a Lock on that dictionary. Lookups return null rather
 * than throwing, and registration refuses duplicates.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Domains;

namespace DanteFacade
{
    /// <summary>
    ///  Thread safe collection of DomainHandler instances.
    /// </summary>
    class DomainHandlerRegistry
    {
        public DomainHandlerRegistry() { }

        public DanteFacade.Domains.DomainHandler[] All
        {
            get
            {
                // Copies the values into a new array while inside the lock scope, so the array the
                // caller gets does not change when entries are registered or removed later.
                using (new Lock(m_instances))
                {
                    var values = m_instances.Values;
                    var retVal = new DanteFacade.Domains.DomainHandler[values.Count];
                    int i = 0;
                    foreach (DanteFacade.Domains.DomainHandler client in values)
                    {
                        retVal[i++] = client;
                    }
                    return retVal;
                }
            }
        }

        public bool Register(IntPtr key, DanteFacade.Domains.DomainHandler value)
        {
            using (new Lock(m_instances))
            {
                // A duplicate key returns false and keeps the existing entry; the new value is not
                // stored.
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
            using (new Lock(m_instances))
            {
                // Returns false when the key is absent, so removing twice is harmless.
                if (!m_instances.ContainsKey(key))
                {
                    return false;
                }

                m_instances.Remove(key);
                return true;
            }
        }

        public DanteFacade.Domains.DomainHandler Get(IntPtr key)
        {
            using (new Lock(m_instances))
            {
                // A missing key gives null instead of the dictionary's exception.
                if (!m_instances.ContainsKey(key))
                {
                    return null;
                }

                return m_instances[key];
            }
        }

        private object m_lock;
        private Dictionary<IntPtr, DanteFacade.Domains.DomainHandler> m_instances = new Dictionary<IntPtr, DanteFacade.Domains.DomainHandler>();
    }
}
