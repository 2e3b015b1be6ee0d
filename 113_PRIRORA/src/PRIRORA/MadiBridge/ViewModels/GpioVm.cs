/*
 * Groups a MADI bridge's GPIO. It holds a Fitted LED switch that starts with its LED on, and a
 * GpioRangeVm of four inputs and four outputs; both are added as children in one call.
 */
using System.Linq;

using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;

using Annotations = PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MadiBridge.ViewModels
{
	public class GpioVm : ContainerViewModel, IGpioVm, System.ComponentModel.INotifyPropertyChanged
	{
		#region Fields

		private readonly GpioRangeVm gpioAll;
		private LedSwitchAssignerControlViewModel fitted;

		#endregion Fields

		#region Public Constructors

		public GpioVm()
		{
			AddChildren(
				new UIFramework.ViewModel[]
				{
				Fitted =
					new LedSwitchAssignerControlViewModel()
					{
						BoolLedState = true
					}
				,gpioAll =
						new GpioRangeVm()
				});
		}

		#endregion Public Constructors

		#region Public Properties

		[Annotations.AssignableComponent("IO")]
		public IGpioRangeVm GpioAll => gpioAll;

		/// <summary>
		/// True if any output implements IOwnable. GpioRangeVm fills Gpos only with GpoVm, which
		/// implements IOwnable, so this is true here.
		/// </summary>
		public bool HasOwnership => GpioAll.Gpos.Any(gpo=>gpo is IOwnable);

		public LedSwitchAssignerControlViewModel Fitted
		{
			get { return fitted; }
			private set { fitted = value; }
		}

		#endregion Public Properties
	}
}
