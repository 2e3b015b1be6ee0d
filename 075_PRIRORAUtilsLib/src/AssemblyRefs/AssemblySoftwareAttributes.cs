using System;

namespace PRIRORA.UtilsLib.AssemblyRefs
{
    /// <summary>
    /// Names the software an assembly belongs to (e.g. "Harrier NI" on the audio server).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AssemblySoftwareKeyAttribute : Attribute
    {
        public AssemblySoftwareKeyAttribute(string softwareKey)
        {
            SoftwareKey = softwareKey;
        }

        public string SoftwareKey { get; }
    }

    /// <summary>
    /// Names another program of the installation and the lowest version of it that this assembly needs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AssemblySoftwareVersionRequiredAttribute : Attribute
    {
        public AssemblySoftwareVersionRequiredAttribute(string version, string fileName)
        {
            Version = new Version(version);
            FileName = fileName;
        }

        public Version Version { get; }

        public string FileName { get; }
    }
}
