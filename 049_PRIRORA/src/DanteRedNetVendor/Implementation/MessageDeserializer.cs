/*
 * Turns the payload of a received vendor message into event arguments. DeserializeMessage reads a
 * 16-byte header and then picks a body parser by the header type. A unit change gets eight channel
 * blocks plus unit status bytes, and a command gets a six-byte command record. Any other type
 * yields arguments carrying only the header. Each multi-byte field is read, its bytes reversed,
 * and then passed to BitConverter, so big-endian wire values decode correctly on a little-endian
 * host. The class holds no per-message state, so one shared instance serves every caller.
 */
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using System;
using System.IO;
using System.Linq;

namespace DanteRedNetVendor.Implementation {
    class MessageDeserializer {
        
        private MessageDeserializer() {
        }

        /// <summary>
        /// Lazy in its default mode builds the single instance once, even when the first calls
        /// arrive on several threads at the same time.
        /// </summary>
        private static readonly Lazy<MessageDeserializer> lazy = new Lazy<MessageDeserializer>(() => new MessageDeserializer());
        
        public static MessageDeserializer Instance => lazy.Value;

        /// <summary>
        /// Reads four 4-byte fields in order: size, type, unit and sequence. For example, wire
        /// bytes 00 00 00 03 reverse to 03 00 00 00, which is 3, or Type.UnitChange. The enum casts
        /// do not validate, so an unlisted number becomes an unnamed enum value. If fewer than four
        /// bytes remain, ReadBytes returns a short array and BitConverter throws ArgumentException.
        /// </summary>
        private MessageHeader ParseMessageHeader(BinaryReader binaryReader) {
            const int ByteLength = 4;

            var size = BitConverter.ToUInt32(binaryReader.ReadBytes(ByteLength).Reverse().ToArray(), 0);
            var type = (Constants.Type) BitConverter.ToUInt32(binaryReader.ReadBytes(ByteLength).Reverse().ToArray(), 0);
            var unit = (Constants.Unit) BitConverter.ToUInt32(binaryReader.ReadBytes(ByteLength).Reverse().ToArray(), 0);
            var sequence = BitConverter.ToUInt32(binaryReader.ReadBytes(ByteLength).Reverse().ToArray(), 0);
            
            return new MessageHeader(size, type, unit, sequence);
        }

        /// <summary>
        /// Consumes exactly 16 bytes: two 2-byte gains, seven single bytes and 5 filler bytes. The
        /// filler read keeps the next block aligned.
        /// </summary>
        private UnitChannelBlock ParseUnitChannelBlock(BinaryReader binaryReader) {
            const int MSG_SZ_INT16 = 2;
            const int MSG_SZ_UINT16 = 2;
            const int MSG_SZ_FILLER = 5;

            // Example: bytes FF F6 reverse to F6 FF, which decodes as -10.
            var gain = BitConverter.ToInt16(binaryReader.ReadBytes(MSG_SZ_INT16).Reverse().ToArray(), 0);
            var hwGain = BitConverter.ToUInt16(binaryReader.ReadBytes(MSG_SZ_UINT16).Reverse().ToArray(), 0);
            var sourceZ = binaryReader.ReadByte();
            var phantom = binaryReader.ReadByte();
            var hpf = binaryReader.ReadByte();
            var micPad = binaryReader.ReadByte();
            var phase = binaryReader.ReadByte();
            // Read as a signed byte, so wire value 0xFF becomes -1.
            var gainTrim = binaryReader.ReadSByte();
            var enableTrim = binaryReader.ReadByte();
            binaryReader.ReadBytes(MSG_SZ_FILLER);

            return new UnitChannelBlock(gain, hwGain, sourceZ, phantom, hpf, micPad, phase, gainTrim, enableTrim);
        }
        
        /// <summary>
        /// Body layout after the header: 8 blocks of 16 bytes (128), a 4-byte selected channel,
        /// eight 2-byte diffs (16), eight status bytes and 4 filler bytes, 160 bytes in all.
        /// </summary>
        private UnitChangeMessage ParseUnitChangeMessage(BinaryReader binaryReader) {
            const int MaxCh = 8;
            const int MSG_SZ_UINT16 = 2;
            const int MSG_SZ_UINT32 = 4;
            const int MSG_SZ_FILLER = 4;
            
            var channelBlocks = new UnitChannelBlock[MaxCh];
            for (ushort i = 0; i < MaxCh; i++) {
                channelBlocks[i] = ParseUnitChannelBlock(binaryReader);
            }
            var selectedChannel = BitConverter.ToUInt32(binaryReader.ReadBytes(MSG_SZ_UINT32).Reverse().ToArray(), 0);
            var channelDiffs = new ushort[MaxCh];
            for (ushort i = 0; i < MaxCh; i++) {
                channelDiffs[i] = BitConverter.ToUInt16(binaryReader.ReadBytes(MSG_SZ_UINT16).Reverse().ToArray(), 0);
            }
            var testLeds = binaryReader.ReadByte();
            var nicStateA = binaryReader.ReadByte();
            var nicStateB = binaryReader.ReadByte();
            var pullUpDown = binaryReader.ReadByte();
            var psuStateA = binaryReader.ReadByte();
            var psuStateB = binaryReader.ReadByte();
            var converterPllState = binaryReader.ReadByte();
            var fpLocked = binaryReader.ReadByte();
            binaryReader.ReadBytes(MSG_SZ_FILLER);

            // MaxCh is passed as the channel count and converts implicitly to ushort because it is
            // a constant that fits.
            return new UnitChangeMessage(MaxCh, channelBlocks, selectedChannel, channelDiffs, testLeds, nicStateA, nicStateB, pullUpDown, psuStateA, psuStateB, converterPllState, fpLocked);
        }
        
        /// <summary>
        /// Reads a 6-byte record: command, ack, a big-endian 16-bit data value, ack-request and rc.
        /// Any bytes after these are left unread.
        /// </summary>
        private CommandMessage ParseCommandMessage(BinaryReader binaryReader) {
            const int MSG_SZ_UINT16 = 2;
            
            var command = binaryReader.ReadByte();
            var ack = binaryReader.ReadByte();
            var data = BitConverter.ToUInt16(binaryReader.ReadBytes(MSG_SZ_UINT16).Reverse().ToArray(), 0);
            var ackReq = binaryReader.ReadByte();
            var rc = binaryReader.ReadByte();

            return new CommandMessage(command, ack, data, ackReq, rc);
        }
        
        /// <summary>
        /// The stream wraps the payload array read-only. The header must be parsed first because
        /// its Type chooses which body layout follows. The reader is positioned right after the
        /// header when the body parser starts.
        /// </summary>
        public MessageEventArgs DeserializeMessage(RxMessage message, ChannelType channelType, ChannelDirection direction) {
            var binaryReader = new BinaryReader(new MemoryStream(message.Body.Payload.Data, false));
            
            var header = ParseMessageHeader(binaryReader);

            if (header.Type == Constants.Type.UnitChange) {
                var body = ParseUnitChangeMessage(binaryReader);
                return new UnitChangeMessageEventArgs(header, body, message.Head.SourceDeviceId, channelType, direction);
            }

            if (header.Type == Constants.Type.Command) {
                var body = ParseCommandMessage(binaryReader);
                return new CommandMessageEventArgs(header, body, message.Head.SourceDeviceId, channelType, direction);
            }
            
            return new MessageEventArgs(header, message.Head.SourceDeviceId, channelType, direction);
        }
    }
}
