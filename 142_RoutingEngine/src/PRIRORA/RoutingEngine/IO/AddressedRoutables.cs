/*
 * Wraps the addressed routables passed as params; All returns that same array, not a copy.
 */
namespace PRIRORA.RoutingEngine.IO
{
    public sealed class AddressedRoutables<TRoutable> where TRoutable : class, IRoutable
    {
        private readonly AddressedRoutable<TRoutable>[] addressCaches;

        public AddressedRoutables(params AddressedRoutable<TRoutable>[] all)
        {
            addressCaches = all;
        }

        public AddressedRoutable<TRoutable>[] All => addressCaches;
    }
}
