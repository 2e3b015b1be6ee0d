/*
 * Remembers the last imported file path for each client data type. Each entry is kept in memory
 * and also persisted as its own XML file under the config directory. LoadLastImportedPathData must
 * be called for a type before SetLastImportPathData can store a path for it, because setting only
 * updates types already in the table. Reads return an empty string for unknown or unloaded types.
 * Every public method takes m_lock, and the private helpers are called only while that lock is
 * held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.OfflineConfig;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;


namespace PRIRORA.OfflineConfig.Utils
{
    /// <summary>
    /// Catch all for Offline Configuration Util code that does not rely on Qt or the OCB.
    /// </summary>
    public class OfflineConfigImportNames
    {
        public class Memento : FileSerializableObject<Memento>
        {
            public Memento(ClientDataType   type)
            {
                DataType = type;
                FilePath = "";
            }

            // protected explicitinitialization of objects is not allowed
            public Memento() { }

            public ClientDataType DataType
            {
                get;
                set;
            }

            public string FilePath
            {
                get;
                set;
            }
        }

        public void LoadLastImportedPathData(ClientDataType type)
        {
            lock (m_lock)
            {
                if (!m_ConfigMementos.ContainsKey(type))
                {
                    // Loaded once per type; later calls keep the cached entry even if the file
                    // changes on disk.
                    m_ConfigMementos[type] = TryLoadMemento(type);
                }
            }
        }

        public void SetLastImportPathData(ClientDataType[] clientTypes, string[] filePaths)
        {
            lock (m_lock)
            {
                // Paths are paired with types by index, so filePaths needs at least as many
                // entries as clientTypes.
                for (int i = 0; i < clientTypes.Length; i++)
                {
                    SetLastImportedPath(clientTypes[i], filePaths[i]);
                }
            }
        }

        public List<OfflineConfigCmdData> GetLastImportPathData(IEnumerable<ClientDataType> types)
        {
            lock (m_lock)
            {
                List<OfflineConfigCmdData> result = new List<OfflineConfigCmdData>();
                foreach (ClientDataType type in types)
                {
                    string path = GetLastImportedPath(type);
                    // Produces one result per requested type, in the requested order, with an
                    // empty path when nothing is known.
                    result.Add(new OfflineConfigCmdData { DataType = type, FilePath = path });
                }
                return result;
            }
        }

        private string GetLastImportedPath(ClientDataType type)
        {
            if (m_ConfigMementos.ContainsKey(type))
            {
                if (m_ConfigMementos[type] == null)
                {
                    return "";
                }
                return m_ConfigMementos[type].FilePath;
            }
            return "";
        }

        private void SetLastImportedPath(ClientDataType type, string filePath)
        {
            try
            {
                if (m_ConfigMementos.ContainsKey(type))
                {
                    // A new memento replaces the cached one and is then written to disk. A
                    // serialization failure is only traced, and the in-memory value stays updated.
                    Memento memento = new Memento(type) { FilePath = filePath };
                    m_ConfigMementos[type] = memento;
                    Memento.SerializeViaXmlSerializer(memento, GetFilePath(type));
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, "SetLastImportedPath called with unknown type {0}", type);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, "SetLastImportedPath threw {0}", e);
            }
        }

        private Memento TryLoadMemento(ClientDataType type)
        {
            // Starts from an empty-path memento, so a missing, unreadable or unparsable file still
            // yields a usable entry.
            Memento result = new Memento(type);
            try
            {
                string filePath = GetFilePath(type);
                if (File.Exists(filePath))
                {
                    Memento persistedResult = Memento.DeserializeViaXmlSerializer(filePath);
                    if (persistedResult != null)
                    {
                        result = persistedResult;
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, "TryLoadMemento threw {0}", e);
            }
            return result;
        }

        private string GetFilePath(ClientDataType  type)
        {
            // Example: a type whose name is Foo is stored as OfflineImportPath_Foo.xml in the
            // config file directory.
            return Path.Combine(SystemFilePaths.ConfigFileDir, $"OfflineImportPath_{type.ToString()}.xml");
        }

        # region private
        protected static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("OfflineConfigImportNames", SourceLevels.Warning);

        private readonly object m_lock = new object();

        private readonly Dictionary<ClientDataType, Memento> m_ConfigMementos =
            new Dictionary<ClientDataType, Memento>();
        #endregion private
    }
}
