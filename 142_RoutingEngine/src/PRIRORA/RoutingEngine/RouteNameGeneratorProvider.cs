/*
 * Keeps one route name generator for the whole process, which can be registered once. Until
 * RegisterRouteNameGenerator is called, RouteNameGenerator returns null.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine {
    public static class RouteNameGeneratorProvider {
        private static IGeneratesRouteName routeNameGenerator;

        public static IGeneratesRouteName RouteNameGenerator {
            get { return routeNameGenerator; }
            private set { routeNameGenerator = value; }
        }

        public static void RegisterRouteNameGenerator(IGeneratesRouteName routeNameGenerator) {
            PriroraAssert.Assert(routeNameGenerator != null, "routeNameGenerator != null");
            // A second registration trips this assertion, so the first generator is meant to stay
            // in place.
            PriroraAssert.Assert(RouteNameGenerator == null, "RouteNameGenerator == null");
            RouteNameGenerator = routeNameGenerator;
        }
    }
}
