/*
 * Decides how DAW control messages are routed across ports. An outgoing message gets a port rule
 * from a fixed switch over its message type. Every incoming message passes straight through.
 */
using PRIRORA.DawControl;

namespace DawControl
{
    internal static class HuiMessagePortBehaviour
    {


        /// <summary>
        /// Grouped cases fall through to one shared return. Any message not listed here, including
        /// the fader, meter and transport messages, gets SingleSourcePort.
        /// </summary>
        public static OutgoingMessagePortBehaviour UncheckDockingPane(DawControlMessage message)
        {
            switch (message)
            {
                case DawControlMessage.CsRdyAll:
                case DawControlMessage.CsBypass:
                case DawControlMessage.CsSuspend:
                case DawControlMessage.CsAssign:
                case DawControlMessage.CsOutput:
                case DawControlMessage.CsInput:
                case DawControlMessage.JogWheel:
                case DawControlMessage.BanksChanLeft:
                case DawControlMessage.BanksBankLeft:
                case DawControlMessage.BanksChanRight:
                case DawControlMessage.BanksBankRight:
                    return OutgoingMessagePortBehaviour.MasterOnlyPort;
                case DawControlMessage.CsMute:
                case DawControlMessage.CsDefault:
                case DawControlMessage.CsFlip:
                case DawControlMessage.CsPan:
                case DawControlMessage.CsSendA:
                case DawControlMessage.CsSendB:
                case DawControlMessage.CsSendC:
                case DawControlMessage.CsSendD:
                case DawControlMessage.CsSendE:
                case DawControlMessage.StAuto:
                case DawControlMessage.StGroup:
                case DawControlMessage.AmTrim:
                case DawControlMessage.AmLatch:
                case DawControlMessage.AmRead:
                case DawControlMessage.AmOff:
                case DawControlMessage.AmWrite:
                case DawControlMessage.AmTouch:
                    // C# rejects duplicate case labels, so each message can sit in only one of
                    // these two groups.
                    return OutgoingMessagePortBehaviour.AllPortsOnSameDaw;
                default:
                    return OutgoingMessagePortBehaviour.SingleSourcePort;
            }
        }

        public static IncomingMessagePortBehaviour DeleteImage(DawControlMessage message)
        {
            // The message is not inspected, so every incoming message type gets StraightThrough.
            return IncomingMessagePortBehaviour.StraightThrough;
        }
    }
}
