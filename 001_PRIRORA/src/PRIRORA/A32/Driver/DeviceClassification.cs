/*
 * Describes the A32 model to the shared classification base: "A32" goes to the base constructor,
 * and the overrides supply one fixed 64-bit model id and the default device name.
 */
using System.Collections.Generic;

using DanteFacade;

using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.A32.Driver
{
    public sealed class DeviceClassification : PriroraDeviceClassification
    {
        public DeviceClassification() : base("A32")
        {
        }

        private static readonly Id64 modelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 171, 23, 154 });

        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return modelId;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "PRIRORA-NetIO-SBa32";
            }
        }
    }
}
