/*
 * Event data pairing a device index with its classification, as consumed by the container; a None
 * classification there means the device at that index is cleared.
 */
using System;

namespace PRIRORA.IODevice.ClientControl
{
    public class IndexedDeviceClassificationEventArgs : EventArgs
    {
        public IndexedDeviceClassificationEventArgs(PRIRORA.NetworkTypes.IODevice.Classification classification, int index)
        {
            this.classification = classification;
            Index = index;
        }

        private readonly PRIRORA.NetworkTypes.IODevice.Classification classification;
        public readonly Int32 Index;

        public PRIRORA.NetworkTypes.IODevice.Classification Classification => classification;
    }
}
