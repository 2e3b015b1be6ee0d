/*
 * Models an A16.D16 stage box as a tree of child view models. These are 16 analogue inputs and
 * outputs with microphone input types, 16 digital AES inputs and outputs, 4 GPIO inputs and
 * outputs, two power supplies and one temperature sensor. The public constructor passes these
 * fixed counts to the private one, which builds each child, stores it in a property and hands it
 * to AddChildren.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRORA.A16_D16.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.A16_D16.ViewModels
{
	/// <inheritdoc />
	[DeviceClassification("A16.D16", false)]
	[ScopeRegularity(Regularity)]
	[ScopeNamePrefix("NetIoA16D16.")]
	public class A16_D16_ViewModel
		: MixedFormatStageBoxViewModel, IOwnable, INotifyPropertyChanged,
		  IHasPsus, IHasOperatingLevel, IHasChannels, IHasAesChannels, IHasGpio
	{
		#region View model constructors

		/// <summary>Constructor</summary>
		public A16_D16_ViewModel()
		:
			this(
			16, 16, Constants.AnalogueAudioChannelInputsWithMic,
			16, 16,
			4, 4
		)
		{
		}

		private A16_D16_ViewModel(ushort analogueInputCount, ushort analogueOutputCount, ushort[] analogueMicTypes,
			ushort digitalInputCount, ushort digitalOutputCount, ushort gpioInputCount,
			ushort gpioOutputCount)
		{
			// The PSU collection is built with two entries and the sensor collection with one,
			// before both are passed to AddChildren.
			Psus =
				DanteDeviceViewModel.BuildCollection<PsuViewModel>
				(
					2, (num) => new PsuViewModel{ Number = num }
				);

			TemperatureSensors = DanteDeviceViewModel.BuildCollection<TemperatureSensorViewModel>
			(
				1, (num) => new TemperatureSensorViewModel { Number = num }
			);


			AddChildren(Psus);
			AddChildren(TemperatureSensors);

			// Each argument assigns its property and passes the same object on. The casts are
			// needed because an assignment expression has the property's interface type, so
			// without them AddChildren would get IOperatingLevel, IOwnership and so on rather than
			// the concrete view models.
			AddChildren
			(
				(OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
				(Ownership = new DeviceOwnershipWithChannelsAndGposViewModel()) as DeviceOwnershipWithChannelsAndGposViewModel,

				(Channels = new AnalogueChannelsViewModel
				(
					analogueInputCount,
					analogueOutputCount,
					analogueMicTypes,
					allowsHeadroomChange:false
				)) as AnalogueChannelsViewModel,
				(AesChannels = new DigitalChannelsViewModel(digitalInputCount, digitalOutputCount)) as DigitalChannelsViewModel,
				(Gpio = new GpioViewModel(gpioInputCount, gpioOutputCount, allowsSourceAndOperatingLevelConfiguration:true)) as GpioViewModel
			);
		}

		/// <summary>One-based regular specifier</summary>
		[ScopeRegularSpecifierProperty]
		public int Regular
		{
			// Turns the zero-based Index into a one-based value, so Index 0 gives Regular 1 and
			// Index 3 gives 4.
			get { return Index + 1; }
		}

		#endregion


		#region View model properties

		/// <summary>Operating Level (Fixed)</summary>
		[AssignableComponent("OperatingLevel")]
		public IOperatingLevel OperatingLevel
		{
			get;
			// Assigned only in the constructor, so each component stays the same object for the
			// view model's lifetime.
			private set;
		}

		/// <summary>Ownership properties</summary>
		[AssignableComponent("Ownership")]
		public IOwnership Ownership
		{
			get;
			private set;
		}

		/// <summary>Analogue channel properties</summary>
		[AssignableComponent("Channels")]
		public IChannelsVm Channels
		{
			get;
			private set;
		}

		/// <summary>Digital channel properties</summary>
		[AssignableComponent("AesChannels")]
		public IAesChannelsVm AesChannels
		{
			get;
			private set;
		}

		/// <summary>GPIO properties</summary>
		[AssignableComponent("GPIO")]
		public IGpioVm Gpio
		{
			get;
			private set;
		}

		/// <summary>Inbuilt Power (Fixed)</summary>
		[AssignableComponent("PSUs")]
		public ReadOnlyObservableCollection<PsuViewModel> Psus
		{
			get;
			// Being a ReadOnlyObservableCollection, it lets outside code observe the PSUs but not
			// add or remove any.
			private set;
		}


		/// <summary>Temperature Sensors (Fixed)</summary>
		[AssignableComponent("Temperatures")]
		public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors
		{
			get;
			private set;
		}

		#endregion

	} // class A16_D16_ViewModel
} // namespace PRIRORA.A16_D16.ViewModels
