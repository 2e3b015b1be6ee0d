/*
 * Models a GPIO32 device as a stage-box view model made of two power supplies, one temperature
 * sensor, an ownership component with GPOs and a GPIO block. Each part is added as a child and
 * exposed as a named assignable component. The public constructor fixes the GPIO and port counts
 * at 32, and the private one builds all parts.
 */
namespace PRIRORA.GPIO32.ViewModels
{
	using System;
	using System.Collections.ObjectModel;
	using NetworkTypes;
	using NetworkTypes.IODevice;
	using UIFramework;
	using UIFramework.Assigner.Annotations;
	using DraneNo.IODevice.ViewModels;
	using MixedFormatStageBox.ViewModels;
	
	[DeviceClassification("GPIO32", false)]
	[ScopeNamePrefix("NetIoGPIO32.")]
	[ScopeRegularity(Regularity)]
	public class GPIO32_ViewModel : MixedFormatStageBoxViewModel, IOwnable, IHasPsus, IHasGpio
	{
		public GPIO32_ViewModel()
			: this(32, 32)
		{
		}

		private GPIO32_ViewModel(ushort gpioCount, ushort portCount)
		{
			this.Psus = DanteDeviceViewModel.BuildCollection<PsuViewModel>(2, k => new PsuViewModel { Number = k });
			this.TemperatureSensors = DanteDeviceViewModel.BuildCollection<TemperatureSensorViewModel>(1, k => new TemperatureSensorViewModel { Number = k });
			AddChildren(this.Psus);
			AddChildren(this.TemperatureSensors);
			// Both components are created as their interfaces, then cast back to concrete types
			// for the properties and the child list.
			var x0 =
				new DeviceOwnershipWithGposViewModel() as IOwnership;
			var x1 =
				new GpioViewModel(gpioCount, portCount, true, null) as IGpioVm;
			Ownership = x0 as DeviceOwnershipWithGposViewModel;
			Gpio = x1 as GpioViewModel;
			AddChildren(new ViewModel[] { x0 as DeviceOwnershipWithGposViewModel, x1 as GpioViewModel });
		}

		[ScopeRegularSpecifierProperty]
		public int Regular
		{
			get
			{
		        // Index is shifted by one, so Index 0 gives Regular 1.
		        return Index+1;
			}
		}
		
		[AssignableComponent("Ownership")]
		public IOwnership Ownership
		{
		    get;
	        private set;
		}

		[AssignableComponent("GPIO")]
		public IGpioVm Gpio
		{
		    get;
	        private set;
		}

		[AssignableComponent("PSUs")]
		public ReadOnlyObservableCollection<PsuViewModel> Psus
		{
		    get;
	        private set;
		}

		[AssignableComponent("Temperatures")]
		public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors
		{
		    get;
	        private set;
		}
	}
}
