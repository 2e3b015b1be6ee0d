/*
 * Lists output action kinds with display text in Description attributes. The Gpo value displays as
 * GPIO.
 */
using System.ComponentModel;

namespace PRIRORA.ViewModel.CueAutomation
{
    public enum OutputActionType
    {
        [Description("Unknown")]
        Unknown,
        [Description("None")]
        None,
        [Description("GPIO")]
        Gpo,
        [Description("MIDI")]
        Midi,
        [Description("Event")]
        Event
    }
}
