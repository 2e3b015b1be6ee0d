/*
 * Stands in for the GPIO port of a virtual KVM card: output states handed to it are only logged
 * and kept, and register writes report no inputs.
 */
namespace KvmCard
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.Severity;
    using System.Diagnostics;

    internal class VirtualKvmCardGpio : KvmCardGpio
    {
        private readonly PRIRORA.KvmCard.VirtualKvmCard m_kvmCard;
        private GpioCollection m_states;
        /// <summary>
        /// Shared by every instance and also given to the base class, so all virtual ports log
        /// under one source name.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VirtualKvmCardGpioPort", SourceLevels.Information);

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualKvmCardGpio"/> class.
        /// </summary>
        public VirtualKvmCardGpio(PRIRORA.KvmCard.VirtualKvmCard kvmCard)
            : base(s_trace)
        {
            this.m_kvmCard = kvmCard;
        }

        /// <summary>
        /// Stores the GPIO output states.
        /// </summary>
        internal override void SetOutputStates(GpioCollection states)
        {
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "ApplyOutputStates: Got output states {0}",
                states);

            // Replaces any previously held collection rather than merging with it.
            this.m_states = states;
        }

        public override int WriteRegister(ushort eventGpiOffset, ushort eventGpiState)
        {
            // Returns 0 without decoding the word or calling SendInputStates.
            return 0;
        }
    }
}
