using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.KvmCard;

namespace KvmCard
{
    /// <summary>
    /// Class to expose assigner control to server for KVM card information
    /// </summary>
    internal class KvmCardInformationControl : AssignerControl
    {
        private bool prepared;

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmCardInformationControl"/> class.
        /// </summary>
        public KvmCardInformationControl() : base("Kvm Card Information", AssignerRegularity.OutputHandler, AssignerRegularityHelper.Min(AssignerRegularity.OutputHandler))
        {
            // Handle changes to SurfaceID
            NetworkConnectionManager.Instance.SurfaceIdChanged += OnSurfaceIdChanged;
        }

        /// <summary>
        /// A new surface ID changes the ID reported with the card, so the list is sent again.
        /// </summary>
        private void OnSurfaceIdChanged(object sender, EventArgs e)
        {
            SendCardInformation();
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
        /// Here we send the KVM card data to the server that is connected
        /// </summary>
        /// <param name="e"></param>
        public override void Prepare(PrepareEventArgs e)
        {
            prepared = true;
            SendCardInformation();
        }
        #endregion

        /// <summary>
        /// Send the KVM card data to the server
        /// </summary>
        public void SendCardInformation()
        {
            // Do not send data if we do not have a connection
            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();
            // Nothing is sent before Prepare or while there is no surface ID.
            if (prepared && surfaceId.HasValue)
            {
                var cards = new List<KvmCardValueEventArgs>();

                // Get the KVM card instance
                var kvmCard = Singleton<KvmCardManager>.Instance.GetKvmCard();

                // With no card, an empty list is still sent, which tells the server there is no
                // card.
                if (kvmCard != null)
                {
                    // Add the serial number and system surface ID to the list of cards
                    cards.Add(new KvmCardValueEventArgs(kvmCard.Serial, (short)surfaceId.Value));
                }

                // Send list of cards to the server
                Send(new KvmCardListValueEventArgs { KvmCardList = cards });
            }
        }
    }
}
