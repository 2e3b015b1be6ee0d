/*
 * Builds one shared, fixed set of Blacklight port view models, one per redundancy rank, card
 * number and port index, and offers lookups over it by DSP core rank and card. The static
 * constructor fills All first and then splits it into main and backup arrays, which the static
 * getters copy out. Primary ports also get device type and split-mode controls and forward
 * configured device type changes as an event. Load binds the children to named assigner controls
 * in the port's scope.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
	public sealed class BroadcastBlacklightPortViewModel : BlacklightPortViewModel
	{
		public static BroadcastBlacklightPortViewModel[] All { get; }
		public static BroadcastBlacklightPortViewModel[] MainDspCoreBlacklightPorts { get; }
		public static BroadcastBlacklightPortViewModel[] BackupDspCoreBlacklightPorts { get; }

		static BroadcastBlacklightPortViewModel()
		{
			// Max is passed as the count to Enumerable.Range, so card numbers run from Min to Min
			// + Max - 1.
			var cardNumbers = new
			{
				Min = AssignerRegularityHelper.Min(AssignerRegularity.BlacklightPort),
				Max = AssignerRegularityHelper.NumRegulars(AssignerRegularity.BlacklightPort),
			};

			// Ordering is rank in enum order, then card, then port 0 and 1; for example, two ranks
			// and a count of 4 cards give 2 x 4 x 2 = 16 ports.
			All =
				Enum.GetValues(typeof(RedundancyRank)).Cast<object>()
				.SelectMany(_ => Enumerable.Range(cardNumbers.Min, cardNumbers.Max), (rank, card) => new { redunancyRank = rank, cardNumber = card })
				.SelectMany(_ => Enumerable.Range(0, 2), (_, port) => Create((RedundancyRank)_.redunancyRank, (short)_.cardNumber, port))
				.ToArray();

			// Must come after All is assigned, since both filters read it.
			MainDspCoreBlacklightPorts = All.Where(_ => _.m_dspCoreRedundancyRank == RedundancyRank.Main).ToArray();
			BackupDspCoreBlacklightPorts = All.Where(_ => _.m_dspCoreRedundancyRank == RedundancyRank.Backup).ToArray();
		}

		public static BroadcastBlacklightPortViewModel[] GetPrimaryPortsByDspCoreRedundancyRank(RedundancyRank dspCoreRedundancyRank)
		{
			return GetPortsByDspCoreRedundancyRank(dspCoreRedundancyRank).Where(_ => _.IsPrimaryPort).ToArray();
		}

		public static BroadcastBlacklightPortViewModel[] GetPortsByDspCoreRedundancyRank(RedundancyRank dspCoreRedundancyRank)
		{
			switch (dspCoreRedundancyRank)
			{
				// ToArray returns a new array on each call, so callers cannot replace entries in
				// the cached arrays.
				case RedundancyRank.Main: return MainDspCoreBlacklightPorts.ToArray();
				case RedundancyRank.Backup: return BackupDspCoreBlacklightPorts.ToArray();
				// Any rank other than Main or Backup throws instead of returning an empty result.
				default: throw new InvalidOperationException(string.Format("Invalid RedundancyRank: {0}", dspCoreRedundancyRank));
			}
		}

		/// <summary>
		/// Filters by the base Number property; a cardNumber with no match gives an empty array.
		/// </summary>
		public static BroadcastBlacklightPortViewModel[] GetRedundantPortPairPerBlacklightCardNumber(RedundancyRank dspCoreRedundancyRank, int cardNumber)
		{
			return GetPortsByDspCoreRedundancyRank(dspCoreRedundancyRank)
				.Where(_ => _.Number == cardNumber)
				.ToArray();
		}

		public string HcLinkDisplayString { get { return "HC Link"; } }

		readonly LedAssignerControlViewModel m_lock;
		readonly RedundancyAssignerControlViewModel m_redundancy;
		readonly ValueDisplayStringViewModel m_deviceName;
		readonly ValueDisplayStringViewModel m_deviceTotalInputVtlCount;
		readonly ValueDisplayStringViewModel m_deviceTotalOutputVtlCount;
		readonly BlacklightDeviceTypeViewModel m_configuredDeviceType;
		readonly BoolAssignerControlViewModel m_hcSplitMode;

		/// <summary>
		/// Backing delegate for an event that hides the base one; it is raised only from
		/// OnConfiguredDeviceTypeValueChanged.
		/// </summary>
		EventHandler m_configuredDeviceTypeChanged;
		new public event EventHandler ConfiguredDeviceTypeChanged
		{
			add { m_configuredDeviceTypeChanged += value; }
			remove { m_configuredDeviceTypeChanged -= value; }
		}

		public LedAssignerControlViewModel Lock { get { return m_lock; } }
		public RedundancyAssignerControlViewModel Redundancy { get { return m_redundancy; } }
		public ValueDisplayStringViewModel DeviceName { get { return m_deviceName; } }
		public ValueDisplayStringViewModel DeviceTotalInputVtlCount { get { return m_deviceTotalInputVtlCount; } }
		public ValueDisplayStringViewModel DeviceTotalOutputVtlCount { get { return m_deviceTotalOutputVtlCount; } }
		public BlacklightDeviceTypeViewModel ConfiguredDeviceType { get { return m_configuredDeviceType; } }
		public BoolAssignerControlViewModel IsInSplitMode { get { return m_hcSplitMode; } }

		/// <summary>
		/// On non-primary ports ConfiguredDeviceType is null, so both getters fall back to the
		/// default device type value.
		/// </summary>
		public bool ConfiguredDeviceIsInternalDanteHcCard { get { return (ConfiguredDeviceType?.Value ?? default(BlacklightDeviceType)).DeviceIsInternalDanteHcCard(); } }
		public string ConfiguredDeviceTypeDisplayString { get { return (ConfiguredDeviceType?.Value ?? default(BlacklightDeviceType)).GetDeviceTypeDisplayString(); } }

		/// <summary>
		/// Private, so instances come only through Create, which the static constructor calls for
		/// every combination.
		/// </summary>
		BroadcastBlacklightPortViewModel(RedundancyRank dspCoreRedundancyRank, short cardNumber, int number = 0)
			: base(dspCoreRedundancyRank, cardNumber, number)
		{
			AddChildren(new UIFramework.ViewModel[]
			{
				m_lock = new LedAssignerControlViewModel(),
				m_redundancy = new RedundancyAssignerControlViewModel(),

				m_deviceName = new ValueDisplayStringViewModel(),
				m_deviceTotalInputVtlCount = new ValueDisplayStringViewModel(),
				m_deviceTotalOutputVtlCount = new ValueDisplayStringViewModel(),
			});

			// On non-primary ports m_configuredDeviceType and m_hcSplitMode stay null, and so do
			// the ConfiguredDeviceType and IsInSplitMode properties.
			if (IsPrimaryPort)
			{
				AddChildren(new UIFramework.ViewModel[]
				{
					m_configuredDeviceType = new BlacklightDeviceTypeViewModel(),
					DetectedDeviceType = new BlacklightDeviceTypeViewModel(),
					m_hcSplitMode = new BoolAssignerControlViewModel(),
				});

				// Because only primary ports subscribe, only they raise
				// ConfiguredDeviceTypeChanged.
				ConfiguredDeviceType.ValueChanged += OnConfiguredDeviceTypeValueChanged;
			}
		}

		internal static BroadcastBlacklightPortViewModel Create(RedundancyRank dspCoreRedundancyRank, short cardNumber, int number)
		{
			return new BroadcastBlacklightPortViewModel(dspCoreRedundancyRank, cardNumber, number);
		}

		void OnConfiguredDeviceTypeValueChanged(object sender, EventArgs e)
		{
			// Raises the event before PropertyChanged, so event listeners see the change first.
			m_configuredDeviceTypeChanged?.Invoke(this, EventArgs.Empty);
			OnPropertyChanged("ConfiguredDeviceTypeDisplayString");
		}

		public override void Load()
		{
			// Base loading runs before the scope is fetched and this port's own controls are
			// bound.
			base.Load();

			var scope = GetScope();

			if (IsPrimaryPort)
			{
				scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{ DetectedDeviceType, "BlacklightDeviceType" },
					{ ConfiguredDeviceType, "ConfiguredBlacklightDeviceType" },
					{ DeviceName, "DanteHcDeviceName" },
					{ DeviceTotalInputVtlCount, "DanteHcDeviceInputVtlCount" },
					{ DeviceTotalOutputVtlCount, "DanteHcDeviceOutputVtlCount" },
					{ DeviceIpAddresses, "DanteHcDeviceIpAddress" },
					{ IsInSplitMode, "HcSplitMode" },
				});
			}

			// Lock and redundancy controls are bound for every port, primary or not.
			scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{ Lock, "BlacklightPortSignalLock" },
				{ Redundancy, "BlacklightPortRedundancy" },
			});
		}
	}
}
