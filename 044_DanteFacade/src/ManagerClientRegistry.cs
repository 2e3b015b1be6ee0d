/*
 * Maps native client pointers to ManagerClient objects in one dictionary, which ManagerClient
 * reaches through its static Instances field. Every member works on the dictionary inside a using
 * scope of a Lock on it. Missing keys give false or null, and a second registration under the same
 * key is refused.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;

namespace DanteFacade
{
    /// <summary>
    ///  Thread safe collection of ManagerClient instances.
    /// </summary>
    class ManagerClientRegistry
    {
        public ManagerClientRegistry() { }

        public bool Register(IntPtr key, DanteFacade.ConMon.ManagerClient value)
        {
            using (new Lock(m_instances))
            {
                // A key already present returns false and leaves the first registered client in
                // place.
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
                // Returns false when the key is absent; ManagerClient teardown ignores this
                // result.
                if (!m_instances.ContainsKey(key))
                {
                    return false;
                }

                m_instances.Remove(key);
                return true;
            }
        }

        public DanteFacade.ConMon.ManagerClient Get(IntPtr key)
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

        public DanteFacade.ConMon.ManagerClient[] All
        {
            get
            {
                // Builds a new array inside the lock scope, so the caller gets a snapshot that
                // later Register or Deregister calls do not change.
                using (new Lock(m_instances))
                {
                    var values = m_instances.Values;
                    var retVal = new DanteFacade.ConMon.ManagerClient[values.Count];
                    int i = 0;
                    foreach (DanteFacade.ConMon.ManagerClient client in values)
                    {
                        retVal[i++] = client;
                    }
                    return retVal;
                }
            }
        }

        private object m_lock;
        private Dictionary<IntPtr, DanteFacade.ConMon.ManagerClient> m_instances = new Dictionary<IntPtr, DanteFacade.ConMon.ManagerClient>();
    }
}
