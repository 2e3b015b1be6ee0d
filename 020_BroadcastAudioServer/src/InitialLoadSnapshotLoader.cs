/*
 * Gives the routing engine, through MEF, one shared snapshot loader for initial loads, which
 * aborts on failure and replaces all routes.
 */
using System.ComponentModel.Composition;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Snapshotting;

namespace BroadcastAudioServer
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(SnapshotLoader))]
    public class InitialLoadSnapshotLoader : SnapshotLoader {

        /// <summary>
        /// MEF calls this non-public constructor and fills both arguments from its container.
        /// </summary>
        [ImportingConstructor]
        InitialLoadSnapshotLoader(SnapshottingContext valuesDisposed, SnapshottedRouteMaker currentPath) 
            : base(valuesDisposed, currentPath) {
        }

        public override SnapshotLoadMode LoadMode {
            get { return SnapshotLoadMode.InitialLoad; }
        }
        public override RoutingBehaviour Behaviour {
            // Each read builds a new RoutingBehaviour, so callers never share an instance.
            get { return new RoutingBehaviour(FailurePolicy.Abort, ReplaceMode.All, false); }
        }
    }
}
