/*
 * Maps a DAW control message and DAW type to a port behaviour for MCU connections. The outgoing
 * rule is a fixed list with one Cubase special case. The incoming rule passes meter, name,
 * scribble and V-Pot LED messages straight through and derives every other case from the outgoing
 * rule, so changing the outgoing mapping also changes incoming routing.
 */
using PRIRORA.NetworkTypes;

namespace DawControl
{
    internal static class McuMessagePortBehaviour
    {
        /// <summary>
        /// The twelve listed messages give SingleSourcePort for every DAW, EdShift depends on the
        /// DAW, and any message not listed falls to MasterOnlyPort.
        /// </summary>
        public static PRIRORA.DawControl.OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawType dawType, PRIRORA.DawControl.DawControlMessage message)
        {
            switch (message)
            {
                case PRIRORA.DawControl.DawControlMessage.Solo:
                case PRIRORA.DawControl.DawControlMessage.Cut:
                case PRIRORA.DawControl.DawControlMessage.RecReady:
                case PRIRORA.DawControl.DawControlMessage.ChVSel:
                case PRIRORA.DawControl.DawControlMessage.ChVPot:
                case PRIRORA.DawControl.DawControlMessage.Select:
                case PRIRORA.DawControl.DawControlMessage.Touched:
                case PRIRORA.DawControl.DawControlMessage.FaderToZero:
                case PRIRORA.DawControl.DawControlMessage.Fader:
                case PRIRORA.DawControl.DawControlMessage.RecRdyAll:
                case PRIRORA.DawControl.DawControlMessage.AllFaderToZero:
                case PRIRORA.DawControl.DawControlMessage.SelFadersToZero:
                    return PRIRORA.DawControl.OutgoingMessagePortBehaviour.SingleSourcePort;

                case PRIRORA.DawControl.DawControlMessage.EdShift:
                    // Only Cubase gets SingleSourcePort for EdShift; LogicPro, Ableton, StudioOne
                    // and any other DAW type get MasterOnlyPort.
                    return (dawType == DawType.Cubase) ? 
                        PRIRORA.DawControl.OutgoingMessagePortBehaviour.SingleSourcePort : 
                        PRIRORA.DawControl.OutgoingMessagePortBehaviour.MasterOnlyPort;

                default:
                    return PRIRORA.DawControl.OutgoingMessagePortBehaviour.MasterOnlyPort;
            }
        }

        public static PRIRORA.DawControl.IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawType dawType, PRIRORA.DawControl.DawControlMessage message)
        {
            // Only Cubase makes this false, so for Cubase the default branch below always returns
            // StraightThrough.
            var firstPortIsMaster = dawType != DawType.Cubase;

            switch (message)
            {
                case PRIRORA.DawControl.DawControlMessage.MetersLeft:
                case PRIRORA.DawControl.DawControlMessage.MetersRight:
                case PRIRORA.DawControl.DawControlMessage.ChName:
                case PRIRORA.DawControl.DawControlMessage.ChScrib:
                case PRIRORA.DawControl.DawControlMessage.MeterPeakHoldLeft:
                case PRIRORA.DawControl.DawControlMessage.MeterPeakHoldRight:
                case PRIRORA.DawControl.DawControlMessage.MeterOverloadLeft:
                case PRIRORA.DawControl.DawControlMessage.MeterOverloadRight:
                case PRIRORA.DawControl.DawControlMessage.ChVPotLed:
                    return PRIRORA.DawControl.IncomingMessagePortBehaviour.StraightThrough;

                default:
                    // Worked cases: LogicPro with EdShift gives MasterOnlyPort and a master first
                    // port, so FirstPortUpdatesAll. Cubase with EdShift gives StraightThrough. Any
                    // DAW with Fader gives SingleSourcePort, so StraightThrough.
                    var outgoingBehaviour = GetOutgoingMessagePortBehaviour(dawType, message);
                    return firstPortIsMaster && outgoingBehaviour == PRIRORA.DawControl.OutgoingMessagePortBehaviour.MasterOnlyPort 
                        ? PRIRORA.DawControl.IncomingMessagePortBehaviour.FirstPortUpdatesAll 
                        : PRIRORA.DawControl.IncomingMessagePortBehaviour.StraightThrough;
            }
        }
    }
}
