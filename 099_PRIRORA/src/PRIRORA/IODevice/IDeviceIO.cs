using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Groups together a generic collection of the inputs and outputs offered by a <see cref="DeviceIO"/>
    /// </summary>
    public abstract class DeviceIOBuilder : DisposableObject
    {
        /// <summary>
        /// The device should delegate to a determined <see cref="DeviceIOBuilder"/> by overriding this function.
        /// </summary>
        /// <param name="ioFamilyProfile"></param>
        /// <returns>The properly constructed device.</returns>
        public abstract DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile);
        

        /// <summary>
        /// Maps the usual start number of eight inputs/outputs to most devices.
        /// </summary>
        public const ushort FirstIONumber = 1;

        /// <summary>
        /// The domain already published at <paramref name="address"/>, so a rebuild reuses it;
        /// else the one <paramref name="create"/> makes (the KVM card proxy's builder, 110).
        /// </summary>
        protected static T UnregisterControl<T>(Address address, Func<T> create) where T : Domain
        {
            return NetManager.Instance.Domains.GetDomain(address) as T ?? create();
        }
    }
}

namespace IODevice
{
    using PRIRORA.IODevice;

    internal abstract class EmptyDeviceIOBuilder : DeviceIOBuilder
    {
        /// <summary>
        /// Always returns a new empty array, never null, so callers can enumerate the result
        /// without checks.
        /// </summary>
        public sealed override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile) => new DeviceIO[0];
    }
}
