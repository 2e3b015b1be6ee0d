/*
 * Diagnostic IMidiInterface that prints note, aftertouch, controller, channel-pressure and
 * pitch-wheel messages to the console. It leaves the quarter-frame, retransmit and every
 * system-exclusive callback empty, so those messages are dropped. MidiHandler is only stored and
 * returned.
 */
using System;

namespace PRIRORA.MidiUtilsLib.Diagnostics
{
    public class ToyDawMidiInterface : IMidiInterface
    {
        MidiHandler midiHandler;
        /// <summary>
        /// Plain storage; nothing in this class reads it.
        /// </summary>
        public MidiHandler MidiHandler
        {
            get => midiHandler;
            set => midiHandler = value;
        }

        public void ReceiveNoteOn(int channel, int note, int velocity)
        {
            Console.WriteLine("NoteOn | channel {0} | note {1} | vel {2}",
                channel, note, velocity);
        }

        public void ReceiveNoteOff(int channel, int note, int velocity)
        {
            Console.WriteLine("NoteOff | channel {0} | note {1} | vel {2}",
                channel, note, velocity);
        }

        public void ReceiveAfterTouch(int channel, int note, int pressure)
        {
            Console.WriteLine("AfterTouch | channel {0} | note {1} | pressure {2}",
                channel, note, pressure);
        }

        public void ReceiveController(int channel, int controller, int value)
        {
            Console.WriteLine("Controller | channel {0} | controller {1} | value {2}",
                channel, controller, value);
        }

        public void ReceiveChannelPressure(int channel, int value)
        {
            Console.WriteLine("ChannelPressure | channel {0} | value {1}",
                channel, value);
        }

        /// <summary>
        /// The second argument is printed under the label controller.
        /// </summary>
        public void ReceivePitchWheel(int channel, int controller, int value)
        {
            Console.WriteLine("PitchWheel | channel {0} | controller {1} | value {2}",
                channel, controller, value);
        }

        /// <summary>
        /// Empty, so quarter-frame timecode is not printed or decoded here.
        /// </summary>
        public void ReceiveQuarterFrame(byte[] data)
        {
        }

        public void ReceiveRetransmit(byte[] data)
        {
        }

        public void ReceiveRealtimeSystemExclusive(byte[] data)
        {
        }

        public void ReceivePriroraSystemExclusive(byte[] data)
        {
        }

        public void ReceiveDawSystemExclusive(byte[] data)
        {
        }
    }
}
