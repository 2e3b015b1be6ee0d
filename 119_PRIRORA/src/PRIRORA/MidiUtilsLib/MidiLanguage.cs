/*
 * Models outgoing MIDI messages as objects that carry their message id and encode themselves to
 * bytes. Channel message types merge their id code with the channel into a status value. They
 * build bytes through MidiUtils.MakeChannelMessageByteArray, so the wire layout follows the
 * protocol version chosen there. Several types define value equality and hashing over their
 * fields. A delay marker type carries a pause length that MidiHandler reads instead of encoding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// ToBinary gives the bytes to send, and MessageId lets senders such as
    /// MidiHandler.TxMidiSequence pick out special ids before encoding.
    /// </summary>
    public abstract class MidiMessage
    {
        public abstract byte[] ToBinary();

        protected MidiMessage(MidiMsgId messageId)
        {
            _messageId = messageId;
        }

        private readonly MidiMsgId _messageId;
        public MidiMsgId MessageId { get { return _messageId; } }
    }

    /// <summary>
    /// The channel is kept apart from the id and merged into the status only when encoding.
    /// </summary>
    public abstract class ChannelMessage : MidiMessage
    {
        private int _channel;

        protected ChannelMessage(MidiMsgId messageId, int channel) : base(messageId)
        {
            Channel = channel;
        }

        protected int Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        /// <summary>
        /// ORs the channel into the id code with no masking, so the channel must fit in 0–15 to
        /// leave the command bits intact; a code of 0x90 with channel 3 gives 0x93.
        /// </summary>
        protected int MsgIdPlusMidiChan { get { return MidiMsgIdEx.MidiMsgCode(MessageId) | Channel; } }
    }

    public class NoteOffMessage : ChannelMessage
    {
        private readonly int _note;
        private readonly int _velocity;

        public NoteOffMessage(int channel, int note, int velocity) : base(MidiMsgId.NoteOff, channel)
        {
            _note = note;
            _velocity = velocity;
        }

        /// <summary>
        /// Status, note and velocity become one channel message; its exact layout depends on
        /// MidiUtils.MidiVersion.
        /// </summary>
        public override byte[] ToBinary()
        {
            return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, _note, _velocity);
        }

        public override string ToString()
        {
            // Channel prints in decimal, note and velocity in unpadded hex, e.g. "Note Off: Chan 2
            // Note 0x3C Velocity 0x0".
            return String.Format("Note Off: Chan {0} Note 0x{1:X} Velocity 0x{2:X}", Channel,  _note, _velocity);
        }
    }

    public class NoteOnMessage : ChannelMessage
    {
        private readonly int _note;
        private readonly int _velocity;

        public NoteOnMessage(int channel, int note, int velocity) : base(MidiMsgId.NoteOn, channel)
        {
            _note = note;
            _velocity = velocity;
        }

        public override byte[] ToBinary()
        {
            return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, _note, _velocity);
        }

        public override string ToString()
        {
            return String.Format("Note On: Chan {0} Note 0x{1:X} Velocity 0x{2:X}", Channel, _note, _velocity);
        }
    }

    public class AfterTouchMessage : ChannelMessage
    {
        private readonly int _note;
        private readonly int _pressure;

        public AfterTouchMessage(int channel, int note, int pressure) : base(MidiMsgId.AfterTouch, channel)
        {
            _note = note;
            _pressure = pressure;
        }

        public override byte[] ToBinary()
        {
            // Note and pressure fill the two data slots, giving the same shape as note on and note
            // off.
            return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, _note, _pressure);
        }

        public override string ToString()
        {
            return String.Format("AfterTouch: Chan {0} Note 0x{1:X} Pressure 0x{2:X}", Channel, _note, _pressure);
        }
    }

    public class ControlChangeMessage : ChannelMessage
    {
        private readonly int _controller;
        private readonly int _value;

        public ControlChangeMessage(int channel, int controller, int value) : base(MidiMsgId.Controller, channel)
        {
            _controller = controller;
            _value = value;
        }

        public override byte[] ToBinary()
        {
            return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, _controller, _value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a plain ControlChangeMessage.
            if (obj.GetType() != GetType()) return false;
            return Equals(obj as ControlChangeMessage);
        }

        public bool Equals(ControlChangeMessage other)
        {
            if (ReferenceEquals(null, other)) return false;
            // Controller, value and channel are compared; the message id is implied by the type
            // check in Equals(object).
            return (_controller == other._controller) && (_value == other._value) && (Channel == other.Channel);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing; the
            // fields folded in are the same ones Equals compares.
            unchecked
            {
                int hashCode = 0;
                hashCode = (hashCode*397) ^ Channel;
                hashCode = (hashCode*397) ^ _controller;
                hashCode = (hashCode*397) ^ _value;
                return hashCode;
            }
        }

        public override string ToString()
        {
            return "Controller: (chan: 0x" + Channel.ToString("X", CultureInfo.InvariantCulture) +
                            ", ctrl: 0x" + _controller.ToString("X", CultureInfo.InvariantCulture) +
                            ", value: 0x" + _value.ToString("X", CultureInfo.InvariantCulture) +
                            ")";
        }
    }

    public class ChannelPressureMessage : ChannelMessage
    {
        private readonly int _value;

        public ChannelPressureMessage(int channel, int value) : base(MidiMsgId.ChannelPressure, channel)
        {
            _value = value;
        }

        public override byte[] ToBinary()
        {
            // Only one data value is passed, so data2 stays null: protocol version one yields two
            // bytes, and version two pads the last UMP byte with 0.
            return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, _value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals(obj as ChannelPressureMessage);
        }

        public bool Equals(ChannelPressureMessage other)
        {
            if (ReferenceEquals(null, other)) return false;
            return (_value == other._value) && (Channel == other.Channel);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 0;
                hashCode = (hashCode * 397) ^ Channel;
                hashCode = (hashCode * 397) ^ _value;
                return hashCode;
            }
        }

        public override string ToString()
        {
            return String.Format("Chan Pressure: Chan {0} Value 0x{1:X}", Channel, _value);
        }
    }

    public class PitchWheelMessage : ChannelMessage
    {
        private readonly int _controller;
        private readonly int _value;

        public PitchWheelMessage(int channel, int controller, int value) : base(MidiMsgId.PitchWheel, channel)
        {
            _controller = controller;
            _value = value;
        }

        public override byte[] ToBinary()
        {
            // The two ints fill the two data bytes in that order, with no splitting of a wider
            // bend value here.
            return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, _controller, _value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals(obj as PitchWheelMessage);
        }

        public bool Equals(PitchWheelMessage other)
        {
            if (ReferenceEquals(null, other)) return false;
            return (_controller == other._controller) && (_value == other._value) && (Channel == other.Channel);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = 0;
                hashCode = (hashCode * 397) ^ Channel;
                hashCode = (hashCode * 397) ^ _controller;
                hashCode = (hashCode * 397) ^ _value;
                return hashCode;
            }
        }

        public override string ToString()
        {
            return String.Format("Pitch Wheel: Chan {0} Controller 0x{1:X} Value 0x{2:X}", Channel, _controller, _value);
        }
    }

    /// <summary>
    /// Keeps system exclusive payload bytes and a separate sub-id; subclasses supply ToBinary.
    /// </summary>
    public abstract class DawSysExMessage : MidiMessage
    {
        private readonly List<byte> _payload;
        private readonly byte _sysExMessageId;

        protected DawSysExMessage(byte[] sysExPayload, byte sysExMessageId) : base(MidiMsgId.Sysex)
        {
            // ToList copies the bytes, so later changes to the caller's array don't reach this
            // message; a null array throws ArgumentNullException.
            _payload = sysExPayload.ToList();
            _sysExMessageId = sysExMessageId;
        }

        protected List<byte> Payload { get { return _payload; } }
        protected byte SysExMessageId { get { return _sysExMessageId; } }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals(obj as DawSysExMessage);
        }

        public bool Equals(DawSysExMessage other)
        {
            if (ReferenceEquals(null, other)) return false;
            // Only payload bytes are compared, so two messages of the same runtime type that
            // differ just in SysExMessageId are equal.
            return Payload.SequenceEqual(other.Payload);
        }

        public override int GetHashCode()
        {
            // An empty payload hashes to 0.
            int hashCode = 0;
            unchecked
            {
                foreach (byte b in Payload)
                {
                    //Use XOR to avoid collisions due to https://en.wikipedia.org/wiki/Hash_function#Multiplicative_hashing
                    hashCode = (hashCode*397) ^ b;
                }
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Each byte becomes a space plus unpadded hex, so a payload {0x7F, 0x01} prints
            // "SysEx: Length 2 [ 7F 1 ]".
            IEnumerable<string> bytelist = Payload.Select(b => " " + b.ToString("X", CultureInfo.InvariantCulture));

            return String.Format("SysEx: Length {0} [{1} ]", Payload.Count, String.Concat(bytelist));
        }
    }

    /// <summary>
    /// Marker placed in a MidiSequence to pause transmission; MidiHandler.TxMidiSequence reads
    /// DelayDuration rather than encoding it.
    /// </summary>
    public class PriroraMidiTxDelayMessage : MidiMessage
    {
        private readonly int _msDelay;
        /// <summary>
        /// One empty array shared by every instance's ToBinary.
        /// </summary>
        private static readonly byte[] MessageToTransmitAsBinary = new byte[0];

        public PriroraMidiTxDelayMessage(int msDelay) : base(MidiMsgId.PriroraTxDelay)
        {
            _msDelay = msDelay;
        }

        public int DelayDuration { get { return _msDelay; } }
        public override byte[] ToBinary()
        {
            // Getting here means the marker was encoded instead of interpreted; the empty result
            // adds no bytes if execution continues past the assert.
            PriroraAssert.Assert(false, "PriroraMidiTxDelayMessage shouldn't be sent");
            return MessageToTransmitAsBinary;
        }

        public override string ToString()
        {
            return String.Format("MIDI TX Delay {0}ms", DelayDuration);
        }
    }
}
