/*
 * Matches incoming event data against the EventInfo held in the base action, and reports the
 * action's current state as event-specific arguments.
 */
using System;

using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class EventInputAction : InputAction
    {
        public EventInputAction(int uid, EventInfo data, FireHandler fireHandler, bool armed, bool oneShot)
            : base(uid, data, fireHandler, armed, oneShot)
        {
        }

        public override InputActionEventArgs Settings
        {
            get
            {
                return new EventInputActionEventArgs(Data as EventInfo, Armed, OneShot, HasFired);
            }
        }

        public override bool ShouldFire(IInputActionData inputData)
        {
            // The type check runs first, so CompareTo is only reached for EventInfo input; any
            // other kind of input data never fires this action.
            return inputData is EventInfo && inputData.CompareTo(Data) == 0;
        }
    }
}
