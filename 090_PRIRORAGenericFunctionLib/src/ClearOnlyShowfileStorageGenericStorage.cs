namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Exposes an implementation of <see cref="ShowfileStorageGenericStorage"/> that just clears stored values.
    /// </summary>
    public class ClearOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage
    {
        /// <summary>
        /// The two flags are passed to the base constructor and give this class its clear-only
        /// behaviour.
        /// </summary>
        public ClearOnlyShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType) 
            : base(genericFunction, storageType, true, false)
        { }

        /// <summary>Stored with the miscellaneous project items (the graphics assigner's, 092, bus select).</summary>
        public ClearOnlyShowfileStorageGenericStorage(GenericFunction genericFunction)
            : this(genericFunction, GenericStorageProjectItemType.Misc)
        { }
    }
}
