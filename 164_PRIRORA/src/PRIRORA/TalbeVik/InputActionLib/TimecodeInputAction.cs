using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class TimecodeInputAction : InputAction
    {
        public TimecodeInputAction(int uid, Timecode timecode, FireHandler fireHandler, bool enabled, bool oneShot) :
            base(uid,
                 timecode,
                 fireHandler,
                 enabled,
                 oneShot) { }

        /// <summary>
        /// If Data is not a Timecode, the event args receive null.
        /// </summary>
        public override InputActionEventArgs Settings =>
            new TimecodeInputActionEventArgs(Data as Timecode, Armed, OneShot, HasFired);


        /// <summary>
        /// Fires only when the incoming timecode equals the stored one exactly.
        /// </summary>
        public override bool ShouldFire(IInputActionData inputData) => inputData.Equals(Data);
    }
}
