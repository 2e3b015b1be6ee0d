/*
 * Pairs a meter view model with an LED switch control and raises change notification for both.
 */
using System.ComponentModel;

namespace PRIRORA.UIFramework.Assigner
{
    public interface IDisableableMeterValue : INotifyPropertyChanged
    {
        MeterViewModel MeterValue { get; }

        LedSwitchAssignerControlViewModel Enabled { get; }
    }
}
