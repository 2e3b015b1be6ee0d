/*
 * Builds a non-leaf node of the routable domains tree. Given a full query result, it creates its
 * child view models through the factory. For leaf children with IO addresses, it puts the parent's
 * display name in front of their extended name. DeepClone copies the node and its whole subtree
 * recursively.
 */
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    public class XyRoutableDomainsBranchViewModel : XyRoutableDomainsViewModel
    {
        /// <summary>
        /// Chains with a null full result, so no children are built here; DeepClone fills Nested
        /// itself.
        /// </summary>
        public XyRoutableDomainsBranchViewModel() : this(RoutingQueryResult.Default, null)
        {
        }

        public XyRoutableDomainsBranchViewModel(RoutingQueryResult routingQueryResult, RoutingQueryResult fullRoutingQueryResult)
            : base(routingQueryResult, fullRoutingQueryResult)
        {
            if (fullRoutingQueryResult != null)
                Nested = CreateNested(this, routingQueryResult.Nested.ToArray(), fullRoutingQueryResult);
        }

        /// <summary>
        /// Example: a parent named "Rack" and an IO leaf named "In1" give the extended name "Rack
        /// In1". The Contains check stops a name that already holds the parent's name from being
        /// prefixed twice. Non-leaf children and non-IO leaves keep their names.
        /// </summary>
        XyRoutableDomainsViewModel[] CreateNested(XyRoutableDomainsViewModel parent, RoutingQueryResult[] nestedResults,
            RoutingQueryResult fullRoutingQueryResult)
        {
            PriroraAssert.Assert(nestedResults != null);
            PriroraAssert.Assert(nestedResults.All(x => x != null));
            PriroraAssert.Assert(fullRoutingQueryResult != null);

            var nested = new XyRoutableDomainsViewModel[nestedResults.Length];
            for (var i = 0; i < nestedResults.Length; i++)
                nested[i] = global::Routing.ViewModels.XyRoutableDomainsViewModelFactory.Build(nestedResults[i], fullRoutingQueryResult);

            foreach (var xyRoutableDomainsViewModel in nested)
            {
                if (!(xyRoutableDomainsViewModel is XyRoutableDomainsLeafViewModel))
                    continue;

                if (xyRoutableDomainsViewModel.Address.IsIO
                    && !xyRoutableDomainsViewModel.ExtendedDisplayName.Contains(parent.DisplayName))
                {
                    xyRoutableDomainsViewModel.ExtendedDisplayName =
                        new StringBuilder(parent.DisplayName).Append(" ").Append(xyRoutableDomainsViewModel.DisplayName).ToString();
                }
            }

            return nested;
        }

        public override XyRoutableDomainsViewModel DeepClone()
        {
            // Uses the parameterless constructor so no children are rebuilt from a query result.
            // Nested is instead cloned child by child, which expects Nested to be non-null.
            var clone = new XyRoutableDomainsBranchViewModel();

            clone.RoutingQueryResult = (RoutingQueryResult)RoutingQueryResult.DeepClone();
            clone.Address = Address;
            clone.Nested = Nested
                .Select(x => x.DeepClone())
                .ToArray();

            clone.DisplayName = string.Copy(DisplayName);
            clone.ExtendedDisplayName = string.Copy(ExtendedDisplayName);

            return clone;
        }
    }
}
