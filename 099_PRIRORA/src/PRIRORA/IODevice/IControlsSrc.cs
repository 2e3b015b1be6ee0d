/*
 * Applies a Src in-state to hardware and reports the last applied state and its changes.
 */
namespace PRIRORA.IODevice
{
    using System;

    public interface IControlsSrc
    {
        bool? LastInStateAppliedToHardware { get; }

        void ApplySrcInStateToHardware(bool srcInState);

        event EventHandler LastInStateAppliedToHardwareChanged;
    }
}
