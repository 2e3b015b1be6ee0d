using System.Diagnostics.CodeAnalysis;

using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.ViewModels;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Provides a monitor of remote device classifications.
    /// </summary>
    public class RemoteDeviceClassificationMonitor : IndexedDeviceClassificationsMonitor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteDeviceClassificationMonitor"/> class.
        /// </summary>
        public RemoteDeviceClassificationMonitor()
            : base(AssignerRegularity.DanteDevices, AssignerFunctionsHelper.FunctionsLocation)
        {
        }
    }
}
