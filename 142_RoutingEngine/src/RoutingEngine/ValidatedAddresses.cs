/*
 * Base for holding validated addresses in their groups plus a flat list of only the component
 * entries, both fixed at construction.
 */
using System.Linq;

namespace RoutingEngine
{
	internal abstract class ValidatedAddresses
	{
		private ValidatedAddress[][] _addresses;

		private ValidatedAddress[] _flattenedAddresses;

		protected ValidatedAddresses(System.Collections.Generic.IEnumerable<ValidatedAddress[]> addressGroups) {
			Addresses = addressGroups.ToArray();
			// Computed once here, so FlattenedAddresses does not follow later edits made inside
			// the group arrays.
			FlattenedAddresses = Addresses.SelectMany(group => group).Where(entry => entry.Address.IsComponent).ToArray();
		}

		public ValidatedAddress[][] Addresses {
			get {
				return _addresses;
			}
			private set {
				_addresses = value;
			}
		}

		public ValidatedAddress[] FlattenedAddresses {
			get {
				return _flattenedAddresses;
			}
			private set {
				_flattenedAddresses = value;
			}
		}
	}
}
