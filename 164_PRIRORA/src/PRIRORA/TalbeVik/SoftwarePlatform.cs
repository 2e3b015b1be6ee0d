namespace PRIRORA.TalbeVik
{
    public enum SoftwarePlatform
    {
        /// <summary>
        /// Unset is 0, so it is the default until a platform is detected.
        /// </summary>
        Unset,

        Windows,

        WindowsEmbedded,

        MacOS,

        // The Pyramix workstation (059 McuMidiSequenceBuilder spaces out its key presses there).
        Pyramix,
    }
}
