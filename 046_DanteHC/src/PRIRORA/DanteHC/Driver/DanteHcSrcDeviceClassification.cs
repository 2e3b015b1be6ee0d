/*
 * Singleton classification for the Dante HC SRC device. It has its own display name and default
 * name, and a single model id kept in this class rather than in DanteHcModelIds.
 */
using DanteFacade;
using PRIRORA.DraneNo.IODevice;
using System.Collections.Generic;

namespace PRIRORA.DanteHC.Driver
{
    public sealed class DanteHcSrcDeviceClassification : PriroraDeviceClassification
    {
        /// <summary>
        /// Declared before instance because static initializers run in textual order.
        /// </summary>
        private static readonly Id64 ModelId = new Id64(new byte[] { 0, 0, 0, 0, 0x06, 0x2D, 0x93, 0x31 });
        private static readonly DanteHcSrcDeviceClassification instance = new DanteHcSrcDeviceClassification();

        private DanteHcSrcDeviceClassification() : base("Dante HC SRC")
        {
        }

        public static DanteHcSrcDeviceClassification Instance => instance;

        public override string UserFriendlyName => "System T Dante HC SRC";

        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return ModelId;
            }
        }

        public override string DefaultName => "PRIRORA-SysT-DanteHC-SRC";
    }
}
