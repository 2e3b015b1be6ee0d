/*
 * Holds a received command record in wire order: command code, ack, a 16-bit data value already
 * converted from big-endian, ack-request and rc. Values are set once through the internal
 * constructor and exposed read-only.
 */
namespace PRIRORA.DanteRedNetVendor.Implementation
{
    public struct CommandMessage {
        private readonly byte command;
        private readonly byte ack;
        private readonly ushort data;
        private readonly byte ackReq;
        private readonly byte rc;
        
        internal CommandMessage(byte command, byte ack, ushort data, byte ackReq, byte rc) {
            this.command = command;
            this.ack = ack;
            this.data = data;
            this.ackReq = ackReq;
            this.rc = rc;
        }
        
        internal byte Command => command;
        
        internal byte Ack => ack;
        
        internal ushort Data => data;
        
        internal byte AckReq => ackReq;
        
        internal byte Rc => rc;
    }
}
