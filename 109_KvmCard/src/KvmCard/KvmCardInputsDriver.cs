using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;

namespace KvmCard
{
    /// <summary>
    /// Pushes the card's GPI states to the server once the assigner has prepared this control;
    /// before that, states are dropped here and replayed from the GPIO manager on Prepare.
    /// </summary>
    internal class KvmCardInputsDriver : AssignerControl
    {
        private readonly KvmCardGpio m_gpio;
        private bool m_prepared;

        /// <summary>Initializes a new instance of the <see cref="KvmCardInputsDriver" /> class.</summary>
        /// <param name="gpio">The GPIO manager of the card.</param>
        public KvmCardInputsDriver(KvmCardGpio gpio)
            : base("KvmCardInputsDriver", AssignerRegularity.InputsBase, AssignerRegularityHelper.Min(AssignerRegularity.InputsBase), 0)
        {
            m_gpio = gpio;
        }

        /// <summary>Displays the specified e.</summary>
        /// <param name="e">The e.</param>
        public override void Display(ValueEventArgs e)
        {
        }

        /// <summary>Prepares the specified e.</summary>
        /// <param name="e">The e.</param>
        public override void Prepare(PrepareEventArgs e)
        {
            // Set before the replay so PutInputStates does not discard it.
            m_prepared = true;
            // Replays the last states sent before preparation, which were otherwise discarded.
            if (m_gpio.LastSentInputStates != null)
            {
                PutInputStates(m_gpio.LastSentInputStates);
            }
        }

        /// <summary>Puts the input states.</summary>
        /// <param name="inputStates">The input states.</param>
        public void PutInputStates(GpioCollection inputStates)
        {
            // Sending before Prepare is skipped; the caller still records the states so Prepare
            // can resend them.
            if (!m_prepared)
            {
                return;
            }
            Send(new GpioCollectionValueEventArgs(inputStates));
        }
    }
}
