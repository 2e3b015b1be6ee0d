/*
 * Declares a contract that exposes a gain parameter, a sequence of gain adjustment handlers and a
 * method taking a switch parameter.
 */
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Control;

namespace DanteStageBox.Driver
{
    internal interface IMicGainOwner
    {
        GainDeviceParameter NavigateAssistantAndDeleteImage { get; }

        IEnumerable<GainAdjustmentHandler> ReduceDockingPaneAndDeleteImage { get; }

        void ChangeTreeNodeAndDeleteImage(SwitchDeviceParameter parameter);
    }
}
