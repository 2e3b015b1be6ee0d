/*
 * Describes a host of devices with change notification. It exposes the devices plus controls for
 * lock, redundancy and its enabled state, and sample rate. It also exposes arrays of ADC gains,
 * DAC gains, bulk inputs, bulk outputs and switches that clear attention LEDs.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    public interface IHostsDevices : INotifyPropertyChanged
    {
        DevicesViewModel Devices { get; }
        LedAssignerControlViewModel Lock { get; }
        RedundancyAssignerControlViewModel Redundancy { get; }
        LedSwitchAssignerControlViewModel RedundancyEnabledState { get; }
        SampleRateAssignerControlViewModel SampleRate { get; }
        SelectableRealAssignerControlData[] AdcGains { get; }
        SelectableRealAssignerControlData[] DacGains { get; }
        BulkIoViewModel[] BulkInputs { get; }
        BulkIoViewModel[] BulkOutputs { get; }
        LedSwitchAssignerControlViewModel[] AttentionLedsClearers { get; }
    }
}
