using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.MidiV2;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DawControl
{
    using MidiUtils = PRIRORA.MidiUtilsLib.MidiUtils;

    /// <summary>
    /// Specialisation of SysEx Message for MCU specifics.  In MIDI v2 protocol it uses Device ID 0
    /// and splits the payload into UMP SysEx fragments.
    /// </summary>
    public class McuDawSysExMessage : DawSysExMessage
    {
        private readonly bool isMaster;
        private readonly DawType dawType;

        private const byte generatorID = 0; // Device ID is always zero for MCU.

        private const int umpSysExFragmentPayloadSize = 6;

        public McuDawSysExMessage(byte[] sysExPayload, byte msgId, bool isMaster, DawType dawType)
            : base(sysExPayload, msgId)
        {
            this.isMaster = isMaster;
            this.dawType = dawType;
        }

        public override byte[] ToBinary()
        {
            if (MidiUtils.MidiVersion == MidiUtils.MidiProtocolVersion.VersionOne)
            {
                return MakeMidiV1SysExMessage();
            }
            if (MidiUtils.MidiVersion == MidiUtils.MidiProtocolVersion.VersionTwo)
            {
                return MakeMidiV2SysExMessage();
            }
            throw new System.InvalidOperationException($"MIDIVersion {MidiUtils.MidiVersion} not supported.");
        }

        private byte[] MakeMidiV1SysExMessage()
        {
            var message = global::DawControl.McuSysExMessage.BuildMessageStart(isMaster, dawType, SysExMessageId);
            message.AddRange(Payload);
            return global::DawControl.McuSysExMessage.FinishMessage(message);
        }

        private byte[] MakeMidiV2SysExMessage()
        {
            var messages = new List<byte[]>();

            var payloadSize = Payload.Count;
            // A UMP SysEx fragment holds 6 payload bytes; 6 or fewer go as one Single message,
            // more as Start, Continue, End.
            var status = payloadSize <= umpSysExFragmentPayloadSize ? UmpSysExStatus.Complete : UmpSysExStatus.Start;

            if (status == UmpSysExStatus.Complete)
            {
                // The full payload fits into one message.
                byte[] message = UmpSysExMessageBuilder.MakeUmpSysExMessage(generatorID, status, Payload.Count, 0, Payload);
                messages.Add(message);
            }
            else
            {
                // We need to treat the payload like a stream of bytes and chop it up into fragments.
                const int currentMessagePayloadSize = umpSysExFragmentPayloadSize;
                int currentMessageOffsetInPayload = 0;

                // Uses > not >=, so the last fragment is left for End, e.g. 13 bytes give Start 6,
                // Continue 6, End 1.
                while (Payload.Count - currentMessageOffsetInPayload > umpSysExFragmentPayloadSize)
                {
                    // While we haven't reached the last remaining part of the stream we are going to always send 6 bytes of the payload out.
                    var m = UmpSysExMessageBuilder.MakeUmpSysExMessage(generatorID, status, currentMessagePayloadSize, currentMessageOffsetInPayload, Payload);
                    messages.Add(m);
                    currentMessageOffsetInPayload += umpSysExFragmentPayloadSize;

                    // Becomes Continue only if more than 6 bytes remain after this one; with 7 to
                    // 12 bytes there is just Start then End.
                    if (status == UmpSysExStatus.Start && Payload.Count - currentMessageOffsetInPayload > umpSysExFragmentPayloadSize)
                    {
                        // More full fragments follow, so switch to the Continue status.
                        status = UmpSysExStatus.Continue;
                    }
                }

                // We're at the last fragment so send whatever bytes are left in the last fragment.
                var payloadBytesLeft = Payload.Count - currentMessageOffsetInPayload;
                // With 12 bytes the loop ends with 6 left, and the asserted range is 1 to 5.
                PriroraAssert.Assert(payloadBytesLeft >= 1 && payloadBytesLeft <= umpSysExFragmentPayloadSize - 1, "payloadBytesLeft should be between 1 and 5 only.");
                var lastMessage = UmpSysExMessageBuilder.MakeUmpSysExMessage(generatorID, UmpSysExStatus.End, payloadBytesLeft, currentMessageOffsetInPayload, Payload);

                messages.Add(lastMessage);
            }

            // The fragments are joined in order into one buffer, so the receiver must split by UMP
            // packet length.
            return messages.SelectMany(m => m).ToArray();  // combine all messages into single byte[] object.
        }
    }
}
