/*
 * Gives the driver factories of each model the classification passed to the constructor and
 * typeof(TDriver) as the device type. Subclasses such as the B driver's Factory supply
 * CreateDevice.
 */
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    internal abstract class SB_32_24_DeviceDriverFactory<TDriver> : DeviceDriverFactory
    {
        #region Fields
        private readonly DanteDeviceClassification classification;
        #endregion

        #region Constructors
        protected SB_32_24_DeviceDriverFactory(DanteDeviceClassification classification)
        {
            this.classification = classification;
        }
        #endregion

        #region Overrides of DeviceDriverFactory
        public override DanteDeviceClassification DeviceClassification { get { return classification; } }

        /// <summary>
        /// TDriver has no constraint, so this type is not checked against any driver base here.
        /// </summary>
        public override System.Type DeviceType { get { return typeof(TDriver); } }

        #endregion
    }
}
