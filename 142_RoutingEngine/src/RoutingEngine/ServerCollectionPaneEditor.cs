/*
 * Disposable holder for an addressed routes specifier and the router taken from the owning
 * snapshotting context. ToString renders the specifier. Disposing with managed resources nulls
 * both references, so ToString or any reader of AddressedRoutesSpecifier fails after disposal.
 */
namespace RoutingEngine
{
	using PRIRORA.IONet;
	using PRIRORA.RoutingEngine;
	using PRIRORA.RoutingEngine.Snapshotting;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	internal class ServerCollectionPaneEditor : DisposableObject
	{
		#region Construction

		public ServerCollectionPaneEditor(SnapshottingContext ownerContext, AddressedRoutesSpecifier request)
		{
			this.AddressedRoutesSpecifier = request;
			// Only the router is kept from ownerContext; the context itself is not held.
			this.Router = ownerContext.Router;
		}

		#endregion Construction

		#region Properties

		public AddressedRoutesSpecifier AddressedRoutesSpecifier
		{
			get { return this.addresses; }
			private set { this.addresses = value; }
		}

		public Router Router
		{
			get { return this.rtg; }
			private set { this.rtg = value; }
		}

		#endregion Properties

		#region Operations

		public override string ToString()
		{
			return this.AddressedRoutesSpecifier.ToDecoratedString(DecoratedStringFlags.IncludeAll);
		}

		#endregion Operations

		#region DisposableObject operations

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// References are cleared only on managed disposal, and the finally block ensures
				// base.Dispose runs even if clearing throws.
				if (canDisposeManagedResources)
				{
					this.AddressedRoutesSpecifier = null;
					this.Router = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}

		#endregion DisposableObject Operations

		#region Data

		private AddressedRoutesSpecifier addresses;

		private Router rtg;

		#endregion Data
	}
}
