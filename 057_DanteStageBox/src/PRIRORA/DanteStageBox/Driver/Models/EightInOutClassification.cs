/*
 * Base classification for the eight in/out model. Derived classes supply only a title, and the
 * sealed ModelIds always yields one fixed Id64 that all of them share.
 */
using System.Collections.Generic;
using DanteFacade;
using DanteStageBox.Driver;
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.DanteStageBox.Driver.Models
{
    public abstract class EightInOutClassification : PriroraDeviceClassification
    {
        protected EightInOutClassification(string title) : base(title) {}

        readonly static Id64 modelId = new Id64(new byte[] {0, 0, 0, 0, 0, 11, 23, 139});   // DMC type 11-23-139

        public sealed override IEnumerable<Id64> ModelIds
        {
            get { yield return modelId; }
        }
    }
}
