/*
 * Declares the classification for the SB 32.24 B model. It passes that display string to the base
 * class, reports one fixed 64-bit model identifier, and supplies the default name for devices of
 * this kind.
 */
using System.Collections.Generic;

using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.SB_32_24.Driver
{
    public sealed class SB_32_24_B_DeviceClassification : PriroraDeviceClassification
    {
        public SB_32_24_B_DeviceClassification() : base("SB 32.24 B")
        {
        }

        private static readonly DanteFacade.Id64 ModelId = new DanteFacade.Id64(new byte[] {
                0x00, 0x00, 0x00, 0x00, 0x00, 0xBB, 0x17, 0x98,
            });

        public override IEnumerable<DanteFacade.Id64> ModelIds
        {
            get
            {
                // The sequence is lazy and yields exactly one identifier, the shared static
                // instance.
                yield return ModelId;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "SB3224-Comp";
            }
        }
    }
}
