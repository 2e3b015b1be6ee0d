using System.Collections.Generic;
using DanteFacade;
using PRIRORA.Utils;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.SB_16_12.Driver
{
    /// <summary>
    /// Provides verification information in order to verify that the
    /// correct driver is mounted upon the device.
    /// </summary>    
    public sealed class SB_16_12_B_DeviceClassification : PriroraDeviceClassification 
    {
        public SB_16_12_B_DeviceClassification()
            : base("SB 16.12")
        {
        }

        /// <summary>
        /// Builds a new Id64 on every enumeration; its last byte differs from the other model's ID.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                // Get Model Id
                Id64 ownedSb1612 = new Id64(
                    new byte[] {0, 0, 0, 0, 0, 0xab, 0x17, 0x98});

                yield return ownedSb1612;
            }
        }

        /// <summary>
        /// Default name that tells this model apart from model A, because both pass the same name
        /// to the base.
        /// </summary>
        public override string DefaultName
        {
            get { return "SB1612-Ch"; }
        }
    }
}
