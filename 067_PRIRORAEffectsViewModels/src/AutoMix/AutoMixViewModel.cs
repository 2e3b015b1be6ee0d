using System.Linq;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.AutoMix
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
	/// <summary>
	/// Base class for AutoMix type view models
	/// </summary>
	public abstract class AutoMixViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		private readonly EffectsRackType effectType;

		///<summary>
		///Class constructor
		///</summary>
		protected AutoMixViewModel(EffectsRackType effectType)
		{
			// effectType is stored before the bands are built and is never changed afterwards.
			this.effectType = effectType;
			AddChildren
			(
				new ViewModel[]
				{
					Attack  = new SelectableRealAssignerControlData(),
					Release = new SelectableRealAssignerControlData(),
					Gain    = new SelectableRealAssignerControlData(),
					GainLabel = new LabelDisplayViewModel()
				}
			);
			// Bands is assigned here and only set again in Dispose. OverviewMeters and the band
			// group views are read from it, so they are only valid between construction and
			// disposal.
			AddChildren(Bands = BuildBands(effectType));
		}
		
		/// <summary>
		/// AutoMix EffectsRackType
		/// </summary>
		public EffectsRackType EffectType => effectType;

		/// <summary>
		/// Child BandViewModels
		/// </summary>
		public BandViewModel[] Bands { get; private set; }

		/// <summary>
		/// Publicly accessible Attack (Speed) parameter
		/// </summary>
		public SelectableRealAssignerControlData Attack { get; private set; }

		/// <summary>
		/// Publicly accessible Release (Tail) parameter
		/// </summary>
		public SelectableRealAssignerControlData Release { get; private set; }

		/// <summary>
		/// Publicly accessible Gain parameter
		/// </summary>
		public SelectableRealAssignerControlData Gain { get; private set; }

		/// <summary>
		/// Publicly aaccessible post gain fader label
		/// </summary>
		public LabelDisplayViewModel GainLabel { get; private set; }

		/// <summary>
		/// Child MeterViewModels
		/// </summary>
		public MeterViewModel[] OverviewMeters => Bands.Select(band => band.Meter).ToArray();

		/// <summary>
		/// Build per rack type band view models
		/// </summary>
		private static BandViewModel[] BuildBands(EffectsRackType rackType)
		{
			// Any rack type not listed here, including FourWideAutomix, gets 4 bands. Adding a new
			// AutoMix size needs a new entry here.
			var bandCount = rackType switch
			{
				EffectsRackType.EightWideAutomix  => 8,
				EffectsRackType.TwelveWideAutomix => 12,
				EffectsRackType.SixteenWideAutomix => 16,
				EffectsRackType.TwentyFourWideAutomix => 24,
				_ => 4,
			};

			// Bands are numbered from 1, matching BandViewModel.MinNumber. For TwelveWideAutomix the
			// numbers run 1 to 12, and Bands[i].Number is i + 1.
			return Enumerable.Range(1, bandCount).Select(number => new BandViewModel(number)).ToArray();
		}

		/// <summary>
		///     Assign ViewModel commands and events to controls in the specified AssignerScope
		/// </summary>
		/// <param name="assignerScope"></param>
		public virtual void LoadInScope(AssignerScope assignerScope)
		{
			// Effect-wide controls are named under "Control.". For example, Gain binds to
			// "Control.PostGainFader".
			assignerScope.Extend("Control.").BuildAssignerControls
			(
				new Dictionary<IBuildsAssignerControl, string>
				{
					{ Attack,  "Attack" },
					{ Release, "Release" },
					{ Gain,    "PostGainFader" },
					{ GainLabel,    "FaderLabel" }
				}
			);
			
			// Each band then binds its own controls under the "Panel." prefix.
			assignerScope.Load(Bands.AsEnumerable());
		}

		/// <summary>
		///     Dispose -injection, clean up time!
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The finally block runs base.Dispose even if clearing the references throws.
			try
			{
				if(disposing)
				{
					Attack      = null;
					Release     = null;
					Gain        = null;
					GainLabel   = null;
					Bands       = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
