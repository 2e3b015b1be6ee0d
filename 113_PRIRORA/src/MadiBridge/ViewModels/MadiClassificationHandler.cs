/*
 * Builds the view-model tree for the general-purpose inputs and outputs of a MADI bridge, and ties
 * the bridge into device classification. GpioRangeVm creates four numbered GpiVm and four numbered
 * GpoVm and adds them as children. Each GpiVm holds one LED-switch control. Each GpoVm holds an
 * LED-switch control plus a GpoOwnershipViewModel with owner name, ownership state and switch.
 * MadiBridgeClassificationHandler returns a new MadiBridgeViewModel when its base class asks for
 * one. The control attributes on the properties turn short names into prefixed control names.
 */
using System;
using System.Linq;
using MadiBridge.ViewModels;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;

using Annotations = PRIRORA.UIFramework.Assigner.Annotations;

namespace MadiBridge.ViewModels
{
	#region Attribute Definitions

	/// <summary>
	/// Carries no data: its constructor takes a string and keeps nothing of it.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		#region Public Constructors

		public AssemblyInfoAttribute(string str)
		{
		}

		#endregion Public Constructors
	}

	#endregion Attribute Definitions
}

namespace PRIRORA.MadiBridge.ViewModels
{
	using PRIRORA.UIFramework.Assigner;

	public class GpioRangeVm : ContainerViewModel, IGpioRangeVm
	{
		#region Fields

		private System.Collections.ObjectModel.ReadOnlyObservableCollection<IGpiVm> gpis;
		private System.Collections.ObjectModel.ReadOnlyObservableCollection<IGpoVm> gpos;

		#endregion Fields

		#region Public Constructors

		/// <summary>
		/// BuildInputsAndOutputs must run first. Until it does, Gpis and Gpos are null, and the
		/// Cast calls below would throw. The casts succeed because every element was created as a
		/// GpiVm or a GpoVm.
		/// </summary>
		public GpioRangeVm()
		{
			BuildInputsAndOutputs();
			AddChildren(Gpis.Cast<GpiVm>());
			AddChildren(Gpos.Cast<GpoVm>());
		}

		#endregion Public Constructors

		#region Public Properties

		[Annotations.AssignableComponent("Inputs")]
		public System.Collections.ObjectModel.ReadOnlyObservableCollection<IGpiVm> Gpis
		{
			get { return gpis; }
			private set { gpis = value; }
		}

		[Annotations.AssignableComponent("Outputs")]
		public System.Collections.ObjectModel.ReadOnlyObservableCollection<IGpoVm> Gpos
		{
			get { return gpos; }
			private set { gpos = value; }
		}

		#endregion Public Properties

		#region Private Methods

		private void BuildInputsAndOutputs()
		{
			// Enumerable.Range(1, 4) yields 1, 2, 3, 4, so there are four inputs numbered from
			// one. The inner ObservableCollection is wrapped and not kept, so the set cannot
			// change after it is built.
			Gpis =
				new System.Collections.ObjectModel.ReadOnlyObservableCollection<IGpiVm>(
					new System.Collections.ObjectModel.ObservableCollection<IGpiVm>(Enumerable.Range(1, 4).Select(number => new GpiVm() { GpiNumber = number }).ToArray()));

			// Same layout for outputs: four GpoVm numbered 1 to 4.
			Gpos =
				new System.Collections.ObjectModel.ReadOnlyObservableCollection<IGpoVm>(
					new System.Collections.ObjectModel.ObservableCollection<IGpoVm>(Enumerable.Range(1, 4).Select(number => new GpoVm() { GpoNumber = number }).ToArray()));
		}

		#endregion Private Methods
	}

	[Annotations.ScopeNamePrefix("Input.")]
	public class GpiVm : ContainerViewModel, IGpiVm, System.ComponentModel.INotifyPropertyChanged
	{
		#region Fields

		private int gpiNumber;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel gpInput;

		#endregion Fields

		#region Public Constructors

		public GpiVm()
		{
			// The LED switch is created, stored in GpInput and added as this input's only child in
			// one expression, so GpInput is set once construction ends.
			this.AddChildren(new UIFramework.ViewModel[] { GpInput = new UIFramework.Assigner.LedSwitchAssignerControlViewModel() });
		}

		#endregion Public Constructors

		#region Public Properties

		[Annotations.ScopeIndexSpecifierProperty]
		public int GpiNumber
		{
			get { return gpiNumber; }
			set { gpiNumber = value; }
		}

		/// <summary>
		/// Gives the control name "MadiBridge.GpioInput.State".
		/// </summary>
		[MadiBridgeGpioInputControl("State")]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel GpInput
		{
			get { return gpInput; }
			private set { gpInput = value; }
		}

		#endregion Public Properties
	}
}

