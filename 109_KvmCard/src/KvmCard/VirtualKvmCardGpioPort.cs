using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;

namespace KvmCard
{
    /// <summary>
    /// Class for handling I/O on a virtual KVM card
    /// </summary>
    internal class VirtualKvmCardGpioPort : KvmCardGpioPort
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("VirtualKvmCardGpioPort", System.Diagnostics.SourceLevels.Information);
        private readonly VirtualKvmCard virtualKvmCard;
        private GpioCollection outputStates;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualKvmCardGpioPort"/> class.
        /// </summary>
        /// <param name="card">The VirtualKvmCard instance</param>
        public VirtualKvmCardGpioPort(VirtualKvmCard card) : base(Tracer)
        {
            virtualKvmCard = card;
        }

        /// <summary>
        /// Method to save GPO data for a virtual KVM
        /// </summary>
        /// <param name="states">GPO states on server</param>
        internal override void ApplyOutputStates(GpioCollection states)
        {
            Tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ApplyOutputStates: Got output states {0}", states);

            // Only stored; nothing here reads it back or forwards it to the virtual card.
            outputStates = states;
        }

        /// <summary>
        /// Stub because we don't generate GpioCollections ourselves for virtual KVMs
        /// </summary>
        /// <param name="gpiOffset">KVM card GPI offset</param>
        /// <param name="gpiStates">GPI states</param>
        public override int ProcessGpiData(ushort gpiOffset, ushort gpiStates)
        {
            // Returns 0 and never sends input states, so LastSentInputStates stays null for a
            // virtual card.
            return 0;
        }
    }
}
