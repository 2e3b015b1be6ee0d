namespace PatchRouting
{
    /// <summary>
    /// Section names and data version shared by export, import and the serializer registry.
    /// </summary>
    internal static class PatchFileOptions
    {
        public const string
            InformationSection = "Information",
            PatchDataSection = "PatchData";


        private static readonly System.Version currentVersion
            = new System.Version(major: 1, minor: 0, build: 0, revision: 0);
        public static System.Version CurrentVersion
            => currentVersion;
    }
}
