namespace PRIRORA.TalbeVik.OutputActionLib
{
    using NetworkTypes.OutputActionLib;
    using NetworkTypes.MidiLib;

    // ActionBase for a NetworkTypes MIDI Output Action

    public class MidiOutputAction : OutputAction
    {
        readonly bool _sendToAllChannels;

        /// <summary>
        /// Data is taken as the interface type but Settings casts it to MidiMessage; other types
        /// give null there.
        /// </summary>
        public MidiOutputAction( int uid, IOutputActionData data, bool enabled, bool oneShot, bool sendToAllChannels )
            : base( uid, data, enabled, oneShot )
        {
            _sendToAllChannels = sendToAllChannels;
        }

        // Returns an event containing all our current settings

        public override OutputActionEventArgs Settings
        {
            get
            {
                return new MidiOutputActionEventArgs( Data as MidiMessage, Armed, OneShot, HasFired, _sendToAllChannels );
            }
        }

        // Are we sending to all channels?

        public bool SendToAllChannels
        {
            get
            {
                return _sendToAllChannels;
            }
        }

        // Then rest is in the ActionBase base class
    }

    // End of file
}
