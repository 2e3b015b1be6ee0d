namespace PRIRORA.TalbeVik
{
    public enum SoftwarePlatform
    {
        Unset,

        Windows,

        WindowsEmbedded,

        MacOS,
    }
}
