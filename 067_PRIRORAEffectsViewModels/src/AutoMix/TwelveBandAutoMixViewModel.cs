using System.Linq;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using AttachedCommandBehavior;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels.AutoMix
{
	/// <summary>
	/// This effect supports up to 12 mix 'busses' with independent send levels and true VCA mute logic.
	/// It can also link a number of units to perform extra mixing functions such as cross-feeds.
	/// </summary>
	public class TwelveBandAutoMixViewModel : AutoMixViewModel
	{
		/// <summary>
		/// These label arrays are shared static instances. Consumers must not change them.
		/// </summary>
		private static readonly string[] Labels1To8  = { "1", "2", "3", "4", "5", "6", "7", "8" };
		private static readonly string[] Labels9To12 = { "9", "10", "11", "12" };

		private          EventAssignerControl page2;
		private          EventAssignerControl page1;
		/// <summary>
		/// False shows bands 1-8; true shows bands 9-12.
		/// </summary>
		private bool displayBands9To12;

		/// <summary>Number of bands in a band group</summary>
		public const int BandGroupSize = 8;

		///<summary>
		///Class constructor
		///</summary>
		public TwelveBandAutoMixViewModel() : base(EffectsRackType.TwelveWideAutomix)
		{
			BuildCommands();
		}

		/// <summary>
		/// Flag indicating that bands 9-12 are to be displayed
		/// </summary>
		public bool DisplayBands9To12
		{
			get => displayBands9To12;
			set
			{
				// PropertyChanged is raised only when the value actually changes, so repeated LED
				// reports do not trigger rebinding.
				if(displayBands9To12 != value)
				{
					displayBands9To12 = value;
					OnPropertyChanged("DisplayBands9To12");
				}
			}
		}

		public string[] OverviewLabels1To8 => Labels1To8;

		public string[] OverviewLabels9To12 => Labels9To12;

		/// <summary>
		/// Child MeterViewModels for bands 1-8
		/// </summary>
		public MeterViewModel[] OverviewMeters1To8 => OverviewMeters.Take(BandGroupSize).ToArray();

		/// <summary>
		/// Child MeterViewModels for bands 9-12
		/// </summary>
		public MeterViewModel[] OverviewMeters9To12 => OverviewMeters.Skip(BandGroupSize).Take(4).ToArray();

		public ICommand ToggleDisplayBands9To12Command { get; private set;}

		 public  ICommand ToggleDisplayBands1To8Command { get; private set;}

		/// <summary>
		/// BandViewModels for controls 1-8
		/// </summary>
		public BandViewModel[] Bands1To8 => Bands.Take(BandGroupSize).ToArray();

		/// <summary>
		/// BandViewModels for controls 9-12
		/// </summary>
		public BandViewModel[] Bands9To12 => Bands.Skip(BandGroupSize).Take(4).ToArray();

		private void BuildCommands()
		{
			// Both commands press the console's page switch rather than setting DisplayBands9To12
			// directly. The flag only changes when the console reports the LED state back.
			ToggleDisplayBands9To12Command = new SimpleCommand {ExecuteDelegate = SelectPage2};
			ToggleDisplayBands1To8Command  = new SimpleCommand {ExecuteDelegate = SelectPage1};
		}

		private void OnPage1DisplayChanged(object sender, ValueEventArgs args)
		{
			if(args is not LedValueEventArgs e)
			{
				return;
			}

			// The page 1 LED being on means bands 1-8 are shown, so the flag is the inverse of the
			// LED. Events that are not LedValueEventArgs are ignored.
			DisplayBands9To12 = e.LedStatus != LedStatus.On;
		}

		private void OnPage2DisplayChanged(object sender, ValueEventArgs args)
		{
			if(args is not LedValueEventArgs e)
			{
				return;
			}

			// The page 2 LED being on means bands 9-12 are shown.
			DisplayBands9To12 = e.LedStatus == LedStatus.On;
		}

		/// <summary>
		///     Assign ViewModel commands and events to controls in the specified AssignerScope
		/// </summary>
		/// <param name="assignerScope"></param>
		public override void LoadInScope(AssignerScope assignerScope)
		{
			base.LoadInScope(assignerScope);

			// The null checks ensure each page control is created and subscribed only once.
			// Loading into a second scope keeps the first scope's controls and does not attach the
			// handler twice.
			if(page1 is null)
			{
				page1 = new EventAssignerControl
				(
					$"{assignerScope.NamePrefix}SelectPage1",
					assignerScope.Regularity,
					assignerScope.Regular,
					assignerScope.Index
				);
				page1.DisplayChanged += OnPage1DisplayChanged;
			}
			if(page2 is null)
			{
				page2 = new EventAssignerControl
				(
					$"{assignerScope.NamePrefix}SelectPage2",
					assignerScope.Regularity,
					assignerScope.Regular,
					assignerScope.Index
				);
				page2.DisplayChanged += OnPage2DisplayChanged;
			}
		}

		private void SelectPage2(object parameter)
		{
			// page2 is created only in LoadInScope. Running this command before LoadInScope throws
			// a NullReferenceException.
			page2.Send(SwitchValueEventArgs.Press);
		}

		private void SelectPage1(object parameter)
		{
			page1.Send(SwitchValueEventArgs.Press);
		}
	}
}
