/*
 * A leaf of the routable domains tree: it passes its query result as both the result and the full
 * result, always has an empty Nested array, and carries an addressing scope that must not be null.
 */
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    public sealed class XyRoutableDomainsLeafViewModel : XyRoutableDomainsViewModel
    {
        readonly AddressingScope addressingScope;

        public XyRoutableDomainsLeafViewModel(RoutingQueryResult routingQueryResult, AddressingScope addressingScope)
            : base(routingQueryResult, routingQueryResult)
        {
            PriroraAssert.Assert(addressingScope != null);
            Nested = new XyRoutableDomainsViewModel[] { };
            this.addressingScope = addressingScope;
        }

        public AddressingScope AddressingScope
        {
            get { return addressingScope; }
        }

        public override XyRoutableDomainsViewModel DeepClone()
        {
            // Clones the result and the scope and passes them through the constructor, so the
            // clone goes through the same non-null check; Address and both names are then copied
            // over.
            var clone = new XyRoutableDomainsLeafViewModel((RoutingQueryResult)RoutingQueryResult.DeepClone(), AddressingScope.DeepClone());

            clone.Address = Address;

            clone.DisplayName = string.Copy(DisplayName);
            clone.ExtendedDisplayName = string.Copy(ExtendedDisplayName);

            return clone;
        }
    }
}
