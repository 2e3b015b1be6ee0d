namespace PRIRORA.SyncCard
{
    /// <summary>
    /// EEPROM offsets of the Sync Card settings
    /// </summary>
    public static class EepromOffsets
    {
        /// <summary>
        /// The settings at offsets 0 to 2 hold values of TimecodeGeneratorStandard, MasterMachine
        /// and TimecodeGeneratorReference.
        /// </summary>
        public const byte GenStandard = 0;
        public const byte MasterType = 1;
        public const byte GenReference = 2;

        /// <summary>
        /// The MIDI settings at offsets 0x30 to 0x32 hold values of the three MIDI enums.
        /// </summary>
        public const byte MidiControllerOrDevice = 0x30;
        public const byte MidiTimeCodeEnable = 0x31;
        public const byte MidiFullPosition = 0x32;
    }
}
