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
    public sealed class SB_16_12_A_DeviceClassification : PriroraDeviceClassification 
    {
        /// <summary>
        /// Model ID that identifies this model, built once and shared by all instances.
        /// </summary>
        private static readonly Id64 OwnedSb1612ModelId = new Id64(
            new byte[] {0, 0, 0, 0, 0, 0xab, 0x17, 0x97});

        public SB_16_12_A_DeviceClassification()
            : base("SB 16.12")
        {
        }

        /// <summary>
        /// Yields exactly one ID; a device reporting any other model ID is not matched to this
        /// classification.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                // Get Model Id
                yield return OwnedSb1612ModelId;
            }
        }

        /// <summary>
        /// Default name that sets this model apart from the other classification, which has the
        /// same display name.
        /// </summary>
        public override string DefaultName
        {
            get { return "SB1612-Mn"; }
        }
    }
}
