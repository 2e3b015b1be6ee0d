/*
 * Creates the view model for devices classified as "8 I/O Dante Stage Box"; if construction
 * throws, the exception is traced as an error and null is returned, so callers get null rather
 * than the exception.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    // ReSharper disable once InconsistentNaming
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    public class EightInOutStageBoxClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            try
            {
                return new EightInOutStageBoxViewModel();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to create 8 IO stage box VM: {0}", e);
                return null;
            }
        }
    }
}
