/*
 * Builds the view model for devices classified as the 16-input stage box, returning a
 * SixteenInStageBoxViewModel.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [DeviceClassification("16 In Dante Stage Box", false)]
    public class SixteenInStageBoxClassificationHandler : DanteDeviceClassificationsHandler
    {
#pragma warning disable 1591

        public SixteenInStageBoxClassificationHandler()
        {
        }

#pragma warning restore 1591

        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // Any construction failure is traced as an error and null is returned, so callers
            // receive null rather than an exception.
            try
            {
                return new SixteenInStageBoxViewModel();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                                 "Failed to create 16 In stage box VM: {0}", e);

                return null;
            }
        }
    }
}
