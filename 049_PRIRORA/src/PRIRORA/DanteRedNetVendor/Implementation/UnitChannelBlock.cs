/*
 * Holds one channel's settings from a unit change message. The gains come from big-endian 16-bit
 * fields, the trim is a signed byte and the other settings are raw bytes. All values are set once
 * through the internal constructor.
 */
namespace PRIRORA.DanteRedNetVendor.Implementation {
    public struct UnitChannelBlock {
        /// <summary>
        /// Signed, so wire bytes FF F6 give -10, while HwGain reads its two bytes unsigned.
        /// </summary>
        private readonly short gain;
        private readonly ushort hwGain;
        private readonly byte sourceZ;
        private readonly byte phantom;
        private readonly byte hpf;
        private readonly byte micPad;
        private readonly byte phase;
        private readonly sbyte gainTrim;
        private readonly byte enableTrim;
        
        internal UnitChannelBlock(short gain, ushort hwGain, byte sourceZ, byte phantom, byte hpf, byte micPad, byte phase, sbyte gainTrim, byte enableTrim) {
            this.gain = gain;
            this.hwGain = hwGain;
            this.sourceZ = sourceZ;
            this.phantom = phantom;
            this.hpf = hpf;
            this.micPad = micPad;
            this.phase = phase;
            this.gainTrim = gainTrim;
            this.enableTrim = enableTrim;
        }
        
        public short Gain => gain;

        
        public ushort HwGain => hwGain;

        
        public byte SourceZ => sourceZ;

        
        public byte Phantom => phantom;

        
        public byte Hpf => hpf;

        
        public byte MicPad => micPad;

        
        public byte Phase => phase;

        
        /// <summary>
        /// Signed, so wire value 0xFF gives -1.
        /// </summary>
        public sbyte GainTrim => gainTrim;
        
        public byte EnableTrim => enableTrim;
    }
}
