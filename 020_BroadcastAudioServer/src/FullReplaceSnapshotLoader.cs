/*
 * Supplies MEF with a snapshot loader that reports full-replace loading and routing behaviour set
 * to the Replace failure policy, replacing by destination.
 */
using PRIRORA.AudioServer;
using PRIRORA.RoutingEngine.Snapshotting;
using System.ComponentModel.Composition;
using System;
using PRIRORA.RoutingEngine;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Shared creation means the container hands out one instance to every importer.
    /// </summary>
    [Export(typeof(SnapshotLoader))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FullReplaceSnapshotLoader : SnapshotLoader
    {
        /// <summary>
        /// MEF supplies both arguments when composing, even though the constructor is not public.
        /// </summary>
        [ImportingConstructor]
        FullReplaceSnapshotLoader(SnapshottingContext context, SnapshottedRouteMaker routeMaker)
            : base(context, routeMaker)
        {
        }

        public override SnapshotLoadMode LoadMode
        {
            get { return SnapshotLoadMode.FullReplace; }
        }

        public override RoutingBehaviour Behaviour
        {
            get
            {
                // A new behaviour object is built on each read.
                return new RoutingBehaviour(FailurePolicy.Replace, ReplaceMode.ByDestination, false);
            }
        }
    }
}
