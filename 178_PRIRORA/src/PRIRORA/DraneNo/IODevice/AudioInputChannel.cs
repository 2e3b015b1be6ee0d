/*
 * Backs an input channel with a TxChannel from the routing layer. A label edit becomes a set-label
 * or remove-label request on that TxChannel, and a failed request triggers the caller's revert.
 * The TxChannel's LabelsChanged event refreshes the label. When RoutingChannel is not a TxChannel,
 * both requests return false and naming falls back to the base class.
 */
using System;
using System.Linq;
using DanteFacade;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice.Construction;
using ApplyStringRequest = DanteFacade.Routing.ApplyStringRequest;

namespace PRIRORA.DraneNo.IODevice
{
    public abstract class AudioInputChannel : AudioChannel
    {
        protected AudioInputChannel( IProvidesChannelDomains domainsProvider )
            : base( domainsProvider )
        {
        }

        public override void RegisterForLabelChanges()
        {
            base.RegisterForLabelChanges();

            if( this.RoutingChannel is TxChannel routingChannel )
                routingChannel.LabelsChanged += this.RoutingChannel_LabelsChanged;
        }

        public override void UnregisterForLabelChanges()
        {
            // Unsubscribes in the reverse order of RegisterForLabelChanges.
            if( this.RoutingChannel is TxChannel routingChannel )
                routingChannel.LabelsChanged -= this.RoutingChannel_LabelsChanged;

            base.UnregisterForLabelChanges();
        }

        public override bool RequestSetLabel( string newLabel, Action actionOnFailure )
        {
            if( this.RoutingChannel is TxChannel routingChannel )
            {
                var request = new ApplyStringRequest( newLabel )
                {
                    Callback = RequestCallback,
                };

                return routingChannel.RequestSetLabel( request );
            }

            // False tells the caller that no request was sent, so the caller schedules the revert
            // itself.
            return false;

            // Runs when the routing layer completes the request; only an unsuccessful result
            // triggers the revert.
            void RequestCallback( ApplyStringRequest completedRequest )
            {
                if( !completedRequest.WasSuccessful )
                    actionOnFailure?.Invoke();
            }
        }

        public override bool RequestRemoveLabel( Action actionOnFailure )
        {
            if( this.RoutingChannel is TxChannel routingChannel )
            {
                var request = new BlankRequest
                {
                    Callback = RequestCallback,
                };

                return routingChannel.RequestRemoveLabel( request );
            }

            return false;

            void RequestCallback( Request completedRequest )
            {
                if( !completedRequest.WasSuccessful )
                    actionOnFailure?.Invoke();
            }
        }

        private void RoutingChannel_LabelsChanged( object sender, EventArgs e )
        {
            this.RefreshLabel();
        }

        protected override string GenerateName()
        {
            if( this.RoutingChannel is TxChannel routingChannel )
                return routingChannel.Name.Replace( "(Compensated)", "(Comp)" );

            return base.GenerateName();
        }

        protected override string GenerateLabel()
        {
            if( this.RoutingChannel is TxChannel routingChannel )
                return routingChannel.Labels.Values.FirstOrDefault();

            return base.GenerateName();
        }
    }
}
