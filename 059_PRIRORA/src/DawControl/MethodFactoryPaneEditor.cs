using PRIRORA.DawControl;

namespace DawControl
{
    /// <summary>
    /// Port behaviour for HUI joystick/jogwheel messages.
    /// </summary>
    internal static class MethodFactoryPaneEditor
    {
        //
        // SEND JOYSTICK/JOG WHEEL MESSAGE BEHAVIOUR
        //
        /// <summary>
        /// Returns the port behaviour of an outgoing message.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static OutgoingMessagePortBehaviour ListDomain(DawControlMessage message)
        {
            OutgoingMessagePortBehaviour returnValue;
            switch (message)
            {
                // Jog wheel
                case DawControlMessage.JogWheel:

                // Banks and bank/tracks
                case DawControlMessage.BanksBankLeft:
                case DawControlMessage.BanksBankRight:
                case DawControlMessage.BanksChanLeft:
                case DawControlMessage.BanksChanRight:

                case DawControlMessage.CsRdyAll:
                case DawControlMessage.CsSuspend:
                case DawControlMessage.CsBypass:
                case DawControlMessage.CsAssign:
                case DawControlMessage.CsOutput:
                case DawControlMessage.CsInput:

                    // Jog wheel, bank moves and these channel-strip switches go out on the first
                    // port only. The stacked case labels all share this one statement.
                    returnValue = OutgoingMessagePortBehaviour.SendOnFirstPort;
                    break;

                case DawControlMessage.CsDefault:
                case DawControlMessage.CsMute:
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
                
                case DawControlMessage.CsFlip:
                    // These channel-strip, status and automation-mode switches go out on every
                    // port.
                    returnValue = OutgoingMessagePortBehaviour.SendOnAllPorts;
                    break;

                default:
                    // Any message not listed passes straight through.
                    returnValue = OutgoingMessagePortBehaviour.StraightThrough;
                    break;
            }
            return returnValue;
        }
        
        //
        // PROCESS JOYSTICK/JOG WHEEL MESSAGE BEHAVIOUR
        //
        /// <summary> 
        /// Returns the port behaviour of an incoming message.
        /// </summary> 
        /// <param name="message"></param> 
        /// <returns></returns> 
        public static IncomingMessagePortBehaviour SplitFunction(DawControlMessage message)
        {
            // Every incoming message passes straight through, whatever its kind.
            return IncomingMessagePortBehaviour.StraightThrough;
        }
    }
}
