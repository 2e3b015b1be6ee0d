namespace KvmCard
{
    /// <summary>
    /// Register addresses run consecutively from 0x0194 up to 0x019F; the named ones give firmware
    /// version, popup delay, load progress and popup enable.
    /// </summary>
    internal class KvmCardRegisters
    {
        /// <summary>Version of the firmware currently running on the card, assigned by the KVM driver</summary>
        public const ushort FirmwareCurrentVersion = 0x0194;
        /// <summary>Number of seconds to leave popup open when firmware updating is complete</summary>
        public const ushort PopupCloseDelay = 0x0199;
        /// <summary>Progress of the current firmware load on the card</summary>
        public const ushort FirmwareLoadProgress = 0x019A;
        /// <summary>Master popup enabled switch</summary>
        public const ushort PopupEnabled = 0x019B;
        /// <summary>
        /// These four registers carry no description in this code.
        /// </summary>
        public const ushort Register412 = 0x019C;
        public const ushort Register413 = 0x019D;
        public const ushort Register414 = 0x019E;
        public const ushort Register415 = 0x019F;
    }
}
