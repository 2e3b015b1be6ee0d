using System;

namespace PRIRORA.DraneNo.Ownership
{
	/// <summary>
	/// Singleton ownership provider that ensures only one provider is able to provide the value.
	/// </summary>
	public class ConfiguredOwnershipProvider : IProvidesConfiguredOwnership
	{
		/// <summary>
		/// Id constant for the shared instance; nothing in this class reads it.
		/// </summary>
		public static readonly ulong SharedDanteInstanceId = 0;

		private static readonly Lazy<ConfiguredOwnershipProvider> m_instance =
			new Lazy<ConfiguredOwnershipProvider>(() => new ConfiguredOwnershipProvider());

		public static ConfiguredOwnershipProvider Instance => m_instance.Value;
		
		private IProvidesConfiguredOwnership m_provider;

		private ConfiguredOwnershipProvider()
		{
			// No creating this one!
		}

		/// <summary>
		/// Customers should define single provider for ownership.
		/// This method ensures from code that only one provider is being used and
		/// subscribes to the <paramref name="provider"/> instance to not need to poll.
		/// </summary>
		public void RegisterProvider(IProvidesConfiguredOwnership provider)
		{
			// Modules should set this only once from their AutoExec and at the right moment.
			UtilsLib.PriroraAssert.Assert(m_provider == null, "Provider already set.");
			
			// The assert runs before this check, so a null argument still trips it once a provider
			// is set, but a null never replaces the current one.
			if (provider == null)
				return;

			m_provider = provider;

			// Handlers forward the inner provider's events, so subscribers attach once to Instance
			// and never need to poll.
			m_provider.OwnershipNameChanged += OwnerNameChanged;
			m_provider.IsOwnershipSharedChanged += OwnershipSharedChanged;
			m_provider.IsActiveOwnerChanged += ActiveOwnerChanged;

			// Raised once after registering so listeners that attached before a provider existed
			// pick up its first values.
			OwnerNameChanged(this, EventArgs.Empty);
			OwnershipSharedChanged(this, EventArgs.Empty);
			ActiveOwnerChanged(this, EventArgs.Empty);
		}

#region IProvidesConfiguredOwnership
		/// <summary>
		/// Until a provider is registered every flag reads false and the name reads null.
		/// </summary>
		public bool IsSharedOwnershipSupported => m_provider?.IsSharedOwnershipSupported ?? false;
		public string OwnershipName => m_provider?.OwnershipName;
		public bool IsOwnershipShared => m_provider?.IsOwnershipShared ?? false;
		public bool IsActiveOwner => m_provider?.IsActiveOwner ?? false;

		public event EventHandler OwnershipNameChanged;
		private void OwnerNameChanged(object sender, EventArgs e)
		{
			OwnershipNameChanged?.Invoke(sender, e);
		}

		public event EventHandler IsOwnershipSharedChanged;
		private void OwnershipSharedChanged(object sender, EventArgs e)
		{
			IsOwnershipSharedChanged?.Invoke(sender, e);
		}

		public event EventHandler IsActiveOwnerChanged;
		private void ActiveOwnerChanged(object sender, EventArgs e)
		{
			IsActiveOwnerChanged?.Invoke(sender, e);
		}
#endregion
	}
}
