namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The kind of settings that a memento file storage holds, beside its FileStorageFileId: each
    /// category of a file id has a storage of its own.
    /// </summary>
    public enum FileStorageCategory
    {
        Config,
        FilterSystem,
    }
}
