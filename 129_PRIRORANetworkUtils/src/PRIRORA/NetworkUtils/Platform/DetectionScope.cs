namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Which adapter roles a program detects and tracks: all of them, or the LAN adapter only.
    /// </summary>
    public enum DetectionScope
    {
        LocalOnly,
        All,
        // All the machine's physical adapters, as the app manager (019) names the scope.
        Physical = All,
        // Any of the machine's adapters, as the meter data manager (027) names the scope.
        Any = All,
    }
}
