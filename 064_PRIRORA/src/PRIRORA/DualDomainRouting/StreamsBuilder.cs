namespace PRIRORA.DualDomainRouting
{
    using System.Linq;

    using PRIRORA.IODevice;
    using PRIRORA.UtilsLib;

    using RoutingEngine.Streaming;

    /// <summary>
    /// The streams builder class, which builds the pair of <see cref="Stream"/>s for the each
    /// dante device created during configuration collection.
    /// </summary>
    public class StreamsBuilder
    {
        /// <summary>
        /// The <see cref="LocalHostEnvironment"/> instance.
        /// </summary>
        private readonly ISpecifiesLocalHostEnvironment localHostEnvironment;

        /// <summary>
        /// The <see cref="ISpecifiesDualDomainProtocols"/>.
        /// </summary>
        private readonly ISpecifiesDualDomainProtocols dualDomainProtocols;
        
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="localHostEnvironment">
        /// An object containing information about services available on the
        /// local host environment.
        /// </param>
        /// <param name="dualDomainProtocols">
        /// The <see cref="ISpecifiesDualDomainProtocols"/> instance that defines the
        /// port number to be used as the dual domain protocol, and which will be used
        /// when creating and adding the <see cref="IOProtocolDescriptor"/> instances to 
        /// the <see cref="Stream"/>s required to carry the dual domain signals.
        /// </param>
        public StreamsBuilder(ISpecifiesLocalHostEnvironment localHostEnvironment, ISpecifiesDualDomainProtocols dualDomainProtocols)
        {
            PriroraAssert.Assert(localHostEnvironment != null, "StreamsBuilder: localHostEnvironment is null");
            PriroraAssert.Assert(dualDomainProtocols != null, "StreamsBuilder: dualDomainProtocols is null");

            this.localHostEnvironment = localHostEnvironment;
            this.dualDomainProtocols = dualDomainProtocols;
        }

        /// <summary>
        /// The local method that builds the pair of <see cref="Stream"/>s for each local
        /// and remote device combination.
        /// </summary>       
        /// <param name="deviceStreamsBuilder">
        /// The <see cref="DeviceTerminalStreamsBuilder"/> instance that encapsulates 
        /// <see cref="Terminal"/> instances.
        /// </param>
        /// <returns>
        /// An enumeration of <see cref="Stream"/> instances as built by the 
        /// <see cref="DeviceTerminalStreamsBuilder"/>.
        /// </returns>
        public Stream[] BuildStreamsAtDanteDevice(DeviceTerminalStreamsBuilder deviceStreamsBuilder)
        {
            PriroraAssert.Assert(deviceStreamsBuilder != null, "BuildStreamsAtDanteDevice: deviceStreamsBuilder is null");
        
            // The result is copied to an array, so callers get a snapshot that is independent of
            // the builder's enumeration.
            return deviceStreamsBuilder.BuildAllStreams(this.localHostEnvironment, this.dualDomainProtocols).ToArray();
        }
    }
}
