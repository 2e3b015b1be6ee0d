/*
 * Base for the Renvelia device classifications, which all report the same manufacturer identifier.
 */
using DanteFacade;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.VelneVio.Driver
{
    public abstract class RenveliaDeviceClassification : DanteDeviceClassification
    {
        private static readonly string _manufacturerId = "Renvelia";

        protected RenveliaDeviceClassification(string name) : base(name)
        {
        }

        /// <summary>
        /// Fixed for all subclasses, because ManufacturerId returns the single static value.
        /// </summary>
        public override string ManufacturerId => _manufacturerId;
    }
}
