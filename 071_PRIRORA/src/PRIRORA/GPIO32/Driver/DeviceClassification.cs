/*
 * Identifies the GPIO32 device type by passing its name to the base constructor, and exposes one
 * model id and a default display name.
 */
using System.Collections.Generic;

using DanteFacade;

namespace PRIRORA.GPIO32.Driver
{
    public sealed class DeviceClassification : DraneNo.IODevice.PriroraDeviceClassification
    {
        public DeviceClassification() : base("GPIO32")
        {
        }

        private static readonly Id64 Caps1_0 = new Id64(
            new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0xAB, 0x17, 0x9C});

        /// <summary>
        /// The sequence holds exactly one element, Caps1_0.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return Caps1_0;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "PRIRORA-NetIO-SBgpio32";
            }
        }
    }
}
