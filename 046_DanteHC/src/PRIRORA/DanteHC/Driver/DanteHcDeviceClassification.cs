/*
 * Singleton classification for the DanteHC device, giving its display name, its default device
 * name and the model ids from DanteHcModelIds. The private constructor keeps Instance as the only
 * object.
 */
using DanteFacade;
using PRIRORA.DraneNo.IODevice;
using System.Collections.Generic;

namespace PRIRORA.DanteHC.Driver
{
    public sealed class DanteHcDeviceClassification : PriroraDeviceClassification
    {
        private static readonly DanteHcDeviceClassification instance = new DanteHcDeviceClassification();

        private DanteHcDeviceClassification() : base("DanteHC")
        {
        }

        public static DanteHcDeviceClassification Instance => instance;

        public override string UserFriendlyName => "System T Dante HC";
        public override IEnumerable<Id64> ModelIds => global::DanteHC.Driver.DanteHcModelIds.All;
        public override string DefaultName => "PRIRORA-SysT-DanteHC";
    }
}
