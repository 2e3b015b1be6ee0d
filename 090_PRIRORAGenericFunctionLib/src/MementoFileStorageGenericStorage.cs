/*
 * Connects a generic function to a shared memento file: each storage gets the MementoFileStorage
 * for its file id and category from a static provider and registers with it. Changes only mark
 * that file dirty; values are read back at save time and pushed in by ApplyLoadedMementoValue at
 * load. The clear-only subclass is reset on clear but never saved or loaded.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public class ClearOnlyMementoFileStorageGenericStorage : MementoFileStorageGenericStorage
    {
        public ClearOnlyMementoFileStorageGenericStorage(GenericFunction genericFunction, AssignerRegularity regularity, FileStorageCategory category)
            :base(genericFunction, regularity, category, true)
        {
        }
    }

    // This class supports the low level storage of function data to a secondary file.
    //
    public class MementoFileStorageGenericStorage : StorageGenericStorage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MementoFileStorageGenericStorage", SourceLevels.Warning);

        /// <summary>
        /// Set once through SetMementoFileStorageProvider; constructors dereference it, so it must
        /// be set before any storage is created.
        /// </summary>
        private static IMementoFileStorageProvider s_mementoFileStorageProvider;
        private readonly MementoFileStorage         m_mementoFileStorage;
        private readonly bool                       m_clearOnly;

        public bool IsClearOnly
        {
            get { return m_clearOnly; }
        }

        /// <summary>
        /// Picks the default file id for the regularity, then defers to the file-id constructor.
        /// </summary>
        public MementoFileStorageGenericStorage(GenericFunction genericFunction, AssignerRegularity regularity, FileStorageCategory category, bool clearOnly = false)
            :this(genericFunction, GenericStorageLib.MementoFileStorageFileIdMap.GetDefaultFileIdForRegularity(regularity), category, clearOnly)
        {}

        public MementoFileStorageGenericStorage(GenericFunction genericFunction, FileStorageFileId fileId, FileStorageCategory category, bool clearOnly = false)
        :base(genericFunction)
        {
            m_mementoFileStorage = s_mementoFileStorageProvider.GetMementoFileStorage(fileId, category);
            m_mementoFileStorage.RegisterMementoFileStorageGenericStorage(this);
            m_clearOnly = clearOnly;
        }

        /// <summary>
        /// Only flags the file as dirty; the value itself is read from the function later by
        /// GetSaveData, so ungroupedVal is not used here.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            if(!this.IsClearOnly)
            {
                m_mementoFileStorage.SetUnsavedDataFlag(this.GenericFunction);
            }
        }

        /// <summary>
        /// Skips clear-only storages and values equal to the current one; an exception from setting
        /// the value is traced and swallowed, so the caller's load loop continues, and finally
        /// resets Loading.
        /// </summary>
        public void ApplyLoadedMementoValue(ValueEventArgs loadedValue)
        {
            if(this.IsClearOnly) return;

            try
            {
                if (!this.GenericFunction.CurrentUngroupedValue.Equals(loadedValue))
                {
                    // Loading stays set during SetUngroupedValue so the resulting change can be
                    // recognised as a load rather than a user edit.
                    this.Loading = true;
                    this.GenericFunction.SetUngroupedValue(loadedValue, false, FunctionNewValueOrigin.Unknown);
                }
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                0,
                                string.Format("ApplyLoadedMementoValue threw on {0}: {1}",
                                    this.GenericFunction.GenericAssignerFunction.Id,  exception)
                    );
            }
            finally
            {
                if(this.Loading) this.Loading = false;
            }
        }

        public static void SetMementoFileStorageProvider(IMementoFileStorageProvider storageProvider)
        {
            PriroraAssert.Assert(s_mementoFileStorageProvider == null, "IMementoFileStorageProvider can only be set once.");

            s_mementoFileStorageProvider = storageProvider;
        }
    }
}
