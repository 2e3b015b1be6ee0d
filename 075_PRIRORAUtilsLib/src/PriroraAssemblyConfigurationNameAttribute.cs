using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     The build configuration ("Debug", "Release") that an assembly was built in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class PriroraAssemblyConfigurationNameAttribute : Attribute
    {
        public PriroraAssemblyConfigurationNameAttribute(string configurationName)
        {
            ConfigurationName = configurationName;
        }

        public string ConfigurationName { get; }
    }
}
