/*
 * Backs an output channel with an RxChannel, whose name serves as the channel's label. Setting or
 * removing the label issues a set-name or remove-name request on the RxChannel, and its
 * NameChanged event refreshes the label. The displayed name stays the channel number from the base
 * class. Without an RxChannel, both requests return false, so the caller reverts the edit.
 */
using System;
using DanteFacade;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice.Construction;
using ApplyStringRequest = DanteFacade.Routing.ApplyStringRequest;

namespace PRIRORA.DraneNo.IODevice
{
    public abstract class AudioOutputChannel : AudioChannel
    {
        protected AudioOutputChannel( IProvidesChannelDomains domainsProvider )
            : base( domainsProvider )
        {
        }

        public override void RegisterForLabelChanges()
        {
            base.RegisterForLabelChanges();

            if( this.RoutingChannel is RxChannel routingChannel )
                routingChannel.NameChanged += this.RoutingChannel_NameChanged;
        }

        public override void UnregisterForLabelChanges()
        {
            if( this.RoutingChannel is RxChannel routingChannel )
                routingChannel.NameChanged -= this.RoutingChannel_NameChanged;

            base.UnregisterForLabelChanges();
        }

        public override bool RequestSetLabel( string newLabel, Action actionOnFailure )
        {
            if( this.RoutingChannel is RxChannel routingChannel )
            {
                var request = new ApplyStringRequest( newLabel )
                {
                    Callback = RequestCallback,
                };

                // The label is written as the RxChannel name, not as a separate label.
                return routingChannel.RequestSetName( request );
            }

            return false;

            void RequestCallback( ApplyStringRequest completedRequest )
            {
                if( !completedRequest.WasSuccessful )
                    actionOnFailure?.Invoke();
            }
        }

        public override bool RequestRemoveLabel( Action actionOnFailure )
        {
            if( this.RoutingChannel is RxChannel routingChannel )
            {
                var request = new BlankRequest
                {
                    Callback = RequestCallback,
                };

                // Removing the label clears the RxChannel name; a failed request reverts the edit
                // in the same way as in RequestSetLabel.
                return routingChannel.RequestRemoveName( request );
            }

            return false;

            void RequestCallback( Request completedRequest )
            {
                if( !completedRequest.WasSuccessful )
                    actionOnFailure?.Invoke();
            }
        }

        private void RoutingChannel_NameChanged( object sender, EventArgs e )
        {
            // A name change on the routing side counts as a label change here, so the label is
            // refreshed.
            this.RefreshLabel();
        }

        protected override string GenerateLabel()
        {
            if( this.RoutingChannel is RxChannel routingChannel )
                return routingChannel.Name;

            return base.GenerateLabel();
        }
    }
}
