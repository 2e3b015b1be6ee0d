using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    /// <summary>
    /// Wraps a timecode so it can be matched against input actions through Data.
    /// </summary>
    public sealed class TimecodeInputEventArgs : InputDataEventArgs
    {
        private readonly Timecode timecode;

        public TimecodeInputEventArgs(Timecode timecode) => this.timecode = timecode;

        public Timecode Timecode => timecode;


        public override IInputActionData Data => timecode;
    }
}
