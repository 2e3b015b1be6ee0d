using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    // This class accepts changes from the associated GenericFunction and stores them to the GenericStorageProjectItem
    // It DOES NOT worry about fading behviour at all.
    public class ShowfileStorageGenericStorage : StorageGenericStorage
    {
        /// <summary>
        /// Storages register with their project item in one of three roles: clear only, legacy load
        /// only, or normal.
        /// </summary>
        private readonly GenericStorageProjectItem m_storageProjectItem;
        private readonly bool m_clearOnly;
        private readonly bool m_loadOnly;
        private bool m_showfileClearing;

        public ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType)
            :this(genericFunction, storageType, false, false)
        {}

        /// <summary>Stored with the miscellaneous project items (the graphics assigner's, 092, functions).</summary>
        public ShowfileStorageGenericStorage(GenericFunction genericFunction)
            : this(genericFunction, GenericStorageProjectItemType.Misc)
        {}

        protected ShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType, bool clearOnly, bool legacyLoadOnly)
        :base(genericFunction)
        {
            m_clearOnly = clearOnly;
            m_loadOnly = legacyLoadOnly;
            // The dictionary must already exist, otherwise TheItemDictionary is null and this line
            // throws.
            m_storageProjectItem = GenericStorageProjectItemDictionary.TheItemDictionary.FindGenericStorageItem(storageType);
            if (m_storageProjectItem == null)
            {
                throw new System.InvalidOperationException(string.Format("NULL GenericStorageProjectItem for type \"{0}\"! This type needs to be registered during init.", storageType));
            }

            if(this.ClearOnly)
                m_storageProjectItem.RegisterClearOnlyShowfileStorageGenericStorage(this);
            else if (legacyLoadOnly)
            {
                m_storageProjectItem.RegisterLegacyLoadOnlyShowfileStorageGenericStorage(this);
            }
            else
                m_storageProjectItem.RegisterShowfileStorageGenericStorage(this);
        }

        public bool ClearOnly { get { return m_clearOnly; } }
        public bool ShowfileClearing { get { return m_showfileClearing; } private set { m_showfileClearing = value; } }

        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // Legacy load-only values are read but never written back, so a store call is treated
            // as an error.
            if (m_loadOnly)
            {
                throw new System.InvalidOperationException("Calling StoreEvent on a legacy load only item is not allowed.");
            }

            if (!this.ClearOnly)
            {
                m_storageProjectItem.SetUnsavedData(this.GenericFunction, ungroupedVal);
            }
        }

        public void ApplyLoadedShowfileValue(ValueEventArgs loadedValue, bool clearing = false)
        {
            // Equal values are skipped, so the flags are never set for them.
            if (!this.GenericFunction.CurrentUngroupedValue.Equals(loadedValue))
            {
                this.Loading = true;
                // ShowfileClearing lets handlers tell a clear apart from a normal load while
                // SetUngroupedValue runs.
                this.ShowfileClearing = clearing;

                this.GenericFunction.SetUngroupedValue(loadedValue, false, FunctionNewValueOrigin.Unknown);

                // The flags are not reset in a finally block, so an exception from SetUngroupedValue
                // leaves both set.
                this.ShowfileClearing = false;
                this.Loading = false;
            }
        }
    }
}
