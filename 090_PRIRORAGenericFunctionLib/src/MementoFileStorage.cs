/*
 * Collects the per-function storages that share one memento file, identified by file id and
 * category, and moves their functions' values in and out of a signature-keyed dictionary. Storages
 * register themselves on construction. GetSaveData builds the dictionary from current values, and
 * ApplyLoadDataFromMemento routes each incoming entry to the storage whose function signature
 * matches, building that lookup lazily on first load. A dirty flag guarded by one lock tracks
 * unsaved changes: the first change after a save, load or clear raises NeedToSave, and each of
 * those three operations resets it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public class MementoFileStorage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MementoFileStorage", SourceLevels.Information);
        
        /// <summary>
        /// Storages in registration order; walked for saving and clearing, and the source for the
        /// signature lookup.
        /// </summary>
        private readonly List<MementoFileStorageGenericStorage> m_mementoFileStorageGenericStorages = new List<MementoFileStorageGenericStorage>();
        /// <summary>
        /// Maps a function's signature string to its storage; empty until the first load builds it.
        /// </summary>
        private readonly Dictionary<string, MementoFileStorageGenericStorage> m_mementoFunctionLookup = new Dictionary<string, MementoFileStorageGenericStorage>();
        /// <summary>
        /// Guards the dirty flag and the use of both collections during load, save, clear and flag
        /// changes.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// True from the first change after a save, load or clear until the next of those; gates
        /// NeedToSave so it fires once per dirty period.
        /// </summary>
        private bool m_unsavedDataPresent;
        private FileStorageFileId m_fileId;
        private FileStorageCategory m_category;

        public MementoFileStorage(FileStorageFileId fileId, FileStorageCategory category)
        {
            m_fileId = fileId;
            m_category = category;
        }

        /// <summary>
        /// Called by each storage's constructor and takes no lock; storages added after the first
        /// load are not in the signature lookup, so registration must finish before loading.
        /// </summary>
        public void RegisterMementoFileStorageGenericStorage(MementoFileStorageGenericStorage storage)
        {
            m_mementoFileStorageGenericStorages.Add(storage);
        }

        private void DeployFunction()
        {
            // The lookup is built once, and callers only reach here while it is empty.
            PriroraAssert.Assert(m_mementoFunctionLookup.Count == 0);
            foreach (var storage in m_mementoFileStorageGenericStorages)
            {
                var functionId = storage.GenericFunction.GenericAssignerFunction.Id.SignatureString();
                // Add throws on a duplicate key, and two functions with one signature would make
                // loaded values ambiguous; the assertion reports the offending signature first.
                PriroraAssert.Assert(!m_mementoFunctionLookup.ContainsKey(functionId), "Duplicate function signatures found! (" + functionId + ")");

                m_mementoFunctionLookup.Add(functionId, storage);
            }
        }

        /// <summary>
        /// Marks the file dirty; only the false-to-true transition raises NeedToSave, so three
        /// changes in a row raise it once, and it rises again only after GetSaveData,
        /// ApplyLoadDataFromMemento or ClearData resets the flag.
        /// </summary>
        public void SetUnsavedDataFlag(GenericFunction func)
        {
            var needToSave = false;
            lock (m_lock)
            {
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SetUnsavedDataFlag called by function {0}",
                                                    func.GenericAssignerFunction.Id));
                }

                if (!m_unsavedDataPresent)
                {
                    m_unsavedDataPresent = true;
                    needToSave = true;
                }
            }

            // The event is raised after the lock is released, so handlers run without holding
            // m_lock and other threads are not blocked while they run.
            if (needToSave)
                this.TestNeedToSave();
        }

        private EventHandler m_needToSave;

        public event EventHandler NeedToSave
        {
            // Lock-free subscribe: combines the handler into a snapshot of the delegate and
            // publishes it with CompareExchange, retrying when another thread changed the field
            // between the read and the exchange so no subscription is lost.
            add
            {
                EventHandler needToSaveHandler = m_needToSave;
                EventHandler newNeedToSaveHandler;
                EventHandler capturedNeedToSaveHandler;
                do
                {
                    newNeedToSaveHandler = (EventHandler)Delegate.Combine(needToSaveHandler, value);
                    capturedNeedToSaveHandler = needToSaveHandler;
                    needToSaveHandler = Interlocked.CompareExchange(ref m_needToSave, newNeedToSaveHandler, capturedNeedToSaveHandler);
                } while (needToSaveHandler != capturedNeedToSaveHandler);
            }

            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // subscribed leaves the delegate unchanged.
            remove
            {
                EventHandler needToSaveHandler = m_needToSave;
                EventHandler newNeedToSaveHandler;
                EventHandler capturedNeedToSaveHandler;
                do
                {
                    newNeedToSaveHandler = (EventHandler)Delegate.Remove(needToSaveHandler, value);
                    capturedNeedToSaveHandler = needToSaveHandler;
                    needToSaveHandler = Interlocked.CompareExchange(ref m_needToSave, newNeedToSaveHandler, capturedNeedToSaveHandler);
                } while (needToSaveHandler != capturedNeedToSaveHandler);
            }
        }

        private bool UnsavedDataPresent
        {
            get { lock (m_lock) return m_unsavedDataPresent; }
        }

        /// <summary>
        /// Each key is a function signature and each value goes to the matching storage; keys with
        /// no storage are skipped and reported, e.g. 10 entries with 2 unknown trace as 2/10. The
        /// flag is cleared last because memory now matches the file.
        /// </summary>
        public void ApplyLoadDataFromMemento(Dictionary<string, ValueEventArgs> args)
        {
            lock (m_lock)
            {
                // Builds the signature lookup on the first load, from the storages registered so
                // far.
                if (m_mementoFunctionLookup.Count == 0)
                    this.DeployFunction();

                var list = new List<string>();
                foreach (var pair in args)
                {
                    MementoFileStorageGenericStorage storage;
                    if (m_mementoFunctionLookup.TryGetValue(pair.Key, out storage))
                    {
                        storage.ApplyLoadedMementoValue(pair.Value);
                    }
                    else
                    {
                        list.Add(pair.Key);
                    }
                }

                if (list.Count > 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        string.Format("Could not find the functions for {0}/{1} of the incoming load memento values when applying data to {2} functions.", list.Count, args.Count, m_mementoFunctionLookup.Count)
                    );
                    // Per-signature detail is only built when verbose tracing is on.
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        foreach (var signature in list)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "No function found for incoming load memento data with signature \"" + signature + "\"");
                        }
                    }
                }

                m_unsavedDataPresent = false;
            }
        }

        /// <summary>
        /// Resets every registered function, clear-only ones included, to its InitValue and marks
        /// the data as saved.
        /// </summary>
        public void ClearData()
        {
            lock(m_lock)
            {
                foreach(var gs in m_mementoFileStorageGenericStorages)
                {
                    gs.GenericFunction.SetUngroupedValue(gs.GenericFunction.InitValue, false, FunctionNewValueOrigin.Unknown);
                }
                m_unsavedDataPresent = false;
            }
        }

        /// <summary>
        /// Takes the current ungrouped value of each storage that is not clear-only, keyed by
        /// signature, so clear-only storages never reach the file; Add throws if two saved
        /// functions share a signature. Clearing the flag lets the next change raise NeedToSave
        /// again.
        /// </summary>
        public Dictionary<string, ValueEventArgs> GetSaveData()
        {
            var dictionary = new Dictionary<string, ValueEventArgs>();

            lock (m_lock)
            {
                foreach (MementoFileStorageGenericStorage storage in m_mementoFileStorageGenericStorages)
                {
                    if (!storage.IsClearOnly)
                    {
                        dictionary.Add(storage.GenericFunction.GenericAssignerFunction.Id.SignatureString(), storage.GenericFunction.CurrentUngroupedValue);
                    }
                }
                m_unsavedDataPresent = false;
             }

            return dictionary;
        }

        /// <summary>
        /// Raises NeedToSave with this object as sender; does nothing when there are no
        /// subscribers.
        /// </summary>
        private void TestNeedToSave()
        {
            if (this.m_needToSave != null)
                this.m_needToSave(this, EventArgs.Empty);
        }
    }

}
