namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Bit Masks for general status reported by BOOTSTS_REG1
    /// </summary>
    public static class SoftwareStatus
    {
        /// <summary>
        /// These are distinct values, not single-bit flags, and are compared for equality. 0xff
        /// marks an invalid status.
        /// </summary>
        public const byte CoreProgram = 0;
        public const byte DownloadActive = 1;
        public const byte MainProgram = 2;
        public const byte Invalid = 0xff;
    }
}
