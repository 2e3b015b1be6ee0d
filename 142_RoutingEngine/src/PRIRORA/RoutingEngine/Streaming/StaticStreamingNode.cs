using System.ComponentModel.Composition;
using System.Linq;
using RoutingEngine;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;


// ReSharper disable once CheckNamespace
namespace PRIRORA.RoutingEngine.Streaming
{
    /// <summary>
    ///   StaticStreamingNode implementation.
    /// </summary>
    public class StaticStreamingNode : StreamingNode 
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="StaticStreamingNode" /> class.
        /// </summary>
        /// <param name="hostDomain"> The domain tree of the host. </param>
        /// <param name="state"> The state. </param>
        /// <param name="streams"> The streams handled by this node. </param>
        private StaticStreamingNode(Host hostDomain, RouterStateMachine state, params Stream[] streams) : base(hostDomain, state)
        {
            // Null streams are caught by the assertion before any stream is registered.
            PriroraAssert.Assert(streams != null && PriroraAssert.ForAll(streams, s => s != null));

            foreach (var stream in streams)
            {
                // The result is ignored. A stream belonging to another node is skipped silently.
                AddStream(stream);
            }
        }

        /// <summary>
        ///   Indicates whether or not a given stream is static - that is, whether it is, or can be, managed by a StaticStreamingNode. 
        /// </summary>
        /// <param name="stream"> Stream in question. </param>
        /// <returns> True if stream is static, false otherwise. </returns>
        /// <remarks>  This is a temporary fix to allow dynamic streams to be removed from a DynamicStreamingNode once they are in zero use, 
        ///            without dynamic streams occupying space forever.  We feel this is reasonable since we added dynamic streams AFTER removing
        ///            them, so there is no way someone can reference them, so it is safe to remove/destroy them. </remarks>
        protected override bool StreamIsStatic(Stream stream)
        {
            // Every stream valid for this node counts as static, so DecrementStreamUsage never
            // removes a stream from a static node.
            return ValidateStream(stream);
        }

        /// <summary>
        ///   Used to produce new StaticStreamingNode instances.
        /// </summary>
        [Export]
        [PartCreationPolicy(CreationPolicy.Shared)]
        public sealed class Factory
        {
            private readonly RouterStateMachine routerStateMachine;

            [ImportingConstructor]
            private Factory(RouterStateMachine routerStateMachine)
            {
                // The Factory is a shared part, so one router state machine serves every node it
                // builds.
                this.routerStateMachine = routerStateMachine; 
            }

            public StaticStreamingNode BuildNode(Host hostDomain, params Stream[] streams)
            {
                PriroraAssert.Assert(hostDomain != null, "hostDomain != null");
                PriroraAssert.Assert(streams != null, "streams != null");

                return new StaticStreamingNode(hostDomain, routerStateMachine, streams);
            }
        }
    }
}
