namespace AudioEngine
{
    /// <summary>
    /// Holds the shared update-in-progress flag; only change it with Interlocked.
    /// </summary>
    internal class PackageResolver
    {
        public static int captionSet;
    }
}
