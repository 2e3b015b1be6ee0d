/*
 * Event data that carries a Dante device together with its audio source and destination arrays.
 * The arrays are kept as passed, and the getters hand out copies, so changing a returned array
 * does not change the stored one.
 */
using System.Linq;

using PRIRORA.DraneNo.IODevice;
using PRIRORA.DanteRouting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    public class DeviceAudioSourcesAndDestsEventArgs : DanteDeviceEventArgs
    {
        readonly IDanteAudioSource[]   sources;
        readonly IDanteAudioDest[] dests;

        public DeviceAudioSourcesAndDestsEventArgs(DanteDeviceDriver danteDevice, IDanteAudioSource[] sources,
                                                   IDanteAudioDest[] dests) : base(danteDevice)
        {
            this.sources    =   sources;
            this.dests = dests;
        }

        /// <summary>
        /// Each read allocates a new array. If null was passed to the constructor, ToArray throws
        /// here on access.
        /// </summary>
        public IDanteAudioSource[] Sources => sources.ToArray();

        public IDanteAudioDest[] Dests => dests.ToArray();
    }
}
