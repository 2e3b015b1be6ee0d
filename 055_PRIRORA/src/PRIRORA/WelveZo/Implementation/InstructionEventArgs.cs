/*
 * Event payload carrying an Instruction with the channel type and direction it relates to.
 * Direction defaults to RX when omitted. All three values are fixed at construction and are
 * exposed read-only.
 */
using System;
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation
{
    public class InstructionEventArgs : EventArgs
    {
        public InstructionEventArgs(Instruction instruction, ChannelType channelType, ChannelDirection direction =
ChannelDirection.RX)
        {
            this.instruction = instruction;
            this.channelType = channelType;
            this.direction = direction;
        }

        public Instruction Instruction => instruction;

        public ChannelType ChannelType => channelType;

        public ChannelDirection Direction => direction;

        private readonly Instruction instruction;

        private readonly ChannelType channelType;

        private readonly ChannelDirection direction;
    }
}
