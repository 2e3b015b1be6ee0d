/*
 * Acts as an abstract cache holding one version list per component, in a dictionary that a
 * subclass supplies with its keys already registered. ProcessReceivedVersions compares an incoming
 * list with the stored one under a per-instance lock. Only when they differ does it trace the new
 * list and replace the stored one. After the lock is released, it raises OnDataChanged. Subclasses
 * use Lock to read the dictionary consistently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace PRIRORA.ViewModel.Versioning
{
    public abstract class ConsoleVersionDataCache : VersionDataCache
    {
        #region Fields (2) 

        private static readonly SeverityTraceSource ms_traceSource = new GuiSeverityTraceSource(
                "ConsoleVersionDataCache",
                SourceLevels.Information);
        /// <summary>
        /// One lock object per cache instance, shared with subclasses through Lock.
        /// </summary>
        private readonly object m_lock = new object();

        #endregion Fields 

        #region Properties (2) 
        // Protected Properties (2) 

        protected abstract Dictionary<VersionedComponent, List<VersionData>> UniqueComponentVersions { get; }

        protected ConsoleVersionDataCache()
        {
        }

        protected object Lock
        {
            get { return m_lock; }
        }

        #endregion Properties 

        #region Methods (2) 
        // Public Methods (1) 

        public void ProcessReceivedVersions(VersionedComponent component, List<VersionData> versions)
        {
            // OnDataChanged fires only when the stored list was replaced, and it runs after the
            // lock has been released.
            if (OnVersionsChanged(component, versions)) OnDataChanged();
        }

        #endregion

        #region Methods (1)
        // Private Methods (1) 

        private bool OnVersionsChanged(VersionedComponent component, List<VersionData> versions)
        {
            // Checked before locking, and it rejects unknown components, so the dictionary never
            // gains keys beyond those the subclass registered.
            if (!UniqueComponentVersions.ContainsKey(component))
                throw new ArgumentException("Unregistered VersionedComponent", "component");

            lock (Lock)
            {
                // An equivalent list returns false, so nothing is traced, replaced or signalled.
                if(CollectionsAreEquivalent(UniqueComponentVersions[component], versions))
                    return false;

                // The Aggregate call builds text such as "{A: 1} {B: 2} " for a list of two
                // entries.
                ms_traceSource.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "{0} Version Data: {1}",
                        component,
                        versions.Aggregate("", (x, y) => x + "{" + y.Name + ": " + y.CurrentVersion + "} "));

                // Stores the caller's list reference itself, replacing the previous list.
                UniqueComponentVersions[component] = versions;
            }
            return true;
        }

        #endregion Methods 
    }
}
