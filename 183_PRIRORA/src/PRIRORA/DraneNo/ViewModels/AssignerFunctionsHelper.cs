using PRIRORA.NetworkTypes;

namespace PRIRORA.DraneNo.ViewModels
{
    /// <summary>
    /// Where a menu finds the Dante device functions: the device classifications, each device's own functions and the
    /// "RecalibrateAllOwned" function are served by the audio server's Dante devices host (178, 179), which a menu
    /// reaches as a remote assigner, as it does the same host's SDP device list (SdpDeviceMonitor).
    /// </summary>
    public static class AssignerFunctionsHelper
    {
        public static AssignerFunctionLocation FunctionsLocation => AssignerFunctionLocation.Remote;
    }
}
