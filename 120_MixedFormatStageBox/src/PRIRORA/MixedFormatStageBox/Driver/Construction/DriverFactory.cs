/*
 * Base for driver factories that fixes the device classification at construction and reports the
 * generic driver type as DeviceType, so subclasses only pass a classification to the constructor.
 */
using System;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.MixedFormatStageBox.Driver.Construction
{
    public abstract class DriverFactory<TDeviceDriver>
        : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification classification;

        protected DriverFactory(
            DanteDeviceClassification classification)
            : base()
        {
            this.classification = classification;
        }

        public override DanteDeviceClassification DeviceClassification
        {
            get
            {
                return this.classification;
            }
        }

        public override Type DeviceType
        {
            get
            {
                // Derived from the type argument alone, so no driver instance is needed.
                return typeof(TDeviceDriver);
            }
        }
    }
}
