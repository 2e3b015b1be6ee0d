/*
 * Extends IHostsDeviceParameters with running an action on parameters matching a predicate, plus a
 * readiness flag and its change event.
 */
using System;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IHostsAccessibleDeviceParameters : IHostsDeviceParameters
    {
        void PerformActionOnDeviceParameters(Action<DeviceParameter> actionToPerform, Func<DeviceParameter, bool> predicate);
        bool DeviceParametersReady { get; }
        event EventHandler DeviceParametersReadyChanged;
    }
}
