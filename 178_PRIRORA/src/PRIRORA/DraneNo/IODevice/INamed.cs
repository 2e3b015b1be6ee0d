/*
 * Naming contract: name and label string parameters, registering or unregistering for label
 * changes, refreshing both, and requests to set or remove the label with a failure callback and
 * bool result.
 */
using System;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice
{
    public interface INamed
    {
        StringDeviceParameter NameParameter { get; }
        StringDeviceParameter LabelParameter { get; }
        void RegisterForLabelChanges();
        void UnregisterForLabelChanges();
        void RefreshName();
        void RefreshLabel();
        bool RequestSetLabel(string newLabel, Action actionOnFailure);
        bool RequestRemoveLabel(Action actionOnFailure);
    }
}
