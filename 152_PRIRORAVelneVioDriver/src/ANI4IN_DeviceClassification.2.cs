/*
 * Describes the ANI4IN device kind. It is a classification registered under the name "ANI4IN" that
 * reports one fixed model identifier and a default display name, and it takes its manufacturer
 * identifier from RenveliaDeviceClassification.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RenveliaDanteDevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice.Skinning;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.VelneVio.Driver
{
    public sealed class ANI4IN_DeviceClassification : RenveliaDeviceClassification
    {
        public ANI4IN_DeviceClassification()
            : base("ANI4IN")
        {
        }

        /// <summary>
        /// Built once and shared by every instance. ModelIds yields only this value, so a device is
        /// matched to this classification by this one identifier.
        /// </summary>
        private static readonly Id64 modelId = new Id64(new[] {(byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0x17});

        public override IEnumerable<Id64> ModelIds
        {
            get { yield return modelId; }
        }

        public override string DefaultName
        {
            get { return "Renvelia-ANI4IN"; }
        }
    }
}
