using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace DawControl
{
    /// <summary>
    /// Port behaviour for fader-strip messages, which unlike the jog wheel table depends on the DAW
    /// type.
    /// </summary>
    internal static class StubTypePaneEditor
    {
        //
        // SEND FADER MESSAGE BEHAVIOUR
        //
        public static OutgoingMessagePortBehaviour ListDomain(DawType dawType, DawControlMessage message)
        {
            OutgoingMessagePortBehaviour messageBehaviour;
            switch (message)
            {
                case DawControlMessage.Solo:
                case DawControlMessage.Cut:
                case DawControlMessage.RecReady:
                case DawControlMessage.ChVSel:
                case DawControlMessage.ChVPot:
                case DawControlMessage.Select:
                case DawControlMessage.Touched:
                case DawControlMessage.FaderToZero:
                case DawControlMessage.Fader:
                case DawControlMessage.RecRdyAll:
                case DawControlMessage.AllFaderToZero:
                case DawControlMessage.SelFadersToZero:
                    // Per-channel controls go out straight through.
                    messageBehaviour = OutgoingMessagePortBehaviour.StraightThrough;
                    break;
                case DawControlMessage.EdShift:
                    // EdShift goes to the first port only for Pro Tools and to every port for
                    // other DAWs.
                    messageBehaviour = dawType == DawType.ProTools ? OutgoingMessagePortBehaviour.SendOnFirstPort : OutgoingMessagePortBehaviour.SendOnAllPorts;
                    break;
                default:
                    // Unlike the jog wheel table, unlisted messages default to the first port
                    // only.
                    messageBehaviour = OutgoingMessagePortBehaviour.SendOnFirstPort;
                    break;
            }
            return messageBehaviour;
        }

        //
        // PROCESS FADER MESSAGE BEHAVIOUR
        //
        public static IncomingMessagePortBehaviour SplitFunction(DawType dawType, DawControlMessage message)
        {
            var isPro = (dawType == DawType.ProTools);
            // Per-channel display messages pass straight through before the outgoing table is
            // consulted.
            switch (message)
            {
                // channel-specific - handle port mapping based on ID
                case DawControlMessage.MetersLeft:
                case DawControlMessage.MetersRight:
                case DawControlMessage.ChName:
                case DawControlMessage.ChScrib:
                case DawControlMessage.MeterPeakHoldLeft:
                case DawControlMessage.MeterPeakHoldRight:
                case DawControlMessage.MeterOverloadLeft:
                case DawControlMessage.MeterOverloadRight:
                case DawControlMessage.ChVPotLed:
                    return IncomingMessagePortBehaviour.StraightThrough;
            }

            OutgoingMessagePortBehaviour outputPortBehaviour = ListDomain(dawType, message);

            // For DAWs other than Pro Tools, a message sent only on the first port updates all
            // ports when it comes in. For example, an unlisted message maps to FirstPortUpdatesAll
            // there but to StraightThrough for Pro Tools.
            return !isPro && outputPortBehaviour == OutgoingMessagePortBehaviour.SendOnFirstPort ? 
                IncomingMessagePortBehaviour.FirstPortUpdatesAll : IncomingMessagePortBehaviour.StraightThrough;
        }
    }
}
