/*
 * Base for device checkers that accept a detected Dante device when its classification equals the
 * one given at construction; each subclass supplies its classification singleton.
 */
using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.DanteHC.Driver
{
    public abstract class HcDeviceChecker : IChecksDetectedDevices
    {
        private readonly DanteDeviceClassification danteDeviceClassification;

        protected HcDeviceChecker(DanteDeviceClassification danteDeviceClassification)
        {
            this.danteDeviceClassification = danteDeviceClassification;
        }

        public bool CheckDevice(DanteDeviceDriver danteDevice)
        {
            // A null danteDevice throws here, and the result depends on the stored
            // classification's Equals.
            return danteDeviceClassification.Equals(danteDevice.Classification);
        }
    }
}
