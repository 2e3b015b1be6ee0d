/*
 * Holds the decoded body of a unit change message. It has one UnitChannelBlock per input channel,
 * the selected channel, a 16-bit diff per channel and eight unit status bytes, all in the order
 * the deserializer reads them.
 */
namespace PRIRORA.DanteRedNetVendor.Implementation
{
    public struct UnitChangeMessage {
        private readonly ushort numberOfChannels;
        private readonly UnitChannelBlock[] channelBlocks;
        private readonly uint selectedChannel;
        private readonly ushort[] channelDiffs;
        private readonly byte testLeds;
        private readonly byte nicStateA;
        private readonly byte nicStateB;
        private readonly byte pullUpDown;
        private readonly byte psuStateA;
        private readonly byte psuStateB;
        private readonly byte converterPllState;
        private readonly byte fpLocked;
        
        /// <summary>
        /// The count is stored as given and is not checked against the array lengths; the
        /// deserializer passes 8 along with 8-element arrays. Both arrays are copied, so later
        /// writes to the caller's arrays do not reach this value.
        /// </summary>
        internal UnitChangeMessage(ushort numberOfChannels, UnitChannelBlock[] channelBlocks, uint selectedChannel, ushort[] channelDiffs, byte testLeds, byte nicStateA, byte nicStateB, byte pullUpDown, byte psuStateA, byte psuStateB, byte converterPllState, byte fpLocked) {
            this.numberOfChannels = numberOfChannels;
            this.channelBlocks = new UnitChannelBlock[channelBlocks.Length];
            channelBlocks.CopyTo(this.channelBlocks, 0);
            this.selectedChannel = selectedChannel;
            this.channelDiffs = new ushort[channelDiffs.Length];
            channelDiffs.CopyTo(this.channelDiffs, 0);
            this.testLeds = testLeds;
            this.nicStateA = nicStateA;
            this.nicStateB = nicStateB;
            this.pullUpDown = pullUpDown;
            this.psuStateA = psuStateA;
            this.psuStateB = psuStateB;
            this.converterPllState = converterPllState;
            this.fpLocked = fpLocked;
        }
        
        public ushort NumberOfChannels => numberOfChannels;
        
        /// <summary>
        /// Returns the stored array itself. Copies of this struct share it, so changing an element
        /// through one copy is seen through all of them.
        /// </summary>
        public UnitChannelBlock[] ChannelBlocks => channelBlocks;
        
        public uint SelectedChannel => selectedChannel;
        
        /// <summary>
        /// Like ChannelBlocks, this hands out the stored array, so copies of the struct share it.
        /// </summary>
        public ushort[] ChannelDiffs => channelDiffs;
        
        public byte TestLeds => testLeds;
        
        public byte NicStateA => nicStateA;
        
        public byte NicStateB => nicStateB;
        
        public byte PullUpDown => pullUpDown;
        
        public byte PsuStateA => psuStateA;
        
        public byte PsuStateB => psuStateB;
        
        public byte ConverterPllState => converterPllState;
        
        public byte FpLocked => fpLocked;
    }
}
