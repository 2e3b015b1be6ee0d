using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;

namespace KvmCard
{
    /// <summary>
    /// Class to expose assigner control for sending the KVM display connections to the server
    /// </summary>
    internal class KvmConnectionControl : AssignerControl
    {
        private bool prepared;
        /// <summary>
        /// Null until SetDisplayConnections is first called; Prepare then sends nothing.
        /// </summary>
        private KvmDisplayConnections? displayConnections;

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmConnectionControl"/> class.
        /// </summary>
        public KvmConnectionControl() : base("Kvm Connection Control", AssignerRegularity.OutputHandler, AssignerRegularityHelper.Min(AssignerRegularity.OutputHandler))
        {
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
        /// Here we send the KVM connections to the primary server that is connected
        /// </summary>
        /// <param name="e"></param>
        public override void Prepare(PrepareEventArgs e)
        {
            prepared = true;
            SendDisplayConnections();
        }

        /// <summary>
        /// Send the Kvm display connections to the servers
        /// </summary>
        private void SendDisplayConnections()
        {
            if (displayConnections != null)
            {
                // Sent only once a value exists, whether from Prepare or a later set.
                Send(new EnumValueEventArgs<KvmDisplayConnections>(displayConnections.Value));
            }
        }

        #endregion
        public void SetDisplayConnections(KvmDisplayConnections connections)
        {
            // Stored even before Prepare so that Prepare can send the latest value.
            displayConnections = connections;

            if (prepared)
            {
                SendDisplayConnections();
            }
        }
    }
}
