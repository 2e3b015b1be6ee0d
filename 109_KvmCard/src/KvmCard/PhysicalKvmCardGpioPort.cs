using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;

namespace KvmCard
{
    /// <summary>
    /// Class for handling I/O on a physical KVM card
    /// </summary>
    internal class PhysicalKvmCardGpioPort : KvmCardGpioPort
    {
        private readonly PhysicalKvmCard physicalKvmCard;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalKvmCardGpioPort"/> class.
        /// </summary>
        /// <param name="card">The PhysicalKvmCard instance.</param>
        /// <param name="traceSource">SeverityTraceSource for logging</param>
        public PhysicalKvmCardGpioPort(PhysicalKvmCard card, SeverityTraceSource traceSource) : base(traceSource)
        {
            physicalKvmCard = card;
        }

        /// <summary>
        /// Method to send GPI data to server
        /// </summary>
        /// <param name="gpiOffset">KVM card GPI offset</param>
        /// <param name="gpiStates">Gpis to send</param>
        /// <returns>Return 16 if successful.</returns>
        public override int ProcessGpiData(ushort gpiOffset, ushort gpiStates)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Got GPI data {0} 0x{1:x4}", gpiOffset, gpiStates);

            int firstGate;
            int lastGate;

            // Word 0 carries gates 1..16 and word 1 gates 17..32; any other offset throws.
            if (gpiOffset == 0)
            {
                firstGate = 1;
                lastGate = firstGate + 15;
            }
            else if (gpiOffset == 1)
            {
                firstGate = 17;
                lastGate = firstGate + 15;
            }
            else
            {
                throw new ArgumentOutOfRangeException("gpiOffset", string.Format("gpiOffset {0} is out of range", gpiOffset));
            }

            var gpiList = new List<Gpio>();

            // Bit 0 goes to the first gate; for example offset 1 with 0x0005 turns gates 17 and 19
            // on.
            for (int i = firstGate; i <= lastGate; i++)
            {
                var gpiLevel = ((gpiStates & 0x0001) == 0) ? Gpio.State.Off : Gpio.State.On;
                gpiList.Add(new Gpio(i, gpiLevel));
                gpiStates >>= 1;
            }

            SendInputStates(new GpioCollection(gpiList));

            // Always 16, the number of gates in one word.
            return 16;
        }

        internal override void ApplyOutputStates(GpioCollection outputStates)
        {
           // Gate 16 is most significant bit, gate 1 is least
           ushort statesHigh = 0;
           // Shifts left before each OR, so gate 1 ends in bit 0; gates 1 and 16 on give 0x8001.
           for (int j = 16; j >= 1; j--)
           {
              statesHigh <<= 1;
              if (outputStates.GetGpioState(j) == Gpio.State.On)
              {
                 statesHigh |= 0x0001;
              }
           }

           trace.TraceEvent(TraceEventType.Verbose, 0, "Updating KVM GPO states {0} 0x{1:x4}", 0, statesHigh);

           // Word 0 is sent before word 1, matching the GPI offsets.
           physicalKvmCard.ListConnection(0, statesHigh);

           // Gate 32 is most significant bit, gate 17 is least
           ushort statesLow = 0;
           // Same packing as above, so gate 17 ends in bit 0 of word 1.
           for (int j = 32; j >= 17; j--)
           {
              statesLow <<= 1;
              if (outputStates.GetGpioState(j) == Gpio.State.On)
              {
                 statesLow |= 0x0001;
              }
           }

           trace.TraceEvent(TraceEventType.Verbose, 0, "Updating KVM GPO states {0} 0x{1:x4}", 1, statesLow);

           physicalKvmCard.ListConnection(1, statesLow);
        }
    }
}
