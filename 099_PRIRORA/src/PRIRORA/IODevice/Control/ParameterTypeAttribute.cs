using System;

namespace PRIRORA.IODevice.Control
{
    /// <summary>
    /// Marks a device parameter class with the type of network parameter it publishes (e.g. 178's
    /// GainDeviceParameter publishes a GainParameter).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ParameterTypeAttribute : Attribute
    {
        public ParameterTypeAttribute(Type parameterType)
        {
            ParameterType = parameterType;
        }

        public Type ParameterType { get; }
    }
}
