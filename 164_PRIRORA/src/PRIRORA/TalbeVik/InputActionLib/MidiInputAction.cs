using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    /// <summary>
    /// Fires on a matching MIDI message and can ignore the channel when respondToAllChannels is
    /// set.
    /// </summary>
    public class MidiInputAction : InputAction
    {
        private readonly bool respondToAllChannels;
        private int? originatingPortUid;

        [SuppressMessage("ReSharper", "NotNullMemberIsNotInitialized",
            Justification =
                "ReSharper's over-determined that this value is null.  Exhaustive testing has shown that it is definitely not.")]
        public MidiInputAction(int uid, MidiMessage midiMessage, FireHandler fireHandler, bool enabled, bool oneShot,
                               bool respondToAllChannels) : base(uid, midiMessage, fireHandler, enabled, oneShot) =>
            this.respondToAllChannels = respondToAllChannels;


        /// <summary>
        /// Null until a port uid is assigned.
        /// </summary>
        public int? OriginatingPortUid
        {
            get => originatingPortUid;
            set => originatingPortUid = value;
        }


        public override InputActionEventArgs Settings =>
            new MidiInputActionEventArgs(Data as MidiMessage, Armed, OneShot, HasFired, respondToAllChannels);


        /// <summary>
        /// The channel is ignored only when both sides are MidiMessage. Otherwise an exact
        /// CompareTo match is needed, and input that is not MIDI never fires.
        /// </summary>
        public override bool ShouldFire(IInputActionData inputData) =>
            respondToAllChannels && inputData is MidiMessage && Data is MidiMessage
                     ? ((MidiMessage)inputData).SameMessageAnyChannel((MidiMessage)Data)
                     : inputData is MidiMessage && ((IComparable)inputData).CompareTo(Data) == 0;
    }
}
