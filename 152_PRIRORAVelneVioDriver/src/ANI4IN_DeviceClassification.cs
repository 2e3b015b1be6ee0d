/*
 * Identifies the ANI4IN device type. It registers under "ANI4IN", yields one fixed eight-byte
 * model id and reports "Renvelia-ANI4IN" as the default name.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.VelneVio.Driver
{
    public sealed class ANI4IN_DeviceClassification : RenveliaDeviceClassification
    {
        /// <summary>
        /// This id is static, so every enumeration returns the same object.
        /// </summary>
        static readonly Id64 _model4ANI_AXD = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x08 });

        public ANI4IN_DeviceClassification() : base("ANI4IN")
        {
        }

        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return _model4ANI_AXD;
            }
        }

        public override string DefaultName => "Renvelia-ANI4IN";
    }
}
