/*
 * A singleton that caches one configuration memento per device id and saves the cache to an XML
 * file. Initialise loads any existing file into the cache and then starts a one-shot timer. On
 * each tick, SaveToFile rebuilds mementos for devices that have config data, keeps the ones whose
 * Equals differs from the cached copy, writes the whole cache if anything changed or an earlier
 * write failed, and re-arms the timer. m_lock guards both the cache and the timer field, so
 * StopSaveTimer can end the cycle. The static known-type set is used for every read and write of
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.DraneNo.IODevice.Snapshotting
{
    public class DanteDeviceConfigurationSnapshotter
    {
        /// <summary>
        /// Lazy with a factory uses thread-safe execution-and-publication mode by default, so the
        /// private constructor runs at most once.
        /// </summary>
        private static readonly Lazy<DanteDeviceConfigurationSnapshotter> m_instance = new Lazy<DanteDeviceConfigurationSnapshotter>(() => new DanteDeviceConfigurationSnapshotter());
        private static readonly TraceSource s_traceSource = new SeverityTraceSource("IODevice.Snapshotting.DanteDeviceConfigurationSnapshotter", SourceLevels.Error);
        /// <summary>
        /// ConfigMemento is always present; AddKnownTypes appends further types, such as derived
        /// memento classes, that the XML serialiser must accept for the Data entries.
        /// </summary>
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type> {typeof (ConfigMemento)};
        static private string s_configFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, "DanteDeviceConfiguration.cfg");
        private Timer m_saveTimer;
        /// <summary>
        /// This is the delay before each save attempt. The timer is one-shot and is re-armed only
        /// after a run finishes, so runs never overlap.
        /// </summary>
        readonly TimeSpan m_saveDuration = TimeSpan.FromSeconds(5);
        readonly object m_lock = new object();
        /// <summary>
        /// This flag is set before a write and cleared only after it succeeds. If CopyOptions
        /// throws, it stays true, and the next tick rewrites the file even when no device changed.
        /// </summary>
        private bool m_writePending;
        readonly Dictionary<string, DanteDeviceConfigurationMemento> m_deviceIdsAndConfigData = new Dictionary<string, DanteDeviceConfigurationMemento>();

        private DanteDeviceConfigurationSnapshotter()
        {
        }

        public static DanteDeviceConfigurationSnapshotter Instance
        {
            get { return m_instance.Value; }
        }

        public static void AddKnownTypes(params Type[] types)
        {
            PriroraAssert.Assert(types!=null);
            PriroraAssert.Assert(PriroraAssert.ForAll(types, type => type!=null));
            lock (s_knownTypes)
            {
                s_knownTypes.AddRange(types);
            }
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                // Returns the shared set itself rather than a copy, and the lock covers only
                // fetching the reference; callers in this class copy it with ToArray.
                return s_knownTypes;
            }
        }

        /// <summary>
        /// Loading comes first so the first tick compares devices against the file contents and
        /// does not rewrite unchanged data.
        /// </summary>
        public void Initialise()
        {
            UpdateReference();
            BeginSaveTimer();
        }

        private void BeginSaveTimer()
        {
            // A second call while a timer exists is ignored, so at most one save timer runs.
            if (m_saveTimer!=null)
            {
                return;
            }
            s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Starting Dante Device Configuration save timer with duration {0}.", m_saveDuration);
            // A due time of 5 seconds with an infinite period fires once; SaveToFile's finally
            // block schedules the next run.
            m_saveTimer = new Timer(SaveToFile, null, m_saveDuration, Timeout.InfiniteTimeSpan);
        }

        public void StopSaveTimer()
        {
            lock (m_lock)
            {
                var saveTimer = m_saveTimer;
                // The field is cleared so BeginSaveTimer can start a new timer and the re-arm in
                // SaveToFile skips the disposed one.
                m_saveTimer = null;
                saveTimer?.Dispose();
            }
        }

        private void SaveToFile(object dummy)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("IONet.Snapshotting.DanteDeviceConfigurationSnapshotter");
                // The file is only rewritten when at least one device's configuration differs from
                // the cached copy, or when the previous write did not complete.
                if (!CopyDeviceConfigurationIntoCollection() && !m_writePending)
                {
                    return;
                }
                m_writePending = true;
                CopyOptions();
                m_writePending = false;
            }
            catch (Exception e)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save Dante Device Configuration to file because {0}", e);
            }
            finally
            {
                lock (m_lock)
                {
                    // Re-arming happens under m_lock, and only while the field is set, so a timer
                    // already cleared by StopSaveTimer is not restarted.
                    m_saveTimer?.Change(m_saveDuration, Timeout.InfiniteTimeSpan);
                }
                ThreadManager.ClearDebugName();
            }
        }

        private bool CopyDeviceConfigurationIntoCollection()
        {
            var changeDetected = false;
            lock (m_lock)
            {
                // Devices without config data are skipped, and cache entries for devices that are
                // no longer listed stay in place and keep being saved.
                foreach (var subHost in DeviceDriverLookup.Instance.AllDevices)
                {
                    if (!subHost.HasConfigData)
                    {
                        continue;
                    }
                    var configData = subHost.BuildConfigData();
                    // Casting to object calls the Equals(object) overload, which derived mementos
                    // override, so fields beyond DataVersion take part in the comparison.
                    if (m_deviceIdsAndConfigData.ContainsKey(subHost.DeviceId) && configData.Equals((object) m_deviceIdsAndConfigData[subHost.DeviceId]))
                    {
                        continue;
                    }
                    m_deviceIdsAndConfigData[subHost.DeviceId] = configData;
                    changeDetected = true;
                }
            }
            return changeDetected;
        }

        private void UpdateReference()
        {
            lock (m_lock)
            {
                // Without a file, the cache keeps whatever it already holds, which is empty after
                // construction.
                if (File.Exists(s_configFilePath))
                {
                    //Load the configuration memento from disk if there is one, put it in the cache.
                    var configMemento = FileSerializableObject<ConfigMemento>.DeserializeViaXmlSerializer(s_configFilePath, GetKnownTypes().ToArray());
                    // The cache is cleared before loading; InsertEntryIntoConfigurationCollection
                    // uses Add, so a device id that appears twice in the file throws.
                    m_deviceIdsAndConfigData.Clear();
                    configMemento.Data.ForEach(InsertEntryIntoConfigurationCollection);
                }
            }
        }

        /// <summary>
        /// Stores one dictionary entry as a plain object, because XmlSerializer cannot serialise a
        /// Dictionary directly.
        /// </summary>
        public class ConfigEntryMemento
        {
            //Used by the XML serialiser plugin
            // ReSharper disable once UnusedMember.Global
            public ConfigEntryMemento()
            {
            }

            public string DeviceId { get; set; }

            public DanteDeviceConfigurationMemento Data { get; set; }
        }

        /// <summary>
        /// This is the file's root object. DataVersion and Data can each be set once, which matches
        /// a single fill by the deserialiser or by CopyOptions.
        /// </summary>
        public class ConfigMemento : FileSerializableObject<ConfigMemento>
        {
            public const int CurrentVersion = 1;

            private int m_dataVersion;
            private ConfigEntryMemento[] m_data;

            // ReSharper disable once UnusedMember.Global, needed for deserialisation.
            internal ConfigMemento()
            {
            }

            /// <summary>
            /// Used by the XML serialiser plugin to configure this class before first use.
            /// </summary>
            public int DataVersion
            {
                get { return m_dataVersion; }
                set
                {
                    PriroraAssert.Assert(m_dataVersion==0, "DataVersion has already been set.");
                    m_dataVersion = value;
                }
            }

            /// <summary>
            /// Used by the XML serialiser plugin to configure this class before first use.
            /// </summary>
            public ConfigEntryMemento[] Data
            {
                get { return m_data; }
                set
                {
                    PriroraAssert.Assert(m_data==null, "Data has already been set.");
                    m_data = value;
                }
            }
        }

        private void CopyOptions()
        {
            lock (m_lock)
            {
                var entries = m_deviceIdsAndConfigData.Select(pair => new ConfigEntryMemento {DeviceId = pair.Key, Data = pair.Value}).ToArray();
                // DataVersion is written as the literal 1, which equals CurrentVersion.
                var memento = new ConfigMemento {DataVersion = 1, Data = entries};
                // The whole cache is written while m_lock is held, so the file matches one
                // consistent state of the dictionary.
                FileSerializableObject<ConfigMemento>.SerializeViaXmlSerializer(memento, s_configFilePath, GetKnownTypes().ToArray());
            }
        }

        public bool TryRetrieveSnapshotDataLookup(string deviceId, out DanteDeviceConfigurationMemento deviceData)
        {
            lock (m_lock)
            {
                // The result is whatever was cached last, either loaded from the file or captured
                // by the most recent tick.
                return m_deviceIdsAndConfigData.TryGetValue(deviceId, out deviceData);
            }
        }

        private void InsertEntryIntoConfigurationCollection(ConfigEntryMemento memento)
        {
            m_deviceIdsAndConfigData.Add(memento.DeviceId, memento.Data);
        }
    }
}
