using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform.Composition;

namespace BroadcastAudioServer
{
    /// <summary>
    /// One part of the audio server's IO configuration in the project (e.g. <see cref="BlacklightProjectItem"/>): the
    /// parts exported as <see cref="ProjectItem"/> are saved and loaded together as the project item "IO Configuration"
    /// (<see cref="IoConfigurationProjectItem"/>), each by its own memento and version.
    /// </summary>
    public abstract class ProjectItem
    {
        protected static readonly SeverityTraceSource Trace = new SeverityTraceSource("IoConfigurationProjectItem", SourceLevels.Information);

        [Import]
        private GlobalController.Importer globalControllers;

        protected abstract int CurrentMajorVersion { get; }

        protected abstract int CurrentMinorVersion { get; }

        /// <summary>The type of the part's memento (a known type of the project's serializer).</summary>
        public abstract Type ProjectMementoType { get; }

        /// <summary>Whether the current thread is applying a memento to the part (a change then comes from a load).</summary>
        public abstract bool IsOnMementoApplyingThread { get; }

        protected abstract ProjectMemento BuildMemento();

        protected abstract void ApplyMemento(ProjectMemento projectMemento);

        /// <summary>The server's global IO controller of the given type (one of the composed global controllers).</summary>
        protected T GetController<T>() where T : GlobalController
        {
            return globalControllers.Components.OfType<T>().Single();
        }

        internal IoConfigurationEntry Save()
        {
            return new IoConfigurationEntry { Memento = BuildMemento(), MajorVersion = CurrentMajorVersion, MinorVersion = CurrentMinorVersion };
        }

        /// <summary>Applies the entry saved for this part; one of a later major version than the part's is not applied.</summary>
        internal void Load(IoConfigurationEntry entry)
        {
            if (entry.MajorVersion > CurrentMajorVersion)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "{0}: project data version {1}.{2} is later than {3}.{4}; not loaded.",
                                 GetType().Name, entry.MajorVersion, entry.MinorVersion, CurrentMajorVersion, CurrentMinorVersion);
                return;
            }
            ApplyMemento(entry.Memento);
        }
    }

    /// <summary>A part's memento in the IO configuration, with the version of the part that saved it.</summary>
    [DataContract]
    public sealed class IoConfigurationEntry
    {
        [DataMember]
        public ProjectMemento Memento { get; set; }

        [DataMember]
        public int MajorVersion { get; set; }

        [DataMember]
        public int MinorVersion { get; set; }
    }

    /// <summary>The IO configuration's memento: one entry for each of its parts.</summary>
    [DataContract]
    public sealed class IoConfigurationMemento : ProjectMemento
    {
        [DataMember]
        public IoConfigurationEntry[] Entries { get; set; }
    }

    /// <summary>
    /// The project item "IO Configuration" (loaded in the place <see cref="BroadcastAudioServerClientInit.LoadOrderList"/> gives it): the
    /// <see cref="ProjectItem"/> parts composed with the server's bootstrap components. It has unsaved data while its parts'
    /// mementos differ from those last saved or loaded.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class IoConfigurationProjectItem : ServerBootstrapComponent, IProjectItem
    {
        private readonly ProjectItem[] items;
        private readonly DataContractSerializer serializer;
        private readonly object syncRoot = new object();
        private string lastSavedOrLoaded;

        [ImportingConstructor]
        private IoConfigurationProjectItem([ImportMany] IEnumerable<ProjectItem> items)
        {
            this.items = items.ToArray();
            var knownTypes = new List<Type> { typeof(IoConfigurationMemento), typeof(IoConfigurationEntry) };
            knownTypes.AddRange(this.items.Select(item => item.ProjectMementoType));
            serializer = new DataContractSerializer(typeof(IoConfigurationMemento), knownTypes);

            Client client = PRIRORA.ProjectLib.Project.Instance.Client;
            client.AddProjectItem(this);
            client.AddDataContractLz4Serialization(this, knownTypes);
            lastSavedOrLoaded = Serialise(BuildMemento());
        }

        public string Name() => "IO Configuration";

        public string FileName() => "IoConfiguration";

        public int DataMajorVersion() => 1;

        public int DataMinorVersion() => 0;

        public bool CheckValidDataVersion(int major) => major <= 1;

        public void Load(ProjectItemMemento itemMemento)
        {
            var memento = itemMemento?.Memento as IoConfigurationMemento;
            lock (syncRoot)
            {
                foreach (ProjectItem item in items)
                {
                    IoConfigurationEntry entry = memento?.Entries?.FirstOrDefault(e => e.Memento != null && e.Memento.GetType() == item.ProjectMementoType);
                    if (entry != null)
                    {
                        item.Load(entry);
                    }
                }
                lastSavedOrLoaded = Serialise(BuildMemento());
            }
        }

        public void WaitForLoadCompletion()
        {
        }

        public void Save(out ProjectItemMemento itemMemento)
        {
            lock (syncRoot)
            {
                IoConfigurationMemento memento = BuildMemento();
                string saved = Serialise(memento);
                itemMemento = new ProjectItemMemento(memento, Name(), FileName(), DataMajorVersion(), DataMinorVersion(), saved != lastSavedOrLoaded);
                lastSavedOrLoaded = saved;
            }
        }

        public void ClearUnsavedDataFlag()
        {
            lock (syncRoot)
            {
                lastSavedOrLoaded = Serialise(BuildMemento());
            }
        }

        public bool UnsavedData()
        {
            lock (syncRoot)
            {
                return Serialise(BuildMemento()) != lastSavedOrLoaded;
            }
        }

        /// <summary>The parts keep what they hold: a project clear does not reset the hardware's configuration.</summary>
        public void Clear()
        {
        }

        public void SafeShutdown()
        {
        }

        public void WaitForSafeShutdownCompletion()
        {
        }

        private IoConfigurationMemento BuildMemento()
        {
            return new IoConfigurationMemento { Entries = items.Select(item => item.Save()).ToArray() };
        }

        private string Serialise(IoConfigurationMemento memento)
        {
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    serializer.WriteObject(writer, memento);
                }
                return text.ToString();
            }
        }
    }
}
