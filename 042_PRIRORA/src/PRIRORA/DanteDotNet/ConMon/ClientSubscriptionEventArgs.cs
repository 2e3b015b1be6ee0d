using System;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// Class to expose client subscription event arguments
    /// </summary>
    public class ClientSubscriptionEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor. May be null, since the constructor does not check it.
        /// </summary>
        readonly ClientSubscription subscription;

        /// <summary>
        /// Construct an arguents wrapper class
        /// </summary>
        /// <param name="subscription"></param>
        public ClientSubscriptionEventArgs( ClientSubscription subscription )
        {
            this.subscription = subscription;
        }

        /// <summary>
        /// Get the subscription
        /// </summary>
        public ClientSubscription Subscription => subscription;
    }
}
