/*
 * Describes the MP8R to the Dante driver framework: a fixed model name that is also the default
 * name, a manufacturer identifier string, and a single eight-byte Id64 as the only model ID.
 * Mp8rDeviceDriver uses ModelName in its classification attribute, its trace source names and its
 * parameter name prefix.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice;
using DanteFacade;

namespace RedNetStageBox.Driver
{
    internal class Mp8rDeviceClassification : DanteDeviceClassification
    {
        internal const string ModelName = "MP8R";

        private static readonly string ManufacturerIdValue = "Focusrit";

        private static readonly Id64 ModelId = new Id64(new byte[]
        {
            0,
            0,
            0,
            0,
            0,
            0,
            0,
            18
        });
        
        public Mp8rDeviceClassification() : base(ModelName)
        {
        }

        public override string ManufacturerId => ManufacturerIdValue;

        public override IEnumerable<Id64> ModelIds
        {
            get
            {
                yield return ModelId;
            }
        }

        public override string DefaultName => ModelName;
    }
}
