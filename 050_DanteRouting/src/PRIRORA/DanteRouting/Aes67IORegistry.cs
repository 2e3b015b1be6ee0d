using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice;
using System.Collections.Generic;

namespace PRIRORA.DanteRouting
{
    /// <summary>
    /// Registry of the AES67 audio sources, keyed by address.
    /// </summary>
    public static class Aes67IORegistry
    {
        /// <summary>
        /// A static dictionary with no locking; every caller shares it for the life of the process.
        /// </summary>
        private static readonly Dictionary<Address, Aes67AudioSource> _addressToSource = new Dictionary<Address, Aes67AudioSource>();

        /// <summary>
        /// Given an address will attempt to get the AES67 audio source associated with it.
        /// </summary>
        /// <param name="address">Address of the AES67 source.</param>
        /// <param name="aes67AudioSource">AES67 audio source associated with the give address.</param>
        /// <returns>Whether the AES67 audio source was found for the specified address.</returns>
        public static bool TryGetAes67AudioSource(Address address, out Aes67AudioSource aes67AudioSource)
        {
            return _addressToSource.TryGetValue(address, out aes67AudioSource);
        }

        /// <summary>
        /// Registers the address of an AES source by ocnverting it into an AES67 audio source.
        /// </summary>
        /// <param name="address">Address to register the AES67 audio source against.</param>
        /// <param name="sdpDevice">SDP device.</param>
        public static void Register(Address address, SdpDevice sdpDevice)
        {
            // The stored slot is zero-based while IOIndex is one-based, so IOIndex 1 gives slot 0.
            // Dictionary.Add throws if the address is already registered.
            _addressToSource.Add(address, new Aes67AudioSource(sdpDevice.Guid, (ushort)(address.IOIndex - 1)));
        }

        /// <summary>
        /// Deregisters the AES67 audio source for a specified address.
        /// </summary>
        /// <param name="address">Address to deregister.</param>
        public static void Deregister(Address address)
        {
            // Removing an address that is not registered does nothing.
            _addressToSource.Remove(address);
        }
    }
}
