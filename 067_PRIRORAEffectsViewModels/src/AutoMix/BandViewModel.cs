using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

// ReSharper disable CheckNamespace
namespace PRIRORA.Effects.ViewModels.AutoMix
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
	/// <summary>
	/// Represents a single band within an Autmix bussing effectsrack
	/// </summary>
	public class BandViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>Minimum band number</summary>
		public const int MinNumber = 1;

		private readonly int number;

		///<summary>
		///Class constructor
		///</summary>
		public BandViewModel(int number)
		{
			this.number = number;
			AddChildren
			(
				new ViewModel[]
				{
					Meter = new MeterViewModel(),

					Gain = new SelectableRealAssignerControlData(),
						
					In = new LedSwitchAssignerControlViewModel(),
						
					Mute = new LedSwitchAssignerControlViewModel()
				}
			);
		}

		/// <summary>
		/// Band member index
		/// </summary>
		public int Number => number;

		/// <summary>
		/// Per Band Meter
		/// </summary>
		public MeterViewModel Meter { get; private set; }

		/// <summary>
		/// Per Bank Gain Fader
		/// </summary>
		public SelectableRealAssignerControlData Gain { get; private set; }

		/// <summary>
		/// Per Band Enable Switch
		/// </summary>
		public LedSwitchAssignerControlViewModel In { get; private set; }

		/// <summary>
		/// Per Band Mute Switch
		/// </summary>
		public LedSwitchAssignerControlViewModel Mute { get; private set; }

		/// <summary>
		///     Assign ViewModel commands and events to controls in the specified AssignerScope
		/// </summary>
		/// <param name="assignerScope"></param>
		public void LoadInScope(AssignerScope assignerScope)
		{
			// The band number is appended to the control name. For example, band 3's fader becomes
			// "Fader3", and under the scope prefix it is "Panel.Fader3".
			string MassageScopePath(string name) => $"{name}{Number}";

			// Every band uses the same "Panel." prefix, so control names stay unique only while
			// band numbers are unique within one effect.
			assignerScope.Extend($"Panel.").BuildAssignerControls
			(
				new Dictionary<IBuildsAssignerControl, string>
				{
					{ Meter, MassageScopePath("Meter") },
					{ Gain,  MassageScopePath("Fader")  },
					{ In,    MassageScopePath("In")    },
					{ Mute,  MassageScopePath("Mute")  }
				}
			);
		}

		/// <summary>
		///     Dispose -injection, clean up time!
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Child references are cleared only on explicit disposal. Members must not be read
				// after Dispose.
				if (disposing)
				{
					Gain  = null;
					Meter = null;
					In    = null;
					Mute  = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
