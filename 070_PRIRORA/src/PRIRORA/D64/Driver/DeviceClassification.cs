/*
 * Describes the D64 device model to the framework: it registers under the key "D64", reports a
 * single model id and supplies the name new devices get.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.D64.Driver
{
    public sealed class DeviceClassification : PriroraDeviceClassification
    {
        public DeviceClassification() : base("D64")
        {
        }

        /// <summary>
        /// The iterator yields the one shared id, so each enumeration produces exactly one element.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return modelId;
            }
        }

        public override string DefaultName => "PRIRORA-NetIO-SBd64";

        /// <summary>
        /// Static, so every classification instance reports the same id object.
        /// </summary>
        private static readonly Id64 modelId = new Id64(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xab, 0x17, 0x9b });
    }
}