namespace PRIRORA.MadiBridge.ViewModels
{
	using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
	using PRIRORA.DraneNo.IODevice.ViewModels;

	using PRIRORA.UIFramework.Assigner;

	public sealed class GpoOwnershipViewModel : ContainerViewModel, IOwnership, System.ComponentModel.INotifyPropertyChanged
	{
		#region Fields

		private UIFramework.Assigner.LabelDisplayViewModel ownerName;
		private EnumAssignerControlViewModel<PRIRORA.DraneNo.PriroraVendor.Ownership.OwnershipState> localOwnership;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel localOwnershipSwitch;

		#endregion Fields

		#region Public Constructors

		public GpoOwnershipViewModel()
		{
			// Each assignment inside the array sets a private property and passes that same
			// instance to AddChildren. The property and the child therefore refer to one object
			// for each of the three controls.
			this.AddChildren(new UIFramework.ViewModel[] { OwnerName = new UIFramework.Assigner.LabelDisplayViewModel(), LocalOwnership = new EnumAssignerControlViewModel<PRIRORA.DraneNo.PriroraVendor.Ownership.OwnershipState>(), LocalOwnershipSwitch = new UIFramework.Assigner.LedSwitchAssignerControlViewModel() });
		}

		#endregion Public Constructors

		#region Public Properties

		[MadiBridgeGpioOutputControl(nameof(OwnerName))]
		public UIFramework.Assigner.LabelDisplayViewModel OwnerName
		{
			get { return ownerName; }
			private set { ownerName = value; }
		}

		[MadiBridgeGpioOutputControl(nameof(LocalOwnership))]
		public EnumAssignerControlViewModel<PRIRORA.DraneNo.PriroraVendor.Ownership.OwnershipState> LocalOwnership
		{
			get { return localOwnership; }
			private set { localOwnership = value; }
		}

		/// <summary>
		/// The two-argument form keeps the property name but sets the control name to
		/// "MadiBridge.GpioOutput.LocalOwnership.Switch" rather than
		/// "MadiBridge.GpioOutput.LocalOwnershipSwitch".
		/// </summary>
		[MadiBridgeGpioOutputControl(nameof(LocalOwnershipSwitch),"LocalOwnership.Switch")]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel LocalOwnershipSwitch
		{
			get { return localOwnershipSwitch; }
			private set { localOwnershipSwitch = value; }
		}

		#endregion Public Properties
	}
}

namespace PRIRORA.MadiBridge.ViewModels
{
	using PRIRORA.DraneNo.IODevice.ViewModels;

	using PRIRORA.UIFramework.Assigner;

	[Annotations.ScopeNamePrefix("Output.")]
	public class GpoVm : ContainerViewModel, IGpoVm, System.ComponentModel.INotifyPropertyChanged, IOwnable
	{
		#region Fields

		private readonly PRIRORA.MadiBridge.ViewModels.GpoOwnershipViewModel ownership;
		private int gpoNumber;
		private UIFramework.Assigner.LedSwitchAssignerControlViewModel gpOutput;

		#endregion Fields

		#region Public Constructors

		public GpoVm()
		{
			// ownership is readonly, and C# lets the constructor assign it inside this array
			// initializer. It is added as a child next to the output switch.
			this.AddChildren(new UIFramework.ViewModel[] { GpOutput = new UIFramework.Assigner.LedSwitchAssignerControlViewModel(), ownership = new GpoOwnershipViewModel() });
		}

		#endregion Public Constructors

		#region Public Properties

		[Annotations.ScopeIndexSpecifierProperty]
		public int GpoNumber
		{
			get { return gpoNumber; }
			set { gpoNumber = value; }
		}

		/// <summary>
		/// Gives "MadiBridge.GpioOutput.State"; the input's "State" control differs only by its
		/// prefix.
		/// </summary>
		[MadiBridgeGpioOutputControl("State")]
		public UIFramework.Assigner.LedSwitchAssignerControlViewModel GpOutput
		{
			get { return gpOutput; }
			private set { gpOutput = value; }
		}

		[Annotations.AssignableComponent("Ownership")]
		public IOwnership Ownership => ownership;

		#endregion Public Properties
	}
}

namespace PRIRORA.MadiBridge.ViewModels
{
	using DraneNo.IODevice.ViewModels;

	/// <summary>
	/// Classification handler for the MADI Bridge
	/// </summary>
	[DeviceClassification(name: "MADI Bridge", isInput: false)]
	public sealed class MadiBridgeClassificationHandler : DanteDeviceClassificationsHandler
	{
		#region Public Constructors

		public MadiBridgeClassificationHandler()
		{

		}

		#endregion Public Constructors

		#region Protected Methods

		/// <summary>
		/// Returns a new instance on every call; nothing is cached here.
		/// </summary>
		protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
		{
			return new MadiBridgeViewModel();
		}

		#endregion Protected Methods
	}
}
