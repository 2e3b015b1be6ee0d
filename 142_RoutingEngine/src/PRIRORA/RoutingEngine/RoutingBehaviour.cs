/*
 * Bundles three settings that stay fixed once built: the failure policy, the replace mode and
 * whether to make an affinity route. From the replace mode it decides, route by route, whether an
 * existing route is to be replaced.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine {
    public sealed class RoutingBehaviour {
        private readonly FailurePolicy  failurePolicy;
        private readonly ReplaceMode    replaceMode;
        private readonly bool           makeAffinityRoute;

        public RoutingBehaviour(FailurePolicy failurePolicy, ReplaceMode replaceMode, bool makeAffinityRoute = false) {
            this.failurePolicy     = failurePolicy;
            this.replaceMode   = replaceMode;
            this.makeAffinityRoute  = makeAffinityRoute;
        }

        /// <summary>
        /// Aborts on failure, replaces nothing and makes no affinity route.
        /// </summary>
        public static readonly RoutingBehaviour DefaultBehaviour
            = new RoutingBehaviour(FailurePolicy.Abort, ReplaceMode.None);

        public FailurePolicy FailurePolicy {
            get { return failurePolicy; }
        }

        public ReplaceMode ReplaceMode {
            get { return replaceMode; }
        }
       
        public bool MakeAffinityRoute {
            get { return makeAffinityRoute; }
        }

        /// <summary>
        /// Only ExternalOnly looks at the route. There the answer comes from IsExternalRoute, which
        /// is true when either endpoint's host ID differs from the local host ID.
        /// </summary>
        public bool ShouldReplace(Route route) {
            if (ReplaceMode == ReplaceMode.All) {
                return true;
            } else if (ReplaceMode == ReplaceMode.None) {
                return false;
            } if (ReplaceMode == ReplaceMode.ExternalOnly) {
                return route.IsExternalRoute();
            } else {
                // An unknown mode triggers the assertion and is treated like None.
                PriroraAssert.Fail("Invalid ReplaceMode.");
                return false;
            }

        }
    }
}
