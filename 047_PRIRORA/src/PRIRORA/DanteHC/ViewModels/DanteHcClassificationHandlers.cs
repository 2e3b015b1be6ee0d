/*
 * Maps two device classification strings to handlers. Each handler builds a new view model of the
 * matching Dante HC variant every time it is called.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.DanteHC.ViewModels
{
    [DeviceClassification("DanteHC", false)]
    public sealed class DanteHcClassificationHandler : DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// The string "DanteHC" is paired with DanteHcViewModel, and "Dante HC SRC" further down
        /// with DanteHcSrcViewModel. The same strings label the view model classes.
        /// </summary>
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new DanteHcViewModel();
        }
    }

    [DeviceClassification("Dante HC SRC", false)]
    public sealed class DanteHcSrcClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new DanteHcSrcViewModel();
        }
    }
}
