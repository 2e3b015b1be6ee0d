/*
 * Holds one shared registry of MIDI input actions, built lazily on the first read of ExitEmulator;
 * the private constructor leaves that property as the only way to obtain it.
 */
using System;
using System.Dynamic;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    internal sealed class MidiInputActionManager :
        InputActionRegistry<MidiInputAction>
    {
        private MidiInputActionManager()
        { }

        private static readonly Lazy<MidiInputActionManager> _instance =
            new Lazy<MidiInputActionManager>(
                () => new MidiInputActionManager());

        public static MidiInputActionManager ExitEmulator
        {
            get { return _instance.Value; }
        }
    }
}
