#region Using Directives

using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

using PRIRORA.UtilsLib;

#endregion

namespace ConsoleIO
	{
	/// <summary>
	/// Provides the SubHost I/O domains of a host by their SubHostID. A SubHost that is not mapped on the host is
	/// created with a default title and layers.
	/// </summary>
	internal sealed class GroupContext : DisposableObject
		{
		private Host _host;
		private Dictionary<SubHostID, SubHost> _mefSubHosts;

		public GroupContext(Host host)
			{
			_host = host;
			// The map is built once here, so sub-hosts added to the host later are not seen by
			// this instance.
			_mefSubHosts = _host.BuildMapOfConsoleSubHostsToIds();
			}

		public SubHost GetSubHost(SubHostID subHostId)
			{
			// A sub-host found in the host's map takes precedence; only an unmapped ID gets a
			// newly created default.
			return GetExportedSubHost(subHostId) ?? CreateDefaultSubHost(subHostId);
			}

		private SubHost GetExportedSubHost(SubHostID subHostId)
			{
            return _mefSubHosts.TryGetValueOrDefault(subHostId, null);
			}

		private SubHost CreateDefaultSubHost(SubHostID subHostId)
			{
			ILabelsSubHost lblHost = SubHostLabellersRegistry.Instance.GetLabeller(subHostId); // avoids MEF
			// The labeller's title is used when one is registered; otherwise the ID's default
			// title is used.
			string title = ((lblHost == null) ? subHostId.GetDefaultTitle() : lblHost.Title);// avoids MEF
			return new SubHost(_host, (ushort) subHostId, title) { Layers = subHostId.GetLayers() };
			}

		#region Dispose Methods

		/// <summary>
		/// Overridden to specify what is to be disposed in addition to the members of <see cref="DisposableObject"/>.
		/// </summary>
		/// <param name="canDisposeManagedResources">
		/// If true, managed resources are to be disposed.
		/// </param>
		protected override void Dispose(bool canDisposeManagedResources)
			{
			try
				{
				if (canDisposeManagedResources)
					{
					_host = null;
					_mefSubHosts = null;
					}
				}
			finally
				{
				// The base dispose runs even when clearing the fields throws.
				base.Dispose(canDisposeManagedResources);
				}
			}

		#endregion
		}
	}
