/*
 * Defines the view model for one MADI bridge and the attributes that name its controls. The
 * constructor adds GPIO, device ownership and a reset switch as children, then adds a collection
 * of two PSU view models. Each control attribute puts a fixed prefix, "MadiBridge.Device.",
 * "MadiBridge.GpioInput." or "MadiBridge.GpioOutput.", in front of a control name that defaults to
 * the property name.
 */
using System.Collections.ObjectModel;

using MadiBridge.ViewModels;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

using Annotations = PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MadiBridge.ViewModels
{
	/// <summary>
	/// Scoped in the Dante devices' regularity, so every bridge instance has the same control layout.
	/// </summary>
	[ScopeRegularity(Regularity)]
	[ScopeNamePrefix("NetIoMadiBridge.")]

	[DeviceClassification(name: "MADI Bridge", isInput: false)]
	public sealed class MadiBridgeViewModel : DanteDeviceViewModel, IOwnable, System.ComponentModel.INotifyPropertyChanged, IHasGpio, IHasPsus
	, IResettable
	{
		#region Fields

		private System.Collections.ObjectModel.ReadOnlyObservableCollection<PRIRORA.DraneNo.IODevice.ViewModels.PsuViewModel> psus;
		private PRIRORA.DraneNo.IODevice.ViewModels.IGpioVm gpio;
		private PRIRORA.DraneNo.IODevice.ViewModels.IOwnership ownership;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel reset;

		#endregion Fields

		#region Public Constructors

		public MadiBridgeViewModel() : base()
		{
			// Each assignment expression has the interface type of its property, so it is cast
			// back to the concrete class to fit the ViewModel array.
			AddChildren(
				new UIFramework.ViewModel[]
				{
				(GpioVm)(Gpio = new GpioVm())
				, (MadiBridgeDeviceOwnershipViewModel)(Ownership = new MadiBridgeDeviceOwnershipViewModel())
				, Reset = new LedSwitchAssignerControlViewModel()
				});
			// Added in a second call, after the other children. count: 2 gives two PSUs, and each
			// receives its number through buildOne.
			AddChildren(
				Psus =
					BuildCollection<PsuViewModel>(
						count: 2,
				buildOne:
					number => new PsuViewModel()
					{
						Number = number
					})
				);
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Shifts Index by one, so an Index of 0 gives a Regular of 1.
		/// </summary>
		[Annotations.ScopeRegularSpecifierProperty]
		public int Regular => Index + 1;

		[Annotations.AssignableComponent("PSUs")]
		public ReadOnlyObservableCollection<PsuViewModel> Psus
		{
			get { return psus; }
			private set { psus = value; }
		}

		[Annotations.AssignableComponent("GPIO")]
		public IGpioVm Gpio
		{
			get { return gpio; }
			private set { gpio = value; }
		}

		[Annotations.AssignableComponent("Ownership")]
		public IOwnership Ownership
		{
			get { return ownership; }
			private set { ownership = value; }
		}

		/// <summary>
		/// The control name is "MadiBridge.Device.DeviceReset", not one built from the property
		/// name Reset.
		/// </summary>
		[MadiBridgeDeviceControl("DeviceReset")]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel Reset
		{
			get { return reset; }
			private set { reset = value; }
		}

		#endregion Public Properties
	}
}

namespace MadiBridge.ViewModels
{
	using PRIRORA.UIFramework.Assigner.Annotations;

	internal class MadiBridgeDeviceControlAttribute : AssignableControlAttribute
	{
		/// <summary>
		/// string.Concat joins the prefix and controlName; with controlName "OwnerName" the base
		/// receives "MadiBridge.Device.OwnerName".
		/// </summary>
		public MadiBridgeDeviceControlAttribute(string name, string controlName) : base(name, string.Concat("MadiBridge.Device.", controlName))
		{

		}
		/// <summary>
		/// Uses name as the control name as well.
		/// </summary>
		public MadiBridgeDeviceControlAttribute(string name) : this(name, name)
		{

		}
	}
}

namespace MadiBridge.ViewModels
{
	using PRIRORA.UIFramework.Assigner.Annotations;

	internal class MadiBridgeGpioInputControlAttribute : AssignableControlAttribute
	{
		/// <summary>
		/// Same scheme with the "MadiBridge.GpioInput." prefix; "State" becomes
		/// "MadiBridge.GpioInput.State".
		/// </summary>
		public MadiBridgeGpioInputControlAttribute(string name, string controlName) : base(name, string.Concat("MadiBridge.GpioInput.", controlName))
		{
		}

		public MadiBridgeGpioInputControlAttribute(string name) : this(name, name)
		{

		}
	}
}

namespace MadiBridge.ViewModels
{
	using PRIRORA.UIFramework.Assigner.Annotations;

	internal class MadiBridgeGpioOutputControlAttribute : AssignableControlAttribute
	{
		/// <summary>
		/// Same scheme with the "MadiBridge.GpioOutput." prefix, shared by GpoVm and
		/// GpoOwnershipViewModel.
		/// </summary>
		public MadiBridgeGpioOutputControlAttribute(string name, string controlName) : base(name, string.Concat("MadiBridge.GpioOutput.", controlName))
		{
		}

		public MadiBridgeGpioOutputControlAttribute(string name) : this(name, name)
		{

		}
	}
}
