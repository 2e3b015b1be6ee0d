using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Holds services by type, so that whoever is handed the container can find the services it depends on.
    /// </summary>
    public class Container
    {
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

        /// <summary>
        ///     Registers <paramref name="service"/> as the <typeparamref name="T"/> service, replacing any before it.
        /// </summary>
        public void Register<T>(T service)
        {
            lock (m_services) m_services[typeof(T)] = service;
        }

        /// <summary>
        ///     The service registered as <typeparamref name="T"/>, else one registered under another type that is a
        ///     <typeparamref name="T"/>; default when there is none.
        /// </summary>
        public T Get<T>()
        {
            lock (m_services)
            {
                object service;
                if (m_services.TryGetValue(typeof(T), out service)) return (T)service;
                return m_services.Values.OfType<T>().FirstOrDefault();
            }
        }
    }
}
