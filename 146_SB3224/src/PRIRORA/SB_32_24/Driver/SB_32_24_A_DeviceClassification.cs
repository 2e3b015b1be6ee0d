/*
 * Identifies the SB 32.24 device by one fixed 64-bit model id and gives its default name.
 */
using DanteFacade;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.SB_32_24;

namespace PRIRORA.SB_32_24.Driver
{
    public sealed class SB_32_24_A_DeviceClassification : PriroraDeviceClassification
    {
        public SB_32_24_A_DeviceClassification()
            : base("SB 32.24")
        { }

        /// <summary>
        /// Built once and yielded as the sole entry of ModelIds.
        /// </summary>
        private static readonly Id64 ModelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 171, 23, 152 });

        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return ModelId;
            }
        }

        public override string DefaultName => "SB3224-Mn";
    }
}
