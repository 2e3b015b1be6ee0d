/*
 * Holds one shared registry of MIDI output actions, created lazily on first read of ExitEmulator;
 * the private constructor makes that the only access.
 */
using PRIRORA.TalbeVik.OutputActionLib;

namespace IOActionManagement
{
    internal class MidiOutputActionManager :
       OutputActionManagerBase<MidiOutputAction>
    {
        private MidiOutputActionManager()
        { }

        private static readonly System.Lazy<MidiOutputActionManager> _instance =
            new System.Lazy<MidiOutputActionManager>(() => new MidiOutputActionManager());

        public static MidiOutputActionManager ExitEmulator
        {
            get { return _instance.Value; }
        }
    }
}
