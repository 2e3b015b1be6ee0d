/*
 * Keeps one ConnectionInfoMemento in memory, backed by an XML file named after saveName in
 * SystemFilePaths.ConfigFileDir. The getters return string.Empty while no memento is held. A
 * memento is obtained from LoadConnectionMemento, which IsSavedMementoValid also calls lazily, or
 * set with SaveAdapterMemento. Saving always replaces the in-memory copy and writes the file only
 * on request, and load and save failures are logged rather than thrown.
 */
using System;
using System.IO;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class SavedAdapter
    {
        private readonly SeverityTraceSource m_trace;
        private readonly string m_adapterSaveFilePath;
        private ConnectionInfoMemento m_savedMemento;

        public SavedAdapter(SeverityTraceSource trace, string saveName)
        {
            m_trace = trace;
            m_adapterSaveFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, saveName + ".xml");
        }

        public string GetAdapterUniqueIdentifier()
        {
            if (ReferenceEquals(m_savedMemento, null))
                return string.Empty;
            return m_savedMemento.UniqueIdentifier;
        }

        public string GetAdapterConnectionName()
        {
            if (ReferenceEquals(m_savedMemento, null))
                return string.Empty;
            return m_savedMemento.ConnectionName;
        }

        public string GetAdapterGuidStr()
        {
            if (ReferenceEquals(m_savedMemento, null))
                return string.Empty;
            return m_savedMemento.GuidStr;
        }

        public bool IsSavedMementoValid()
        {
            // A cached memento short-circuits the disk read; otherwise the file is loaded now.
            return !ReferenceEquals(m_savedMemento, null) || LoadConnectionMemento();
        }

        /// <summary>
        /// Attempt to load the adapter supplied when instance was created from disk.
        /// </summary>
        /// <returns>Returns true if loading the adapter supplied from disk succeeded, otherwise return false.</returns>
        public bool LoadConnectionMemento()
        {
            try
            {
                // A missing file leaves any earlier memento in place, so the result can still be
                // true.
                if (File.Exists(m_adapterSaveFilePath))
                {
                    m_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "ConnectionInfoMemento: loading file path \"" + m_adapterSaveFilePath + "\"");
                    m_savedMemento =
                        ConnectionInfoMemento.DeserializeViaXmlSerializer(m_adapterSaveFilePath,
                            null);
                }
                else
                {
                    m_trace.TraceEvent(TraceEventType.Warning, 0,
                        "ConnectionInfoMemento: the file path \"" + m_adapterSaveFilePath + "\" was not found");
                }

                return !ReferenceEquals(m_savedMemento, null);
            }
            catch (Exception exc)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0,
                    "ConnectionInfoMemento: failed to load from file {0}", exc);

                // A failed read also keeps the previous memento, yet false is returned.
                return false;
            }
        }

        /// <summary>
        /// Attempt to save the adapter supplied to disk, and update the saved adapter member.
        /// </summary>
        /// <param name="newAdapterMemento">The adapter to save.</param>    
        /// <param name="saveAdaptersOnDisk">Whether the adapter is also written to disk.</param>
        public void SaveAdapterMemento(ConnectionInfoMemento newAdapterMemento, bool saveAdaptersOnDisk)
        {
            var previousMemento = m_savedMemento;
            // The in-memory memento is replaced before the disk check, so the getters see the new
            // values even when nothing is written or the write fails.
            m_savedMemento = newAdapterMemento;

            if (!saveAdaptersOnDisk)
                return;

            try
            {
                // Because Equals ignores ConnectionName, a memento that differs from the previous
                // one only in its name is kept in memory but not written to disk.
                if (!ReferenceEquals(previousMemento, null) && previousMemento.Equals(newAdapterMemento))
                    return;
                FileSerializableObject<ConnectionInfoMemento>.SerializeViaXmlSerializer(
                    newAdapterMemento, m_adapterSaveFilePath, null);
                m_trace.TraceEvent(TraceEventType.Verbose, 0, 
                    "SaveAdapterMemento: saving connection info memento to file {0}", m_adapterSaveFilePath);

            }
            catch (Exception exc)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, 
                    "SaveAdapterMemento: failed to save {0}", exc);
            }
        }
    }
}
