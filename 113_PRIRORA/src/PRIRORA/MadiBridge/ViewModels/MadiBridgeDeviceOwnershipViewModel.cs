/*
 * Holds the device-wide ownership controls of a MADI bridge: owner name, local ownership state and
 * its switch, plus three further switches named OwnAllUnownedGpos, OwnOrTakeAllGpos and
 * ReleaseAllOwnedGpos. The constructor creates all six and adds them as children in a single call.
 * Every property is tagged so that its control name starts with "MadiBridge.Device.".
 * GpoOwnershipViewModel tags its matching first three controls with the GPIO-output prefix
 * instead.
 */
using MadiBridge.ViewModels;
using PRIRORA.MadiBridge.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MadiBridge.ViewModels
{
	public sealed class MadiBridgeDeviceOwnershipViewModel : ContainerViewModel, IOwnership, System.ComponentModel.INotifyPropertyChanged, IHasOwnershipGpos
	{
		#region Fields

		private UIFramework.Assigner.LabelDisplayViewModel ownerName;
		private EnumAssignerControlViewModel<OwnershipState> localOwnership;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel localOwnershipSwitch;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel ownAllUnownedGpos;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel ownOrTakeAllGpos;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel releaseAllOwnedGpos;

		#endregion Fields

		#region Public Constructors

		public MadiBridgeDeviceOwnershipViewModel()
		{
			// Each assignment sets a private property and passes the same instance to AddChildren,
			// so the properties and the children stay the same objects.
			this.AddChildren(new UIFramework.ViewModel[] { OwnerName = new UIFramework.Assigner.LabelDisplayViewModel(), LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(), LocalOwnershipSwitch = new UIFramework.Assigner.LedSwitchAssignerControlViewModel(), OwnAllUnownedGpos = new UIFramework.Assigner.LedSwitchAssignerControlViewModel(), OwnOrTakeAllGpos = new UIFramework.Assigner.LedSwitchAssignerControlViewModel(), ReleaseAllOwnedGpos = new UIFramework.Assigner.LedSwitchAssignerControlViewModel() });
		}

		#endregion Public Constructors

		#region Public Properties

		[MadiBridgeDeviceControl(nameof(OwnerName))]
		public UIFramework.Assigner.LabelDisplayViewModel OwnerName
		{
			get { return ownerName; }
			private set { ownerName = value; }
		}

		[MadiBridgeDeviceControl(nameof(LocalOwnership))]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
		{
			get { return localOwnership; }
			private set { localOwnership = value; }
		}

		/// <summary>
		/// The explicit control name becomes "MadiBridge.Device.LocalOwnership.Switch". The other
		/// properties reuse their own name, so OwnerName becomes "MadiBridge.Device.OwnerName".
		/// </summary>
		[MadiBridgeDeviceControl(nameof(LocalOwnershipSwitch),"LocalOwnership.Switch")]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel LocalOwnershipSwitch
		{
			get { return localOwnershipSwitch; }
			private set { localOwnershipSwitch = value; }
		}

		[MadiBridgeDeviceControl(nameof(OwnAllUnownedGpos))]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel OwnAllUnownedGpos
		{
			get { return ownAllUnownedGpos; }
			private set { ownAllUnownedGpos = value; }
		}

		[MadiBridgeDeviceControl(nameof(OwnOrTakeAllGpos))]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel OwnOrTakeAllGpos
		{
			get { return ownOrTakeAllGpos; }
			private set { ownOrTakeAllGpos = value; }
		}

		[MadiBridgeDeviceControl(nameof(ReleaseAllOwnedGpos))]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos
		{
			get { return releaseAllOwnedGpos; }
			private set { releaseAllOwnedGpos = value; }
		}

		#endregion Public Properties
	}
}
