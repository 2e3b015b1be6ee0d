using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRouting.IO
{
    /// <summary>
    /// Container for Dante audio sources (output channels) and destinations (input channels)
    /// from a single device.
    /// </summary>
    /// <remarks>
    /// Instances of this class are expected only to be used ephemerally, as a transport
    /// mechanism for discovered audio sources and destinations.  Such instances will be
    /// disposed frequently.  The disposed state of this instance may <em>not</em> be considered
    /// symmetric across successive router divisions; i.e., they may be disposed on some
    /// occasions but not others.  This is to mitigate the dangers posed by impropperly stored
    /// references.  It is not intended to be used as a general purpose dispose-on-last-use
    /// container.
    /// </remarks>
    public class RoutingDeviceAudioSourcesAndDests : DisposableObject
    {
        private RoutingDevice routingDevice;
        private IDanteAudioSource[] danteAudioSources;
        private IDanteAudioDest[] danteAudioDests;

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="RoutingDeviceAudioSourcesAndDests"/> class, wrapping the specified
        /// source and destination sets.
        /// </summary>
        /// <param name="routingDevice">
        /// The <see cref="RoutingDevice"/> providing the source and destination channels
        /// herein.
        /// </param>
        /// <param name="sources">
        /// An initialized set of Dante audio sources from <paramref name="routingDevice" />.
        /// These sources were discovered on the basis of being transmit channels on the
        /// device.
        /// </param>
        /// <param name="dests">
        /// An initialized set of Dante audio destinations from <paramref name="routingDevice" />.
        /// These destinations were discovered on the basis of being receive channels on the
        /// device.
        /// </param>
        /// <remarks>
        /// The caller should ensure that instances are promptly
        /// <see cref="DisposableObject.Dispose">disposed</see> where needed.
        /// </remarks>
        public RoutingDeviceAudioSourcesAndDests(RoutingDevice routingDevice,
                                          IDanteAudioSource[]          sources,
                                          IDanteAudioDest[] dests)
        {
            // The arrays are stored as given, not copied, so the caller should not modify them
            // afterwards.
            this.routingDevice = routingDevice;
            this.danteAudioSources = sources;
            this.danteAudioDests = dests;
        }

        /// <summary>
        /// The source device of the channels in this object.
        /// </summary>
        public RoutingDevice RoutingDevice => routingDevice ?? throw new ObjectDisposedException("AudioSourcesAndDests");

        /// <summary>
        /// The audio sources (output channels) of the Dante device.
        /// </summary>
        public IDanteAudioSource[] Sources =>
            danteAudioSources == null
            ? throw new ObjectDisposedException("AudioSourcesAndDests")
            : (IDanteAudioSource[])danteAudioSources.Clone();

        /// <summary>
        /// The audio destinations (input channels) of the Dante device.
        /// </summary>
        public IDanteAudioDest[] Dests =>
            danteAudioDests == null
            ? throw new ObjectDisposedException("AudioSourcesAndDests")
            : (IDanteAudioDest[])danteAudioDests.Clone();

        /// <see cref="DisposableObject.Dispose(bool)" />
        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Fields are cleared only on explicit disposal; finalizer-driven disposal leaves them,
            // but base disposal always runs.
            try
            {
                if (canDisposeManagedResources)
                {
                    // Clearing the references makes any later property access throw
                    // ObjectDisposedException instead of handing out stale channels.
                    this.routingDevice = null;
                    this.danteAudioSources = null;
                    this.danteAudioDests = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }

    /// <summary>
    /// Arguments for events which transport sets of 
    /// <see cref="RoutingDeviceAudioSourcesAndDests"/> instances.
    /// </summary>
    public class RoutingDeviceAudioSourcesAndDestsEventArgs : EventArgs
    {
        /// <summary>
        /// Backing store for <see cref="RoutingDeviceAudioSourcesAndDests"/>.
        /// </summary>
        private readonly RoutingDeviceAudioSourcesAndDests routingDeviceAudioSourcesAndDests;

        /// <summary>
        /// Instantiates a new 
        /// <see cref="RoutingDeviceAudioSourcesAndDestsEventArgs"/> object.
        /// </summary>
        /// <param name="routingDeviceAudioSourcesAndDests">
        /// The value of <see cref="RoutingDeviceAudioSourcesAndDests" />.
        /// </param>
        public RoutingDeviceAudioSourcesAndDestsEventArgs(RoutingDeviceAudioSourcesAndDests routingDeviceAudioSourcesAndDests) => this.routingDeviceAudioSourcesAndDests = routingDeviceAudioSourcesAndDests;

        /// <summary>
        /// Wrapped <see cref="RoutingDeviceAudioSourcesAndDests" /> instance.
        /// </summary>
        public RoutingDeviceAudioSourcesAndDests RoutingDeviceAudioSourcesAndDests => routingDeviceAudioSourcesAndDests;
    }
}
