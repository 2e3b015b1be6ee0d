using System.Linq;

namespace RoutingEngine
{
	/// <summary>
	/// Keeps the address groups as given plus a flat list of only the component entries.
	/// </summary>
	internal abstract class ClientSettingsPluginEventArgs
	{
		private IconOptionsPluginEventArgs[][] _addresses;

		private IconOptionsPluginEventArgs[] _flattenedAddresses;

		protected ClientSettingsPluginEventArgs(System.Collections.Generic.IEnumerable<IconOptionsPluginEventArgs[]> addressGroups) {
			Addresses = addressGroups.ToArray();
			// Entries whose address is not a component are dropped from the flat list but kept in
			// Addresses.
			FlattenedAddresses = Addresses.SelectMany(group => group).Where(entry => entry.Address.IsComponent).ToArray();
		}

		public IconOptionsPluginEventArgs[][] Addresses {
			get {
				return _addresses;
			}
			private set {
				_addresses = value;
			}
		}

		public IconOptionsPluginEventArgs[] FlattenedAddresses {
			get {
				return _flattenedAddresses;
			}
			private set {
				_flattenedAddresses = value;
			}
		}
	}
}
