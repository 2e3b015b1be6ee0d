#pragma warning disable 1591

namespace PRIRORA.SB_16_12.Driver
{
    using DanteFacade;
    using DraneNo.IODevice;
    using DraneNo.IODevice.Control;
    using System.Collections.Generic;

    /// <summary>
    /// Device Classification for the SB 16.12.
    /// </summary>
    public sealed class SB_16_12_B_DeviceClassification :
        PriroraDeviceClassification
    {
        /// <summary>
        /// The model id is eight bytes, compared against the id the hardware reports in order to
        /// pick this classification.
        /// </summary>
        private static readonly Id64 modelId =
            new Id64(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xbb, 0x17, 0x97 });

        /// <summary>
        /// Initializes a new instance of the <see cref="SB_16_12_B_DeviceClassification"/> class.
        /// DeviceClassification for the SB 16.12.
        /// </summary>
        public SB_16_12_B_DeviceClassification()
            : base("SB 16.12 B")
        {
        }

        /// <summary>
        /// Gets a sequence of all Model IDs supported by this
        /// DeviceClassification.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            // This classification matches exactly one model id.
            get { yield return modelId; }
        }

        /// <summary>
        /// Gets the name to use when creating a new device of this type.
        /// </summary>
        public override string DefaultName
        {
            // Used as the device name when a new device of this type is created. The user can
            // rename it later.
            get { return "SB1612-Comp"; }
        }
    }
}
