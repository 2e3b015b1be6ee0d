/*
 * Lists input action kinds, with display text in Description attributes; Unknown and None are
 * separate values.
 */
using System.ComponentModel;

namespace PRIRORA.ViewModel.CueAutomation
{
    public enum InputActionType
    {
        [Description("Unknown")]
        Unknown,
        [Description("None")]
        None,
        [Description("GPIO")]
        Gpio,
        [Description("MIDI")]
        Midi,
        [Description("Event")]
        Event
    }
}
