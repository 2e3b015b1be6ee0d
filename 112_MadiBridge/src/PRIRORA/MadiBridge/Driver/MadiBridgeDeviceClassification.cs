/*
 * Classifies a device as a MADI Bridge by its model id, names it "MADI Bridge" and gives new
 * devices a default name. ModelIds yields exactly one identifier, built once from a fixed
 * eight-byte value.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.MadiBridge.Driver {
    public sealed class MadiBridgeDeviceClassification : PriroraDeviceClassification {
        public MadiBridgeDeviceClassification()
            : base("MADI Bridge") { }

        private static readonly Id64 ModelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 11, 23, 136 });

        public override IEnumerable<Id64> ModelIds {
            get {
                yield return ModelId;
            }
        }

        public override string DefaultName {
            get {
                return "PRIRORA-MADI-Bridge";
            }
        }
    }
}
