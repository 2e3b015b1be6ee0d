namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Unset is the default 0. Unknown is a separate value from Unset.
    /// </summary>
    public enum MacOsVersion
    {
        Unset,

        Unknown,

        HighSierra,

        Mojave,

        Catalina,

        BigSur,

        Monterey,
    }
}
