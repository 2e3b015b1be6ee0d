namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// How a redundant component (e.g. a MADI port) is backed up; a component that has not been
    /// configured does not support redundancy.
    /// </summary>
    public enum RedundancyScheme
    {
        /// <summary>The component has no redundancy.</summary>
        NotSupported = 0,

        /// <summary>The hardware switches between the two components of a pair.</summary>
        Switched,

        /// <summary>Both components of a pair carry the same signals.</summary>
        Mirrored,

        /// <summary>Odd and even components form main and backup pairs.</summary>
        OddEven,

        /// <summary>Odd/even pairing that may not be broken up.</summary>
        StrictOddEven,

        /// <summary>A backup component stands in for its main one; its own I/O is withdrawn.</summary>
        Backup
    }
}
