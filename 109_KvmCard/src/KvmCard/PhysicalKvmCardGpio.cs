/*
 * Translates between 16-bit register words and numbered GPIO states for a physical KVM card.
 * WriteRegister decodes one incoming word into sixteen input states and passes them on through
 * SendInputStates. SetOutputStates packs output states 1 to 32 into two words and hands each one
 * to the card along with its block index. Both directions use the same layout: block 0 covers
 * GPIOs 1 to 16, block 1 covers GPIOs 17 to 32, and the lowest-numbered GPIO of a block sits in
 * bit 0.
 */
namespace KvmCard
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.Severity;

    internal class PhysicalKvmCardGpio : KvmCardGpio
    {
        /// <summary>
        /// Card that receives the packed output words; it is set only by the constructor.
        /// </summary>
        private readonly PRIRORA.KvmCard.PhysicalKvmCard m_kvmCard;

        public PhysicalKvmCardGpio(
            PRIRORA.KvmCard.PhysicalKvmCard kvmCard,
            SeverityTraceSource featureTrace)
            : base(featureTrace)
        {
            this.m_kvmCard = kvmCard;
        }

        public override int WriteRegister(
            ushort eventGpiOffset,
            ushort eventGpiState)
        {
            m_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Got GPI data {0} 0x{1:x4}",
                eventGpiOffset,
                eventGpiState);

            int first;
            int second;
            // Only block indices 0 and 1 exist; any other offset throws before a collection is
            // built, so no inputs are reported for it.
            if (eventGpiOffset == 0)
            {
                first = 1;
                second = 16;
            }
            else if (eventGpiOffset == 1)
            {
                first = 17;
                second = 32;
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "gpiOffset",
                    string.Format("gpiOffset {0} is out of range", eventGpiOffset));
            }

            var states = new List<Gpio>();

            // Bit 0 belongs to the first GPIO of the block and the word is shifted right on each
            // pass, so offset 1 with 0x0003 yields GPIOs 17 and 18 Set and GPIOs 19 to 32 NotSet.
            for (var i = first; i <= second; ++i)
            {
                Gpio.State gpiState = (eventGpiState & 1) == 0 ? Gpio.State.NotSet : Gpio.State.Set;
                states.Add(new Gpio(i, gpiState));
                eventGpiState>>= 1;
            }

            this.SendInputStates(new GpioCollection(states));
            // Reports sixteen decoded inputs whatever the word held.
            return 16;
        }

        internal override void SetOutputStates(GpioCollection states)
        {
            // Send the first block of 16 states first
            ushort stateMask = 0;
            // Walking from 16 down to 1 while shifting left leaves input 1 in bit 0, mirroring the
            // decoding in WriteRegister; if only inputs 1 and 3 are High the word is 0x0005.
            for (var i = 16; i >= 1; --i)
            {
                stateMask <<= 1;
                if (states.GetGpioState(i) == Gpio.State.Set)
                {
                    stateMask |= 1;
                }
            }

            m_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating KVM GPO states {0} 0x{1:x4}",
                0,
                stateMask);

            this.m_kvmCard.ChangeAssistant(
                0,
                stateMask);

            // Now send the second block
            stateMask = 0;
            // Packs the same way as the first block, so GPIO 17 lands in bit 0 and GPIO 32 in bit
            // 15.
            for (var i = 32; i >= 17; --i)
            {
                stateMask <<= 1;

                if (states.GetGpioState(i) == Gpio.State.Set)
                {
                    stateMask |= 1;
                }
            }

            m_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "Updating KVM GPO states {0} 0x{1:x4}",
                1,
                stateMask);

            // The block index passed here matches the offset WriteRegister accepts for the same
            // GPIO range.
            this.m_kvmCard.ChangeAssistant(
                1,
                stateMask);
        }
    }
}
