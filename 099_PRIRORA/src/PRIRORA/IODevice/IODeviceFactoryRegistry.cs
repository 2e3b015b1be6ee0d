/*
 * Process-wide registry, created lazily on first access, of factories that create device drivers,
 * each advertising a map from Classification to driver type. Register adds a factory once and
 * raises SupportedClassificationsChanged. Lookups work on a snapshot copied under the lock, so
 * enumeration never sees the list mid-change. GetFactoryAndDeviceType picks the first registered
 * factory whose map holds the classification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A singleton containing IODevice classes along with their required interface from <see cref="Classification"/>
    /// </summary>
    public class DeviceFactoryRegistry
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource($"{nameof(IODevice)}.{nameof(DeviceFactoryRegistry)}");
        
        //============================================= STATIC INSTANCE ================================================
        
        private static readonly Lazy<DeviceFactoryRegistry> LazyInstance = new Lazy<DeviceFactoryRegistry>(() => new DeviceFactoryRegistry());

        public static DeviceFactoryRegistry Instance => LazyInstance.Value;

        //================================= INSTANCE FIELDS, CONSTRUCTORS, AND PROPERTIES ==============================
       
        /// <summary>
        /// Constructor hidden to ensure singleton.
        /// </summary>
        private DeviceFactoryRegistry()
        {
        }
        
        /// <summary>
        /// The collection returned by this property should be thread-safe.  Preferably immutable.
        /// </summary>
        public IEnumerable<ICreatesDeviceDrivers> Factories
        {
            get
            {
                // Copying under the lock gives callers an array they can enumerate while other
                // threads register.
                lock (m_Factories)
                    return m_Factories.ToArray();
            }
        }

        /// <summary>
        /// A classification offered by two factories appears twice; nothing removes duplicates.
        /// </summary>
        public Classification[] SupportedClassifications =>
            Factories.SelectMany(factory => factory.SupportedClassifications.Keys).ToArray();

        public event EventHandler<ClassificationsValueEventArgs> SupportedClassificationsChanged;
        
        private void OnSupportedClassificationsChanged()
        {
            SupportedClassificationsChanged?.Invoke(this, new ClassificationsValueEventArgs(SupportedClassifications));
        }

        public bool Register(ICreatesDeviceDrivers factory)
        {
            lock (m_Factories)
            {
                // Registering a factory already in the list returns false and raises no event.
                if (m_Factories.Contains(factory))
                {
                    return false;
                }
                m_Factories.Add(factory);
                // The event fires while the lock is still held; a handler reading
                // SupportedClassifications re-enters the same lock on this thread, which Monitor
                // allows.
                OnSupportedClassificationsChanged();
            }

            return true;
        }

        #region From where

        /// <summary>
        /// Factories are tried in registration order, and within a factory the first matching
        /// entry's type is used. For example, if the first factory lacks the classification and the
        /// second maps it to a type, the result pairs the second factory with that type; with no
        /// match it returns null.
        /// </summary>
        public Tuple<ICreatesDeviceDrivers, Type> GetFactoryAndDeviceType(Classification classification)
        {
            // Returns a class capable of the matching classification.
            return Factories.Select(factory => new
                {
                    factory,
                    matches = factory.SupportedClassifications.Where(kvp => kvp.Key.Equals(classification)).Select(kvp => kvp.Value)
                        .ToArray()
                })
                .Where(candidate => candidate.matches.Length > 0)
                .Select(candidate => new Tuple<ICreatesDeviceDrivers, Type>(candidate.factory, candidate.matches[0]))
                .FirstOrDefault();
        }

        #endregion

        private readonly List<ICreatesDeviceDrivers> m_Factories = new List<ICreatesDeviceDrivers>();
    }
}
