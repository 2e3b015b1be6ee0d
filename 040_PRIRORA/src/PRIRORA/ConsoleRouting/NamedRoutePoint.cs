using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting
{
    /// <summary>
    /// Used by Warehouse to differntiate between interchangeable routing points of the same
    /// type, for instance, multiple dsp destinations, or video inputs. 
    /// </summary>
    public struct NamedRoutePoint
    {
        /// <summary> The routing point's name.</summary>
        public readonly string Name;

        /// <summary> The routing point type.</summary>
        public readonly NetworkTypes.RoutingAssignerArgs.RoutingPoint RoutingPoint;

        /// <summary> The index of the routing point on its routing point type.</summary>
        public readonly int Index;

        /// <summary>Constructor.</summary>
        /// <param name="name">Name of the routing point</param>
        /// <param name="routingPoint">Routing point type.</param>
        /// <param name="index">Index of the routing point.</param>
        public NamedRoutePoint(string name, NetworkTypes.RoutingAssignerArgs.RoutingPoint routingPoint, int index = 0)
        {
            // The name must be non-empty and the type not Invalid. Index is not checked and
            // defaults to 0.
            PriroraAssert.Assert(!string.IsNullOrEmpty(name), "!String.IsNullOrEmpty(name)");
            PriroraAssert.Assert(routingPoint != NetworkTypes.RoutingAssignerArgs.RoutingPoint.Invalid, "routingPoint != RoutingPoint.Invalid");
            Name = name;
            RoutingPoint = routingPoint;
            Index = index;
        }

        /// <summary>
        /// Copies the routable's route name and point type, so a routable with an empty RouteName
        /// fails the constructor assertion.
        /// </summary>
        public static NamedRoutePoint BuildFromRoutable(IRoutable routable, int index = 0)
        {
            return new NamedRoutePoint(routable.RouteName, routable.RoutingPoint, index);
        }

        public override string ToString()
        {
            return string.Format("Name: {0}, RoutingPoint: {1}, Index: {2}", Name, RoutingPoint, Index);
        }
    }
}
