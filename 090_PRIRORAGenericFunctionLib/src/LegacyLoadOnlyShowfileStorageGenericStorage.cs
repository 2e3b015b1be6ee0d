/*
 * Showfile storage for the LegacyLoadOnly item type, registered load only: values load from files,
 * and StoreEvent throws.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class LegacyLoadOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage
    {
        public LegacyLoadOnlyShowfileStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction, GenericStorageProjectItemType.LegacyLoadOnly, false, true)
        {
        }
    }
}
