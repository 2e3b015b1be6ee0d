/*
 * Decodes a received message payload into event arguments. A fixed 16-byte header is read first,
 * and its type field decides whether a unit-change body, a command body or no body is parsed next.
 * Multi-byte fields are stored big-endian, so they are reversed before BitConverter reads them on
 * a little-endian host. All readers share one BinaryReader, so each must consume exactly its field
 * widths in order for the next read to start at the right offset.
 */
using DanteFacade.ConMon;
using System;
using System.IO;
using System.Linq;
using PRIRORA.DanteRedNetVendor.Implementation;
using static PRIRORA.DanteRedNetVendor.Implementation.Constants;
using Type = PRIRORA.DanteRedNetVendor.Implementation.Constants.Type;

namespace DanteRedNetVendor.Implementation
{
    #region class BuilderListPaneEditor

    internal class BuilderListPaneEditor
    {

        #region instantiation

        #region singleton

        private BuilderListPaneEditor() { }

        /// <summary>
        /// Lazy with its default thread-safe mode builds the single instance only once, even if
        /// several threads ask for it at the same time.
        /// </summary>
        private static readonly Lazy<BuilderListPaneEditor> _Lazy = new Lazy<BuilderListPaneEditor>(() => new BuilderListPaneEditor());

        public static BuilderListPaneEditor Instance { get { return _Lazy.Value; } }

        #endregion  // END singleton

        #endregion  // END instantiation

        public MessageEventArgs GetEventArgs(RxMessage message, ChannelType current, ChannelDirection direction)
        {
            // A short payload fails instead of yielding partial data: ReadBytes returns fewer
            // bytes, which makes BitConverter throw, and ReadByte throws at end of stream.
            BinaryReader reader = new BinaryReader(new MemoryStream(message.Body.Payload.Data, writable: false));

            MessageHeader header = ReadHeader(reader);

            if (header.Type == Type.UnitChange)
            {
                UnitChangeMessage msg = ReadUnitChangeMessage(reader);

                return new UnitChangeMessageEventArgs(header, msg, message.Head.SourceDeviceId, current, direction);
            }
            else if (header.Type == Type.Command)
            {
                CommandMessage msg = ReadCommandMessage(reader);

                return new CommandMessageEventArgs(header, msg, message.Head.SourceDeviceId, current, direction);
            }
            else
            {
                // Any other type yields the header alone, and its remaining body bytes are left
                // unread.
                return new MessageEventArgs(header, message.Head.SourceDeviceId, current, direction);
            }
        }

        private MessageHeader ReadHeader(BinaryReader reader)
        {
            // Four 32-bit fields make 16 bytes. For example, wire bytes 00 00 00 02 are reversed
            // to 02 00 00 00 and read as 2.
            return new MessageHeader
            (
                BitConverter.ToUInt32(reader.ReadBytes(4).Reverse().ToArray(), 0),
                (Type)BitConverter.ToUInt32(reader.ReadBytes(4).Reverse().ToArray(), 0),
                (Unit)BitConverter.ToUInt32(reader.ReadBytes(4).Reverse().ToArray(), 0),
                BitConverter.ToUInt32(reader.ReadBytes(4).Reverse().ToArray(), 0)
            );
        }

        private UnitChannelBlock ReadUnitChannelBlock(BinaryReader reader)
        {
            var block = new UnitChannelBlock
            (
                BitConverter.ToInt16(reader.ReadBytes(2).Reverse().ToArray(), 0),
                BitConverter.ToUInt16(reader.ReadBytes(2).Reverse().ToArray(), 0),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadSByte(),
                reader.ReadByte()
            );

            // Skips five padding bytes so that each block spans exactly 16 bytes: 2 + 2 + 7 single
            // bytes + 5.
            reader.ReadBytes(5);

            return block;
        }

        private UnitChangeMessage ReadUnitChangeMessage(BinaryReader reader)
        {
            // The block count is fixed at eight, which takes 128 bytes. A 32-bit value and eight
            // 16-bit values (16 bytes) follow.
            UnitChannelBlock[] blocks = new UnitChannelBlock[8];
            for (UInt16 i = 0; i < 8; ++i)
            {
                blocks[i] = ReadUnitChannelBlock(reader);
            }

            UInt32 unknown = BitConverter.ToUInt32(reader.ReadBytes(4).Reverse().ToArray(), 0);

            UInt16[] unknowns = new UInt16[8];
            for (UInt16 i = 0; i < 8; ++i)
            {
                unknowns[i] = BitConverter.ToUInt16(reader.ReadBytes(2).Reverse().ToArray(), 0);
            }

            var message = new UnitChangeMessage
            (
                8,
                blocks,
                unknown,
                unknowns,
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadByte()
            );

            // Skips four trailing bytes, so the body totals 128 + 4 + 16 + 8 + 4 = 160 bytes.
            reader.ReadBytes(4);

            return message;
        }

        private CommandMessage ReadCommandMessage(BinaryReader reader)
        {
            // The command body is 6 bytes: two single bytes, one big-endian 16-bit value, then two
            // more single bytes.
            var message = new CommandMessage
            (
                reader.ReadByte(),
                reader.ReadByte(),
                BitConverter.ToUInt16(reader.ReadBytes(2).Reverse().ToArray(), 0),
                reader.ReadByte(),
                reader.ReadByte()
            );

            return message;
        }
    }

    #endregion  // END class BuilderListPaneEditor
}
