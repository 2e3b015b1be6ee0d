/*
 * Holds the four header fields in wire order: size, message type, unit and sequence. The
 * deserializer fills them from big-endian values without checking them.
 */
namespace PRIRORA.DanteRedNetVendor.Implementation {
    public struct MessageHeader {
        private readonly uint size;
        private readonly Constants.Type type;
        private readonly Constants.Unit unit;
        private readonly uint sequence;
        
        internal MessageHeader(uint size, Constants.Type type, Constants.Unit unit, uint sequence) {
            this.size = size;
            this.type = type;
            this.unit = unit;
            this.sequence = sequence;
        }
        
        /// <summary>
        /// As sent. The composer writes the body length times 4, for example 32 for an 8-byte
        /// command record.
        /// </summary>
        public uint Size => size;
        
        public Constants.Type Type => type;
        
        public Constants.Unit Unit => unit;
        
        public uint Sequence => sequence;
    }
}
