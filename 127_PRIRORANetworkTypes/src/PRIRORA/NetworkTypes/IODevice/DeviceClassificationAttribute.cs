using System;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Names the classification of a device driver (or of the devices a handler deals with).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DeviceClassificationAttribute : Attribute
    {
        public DeviceClassificationAttribute(string name, bool isInput = true)
        {
            Classification = new Classification(name, isInput);
        }

        public Classification Classification { get; }
    }
}
