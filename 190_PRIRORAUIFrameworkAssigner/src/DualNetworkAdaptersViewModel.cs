/*
 * Holds a primary and a secondary network adapter settings view model as children of one
 * container, so scope loading and changes to whether settings may be edited go to both from one
 * place.
 */
using Assigner.DataAccess;
using DisplayUtils.DataAccess.Core;
using LoginModals.Core.Attributes;
using UIFramework.Assigner;

namespace PRIRORA.UIFramework.Assigner
{
	public class DualNetworkAdaptersViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		private NetworkAdapterSettingsViewModel primarySettings;
		private NetworkAdapterSettingsViewModel secondarySettings;

		public DualNetworkAdaptersViewModel(string rootName)
		{
			// Names are built by appending to rootName, so "Net." gives "Net.Primary." and
			// "Net.Secondary."; registering them here is what LoadInScope's LoadAllScopedChildren
			// call works on.
			AddChildren(new ViewModel[]
			{
				PrimarySettings = new NetworkAdapterSettingsViewModel(rootName + "Primary."),
				SecondarySettings = new NetworkAdapterSettingsViewModel(rootName + "Secondary.")
			});
		}

		public NetworkAdapterSettingsViewModel PrimarySettings
		{
			get => primarySettings;
			private set => primarySettings = value;
		}

		public NetworkAdapterSettingsViewModel SecondarySettings
		{
			get => secondarySettings;
			private set => secondarySettings = value;
		}

		public void LoadInScope(AssignerScope assignerScope)
		{
			LoadAllScopedChildren(assignerScope);
		}

		/// <summary>
		/// Passes the same flag to both adapters, so they never differ in whether changes are
		/// allowed.
		/// </summary>
		public void UpdateSettingsChangesAllowed(bool allowed)
		{
			PrimarySettings.UpdateSettingsChangesAllowed(allowed);
			SecondarySettings.UpdateSettingsChangesAllowed(allowed);
		}
	}
}
