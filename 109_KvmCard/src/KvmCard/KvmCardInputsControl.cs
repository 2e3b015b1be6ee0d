using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;

namespace KvmCard
{
    /// <summary>
    /// Class to expose assigner control for inputs of KVM card
    /// Control id should match what is used in Assigner.xml
    /// </summary>
    internal class KvmCardInputsControl : AssignerControl
    {
        /// <summary>
        /// The port is the source of the last sent input states replayed by Prepare.
        /// </summary>
        private readonly KvmCardGpioPort gpioPort;
        private bool prepared;

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmCardInputsControl"/> class.
        /// </summary>
        /// <param name="port">The KvmCardGpioPort instance</param>
        public KvmCardInputsControl(KvmCardGpioPort port) : base("KvmCardInputsDriver", AssignerRegularity.KvmCardSystem, AssignerRegularityHelper.Min(AssignerRegularity.KvmCardSystem))
        {
            gpioPort = port;
        }

        #region IConfigurablePane Implementation

        /// <summary>
        /// The display function to be called by infrastructure
        /// </summary>
        /// <param name="e">The event args</param>
        public override void Display(ValueEventArgs e)
        {
        }

        /// <summary>
        /// Prepare this to be ready to send/receive data
        /// </summary>
        /// <param name="e"></param>
        public override void Prepare(PrepareEventArgs e)
        {
            // Set before the replay below so that SendInputStates does not drop it.
            prepared = true;

            // Send last known value if we have it
            if (gpioPort.LastSentInputStates != null)
            {
                SendInputStates(gpioPort.LastSentInputStates);
            }
        }
        #endregion

        /// <summary>
        /// Send gate level changes to server
        /// </summary>
        /// <param name="inputStates">The gpio level data</param>
        public void SendInputStates(GpioCollection inputStates)
        {
            // Before Prepare, states are dropped here; the port still records them, so Prepare can
            // replay the latest.
            if (prepared)
            {
                Send(new GpioCollectionValueEventArgs(inputStates));
            }
        }
    }
}
