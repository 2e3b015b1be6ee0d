namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    ///     Represents files store in the Nucleus/PluginController Roaming storage area
    /// </summary>
    public enum FileStorageFileId
    {
        /// <summary>
        ///     Unknown file identifier
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     Nucleus 1 config file
        /// </summary>
        NucleusX = 1,

        /// <summary>
        ///     Plugin Controller config file
        /// </summary>
        PluginController = 2,

        /// <summary>
        ///     PRIRORA_12 config file
        /// </summary>
        Prirora12 = 3,

        /// <summary>
        ///     The main config file: the file of any regularity that registers none of its own
        /// </summary>
        Master = 4,

        /// <summary>
        ///     A config file that no id is defined for: the unknown file
        /// </summary>
        UndefinedConfigFileId = Unknown
    }
}
