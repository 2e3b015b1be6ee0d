/*
 * Identifies the ANI22 device type. The classification registers under "ANI22", reports one fixed
 * eight-byte model id and supplies a default device name.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RenveliaDanteDevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.VelneVio.Driver
{
    public sealed class ANI22_DeviceClassification : RenveliaDeviceClassification
    {
        public ANI22_DeviceClassification()
            : base("ANI22")
        {
        }

        /// <summary>
        /// This id is static, so ModelIds hands out the same object to every caller.
        /// </summary>
        private static readonly Id64 modelId = new Id64(new[] {(byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x14});

        public override IEnumerable<Id64> ModelIds
        {
            // The iterator yields exactly once, so enumerating ModelIds gives a one-element
            // sequence.
            get { yield return modelId; }
        }

        public override string DefaultName
        {
            get { return "Renvelia-ANI22"; }
        }
    }
}
