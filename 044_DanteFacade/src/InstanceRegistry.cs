/*
 * Maps native device handles to Device objects, and each operation locks the dictionary itself.
 * Register refuses a key that is already present and returns false without replacing the entry.
 * Deregister returns false for an unknown key, and Get returns null for one. All copies the values
 * into a new array, so callers can iterate it while other threads register or deregister.
 */
namespace DanteFacade
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    
    
    internal class InstanceRegistry
    {
        
        private object m_lock;
        
        private Dictionary<IntPtr, Browsing.Device> m_instances;
        
        public InstanceRegistry()
        {
            this.m_instances = new System.Collections.Generic.Dictionary<IntPtr, Browsing.Device>();
        }
        
        public Browsing.Device Get(IntPtr key)
        {
            lock (this.m_instances)
            {
                if ((this.m_instances.ContainsKey(key) == false))
                {
                    return null;
                }
                return this.m_instances[key];
            }
        }
        
        public Browsing.Device[] All
        {
            get
            {
                lock (this.m_instances)
                {
                    System.Collections.Generic.Dictionary<IntPtr, Browsing.Device>.ValueCollection values = this.m_instances.Values;
                    // The array is sized from Count inside the same lock as the loop, so the loop
                    // fills it exactly.
                    Browsing.Device[] result = new Browsing.Device[values.Count];
                    int i = 0;
                    foreach (Browsing.Device a in values)
                    {
                        result[i] = a;
                        i = (i + 1);
                    }
                    return result;
                }
            }
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Register(IntPtr key, Browsing.Device value)
        {
            lock (this.m_instances)
            {
                if ((this.m_instances.ContainsKey(key) == true))
                {
                    return false;
                }
                this.m_instances.Add(key, value);
                return true;
            }
        }
        
        /// <summary>
        /// Device.Invalidate throws when this returns false, so the result must truly reflect
        /// whether the key was present.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Deregister(IntPtr key)
        {
            lock (this.m_instances)
            {
                if ((this.m_instances.ContainsKey(key) == false))
                {
                    return false;
                }
                this.m_instances.Remove(key);
                return true;
            }
        }
    }
}
