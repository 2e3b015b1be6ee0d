/*
 * Backs a routing details panel that holds assigner controls for bus-type selection, paging, page
 * titles, local pan and backfeed switches, and turns the state of five selection LEDs into display
 * strings and a combined flag. The constructor wires handlers on the selected path and the
 * selection LEDs, creates the child view models and builds the paging commands. Load then binds
 * the paging, title, local pan and backfeed controls to named assigner controls inside one scope,
 * and registers the backfeed regularities with the label monitor. Switching on a bus-type LED
 * updates SelectedBusTypeString and asks the presets view model to offer the routing-options
 * selectables section.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Presets;
using AttachedCommandBehavior;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
	public class RoutingViewModel : SelectablePanelViewModel
	{
		/// <summary>
		/// Filtered once, when the type is first used, from every path regularity into backfeed
		/// owner and backfeed bus sets; Load passes both arrays to PathLabelsMonitor.
		/// </summary>
		private static readonly AssignerRegularity[] s_backfeedOwnerRegularities = PathRegularityConfig.AllPathRegularities.Where(regularity => PathRegularityConfig.HasBackfeedControl(regularity)).ToArray();
		private static readonly AssignerRegularity[] s_backfeedBusRegularities = PathRegularityConfig.AllPathRegularities.Where(regularity => PathRegularityConfig.IsBackfeedBusRegularity(regularity)).ToArray();

		/// <summary>
		/// The five selection LEDs are also exposed through SelectableViewControls, keyed by the
		/// same names as their properties.
		/// </summary>
		private readonly LedSwitchAssignerControlViewModel _auxSelected;
		private readonly LedSwitchAssignerControlViewModel _mixMinusSelected;
		private readonly LedSwitchAssignerControlViewModel _trackSelected;
		private readonly LedSwitchAssignerControlViewModel _masterSelected;
		private readonly LedSwitchAssignerControlViewModel _stemSelected;
		/// <summary>
		/// The same feed list instance is passed to BusSettings in the constructor, so both view
		/// models share it.
		/// </summary>
		private readonly RouteFeedListViewModel _feedPoints;
		/// <summary>
		/// Added as a child in the constructor and bound to the "BackfeedFaderGain" control in
		/// Load.
		/// </summary>
		private readonly SelectableRealAssignerControlData _faderGain;

		public LedSwitchAssignerControlViewModel AuxSelected { get { return _auxSelected; } }
		public LedSwitchAssignerControlViewModel MixMinusSelected { get { return _mixMinusSelected; } }
		public LedSwitchAssignerControlViewModel TrackSelected { get { return _trackSelected; } }
		public LedSwitchAssignerControlViewModel MasterSelected { get { return _masterSelected; } }
		public LedSwitchAssignerControlViewModel StemSelected { get { return _stemSelected; } }

		public AuxesViewModel Auxes { get; private set; }
		public MixMinusBusesViewModel MixMinusBuses { get; private set; }
		public TrackBusesViewModel TrackBuses { get; private set; }
		public StemsViewModel Stems { get; private set; }
		public MastersViewModel Masters { get; private set; }
		public BusSettingsViewModel BusSettings { get; private set; }

		public IntAssignerControlViewModel AuxPaging { get; private set; }
		public IntAssignerControlViewModel MixMinusPaging { get; private set; }
		public IntAssignerControlViewModel TrackBusPaging { get; private set; }
		public IntAssignerControlViewModel StemsPaging { get; private set; }
		public IntAssignerControlViewModel MastersPaging { get; private set; }
		public StringAssignerControlViewModel AuxPageTitle { get; private set; }
		public StringAssignerControlViewModel MixMinusPageTitle { get; private set; }
		public StringAssignerControlViewModel TrackBusPageTitle { get; private set; }
		public StringAssignerControlViewModel StemPageTitle { get; private set; }
		public StringAssignerControlViewModel MasterPageTitle { get; private set; }

		public LedSwitchAssignerControlViewModel MixMinusLocalPan { get; internal set; }
		public LedSwitchAssignerControlViewModel TrackBusLocalPan { get; internal set; }
		public LedSwitchAssignerControlViewModel Lock { get; internal set; }

		public SelectedPathViewModel BaySelectedPath { get; internal set; }
		public RouteFeedListViewModel FeedPoints { get { return _feedPoints; } }

		public RegularityRegularLabellingViewModel BackfeedOwnerLabel { get; internal set; }
		/// <summary>
		/// Reads through BackfeedOwnerLabel, which the constructor assigns, so it is usable once
		/// construction has finished.
		/// </summary>
		public RegularityRegularAssignerControlViewModel BackfeedOwner { get { return BackfeedOwnerLabel.RegularityRegular; } }

		public RegularityRegularLabellingViewModel BackfeedBusLabel { get; internal set; }
		public RegularityRegularAssignerControlViewModel BackfeedBus { get { return BackfeedBusLabel.RegularityRegular; } }

		public LedSwitchAssignerControlViewModel AutoCue { get; internal set; }
		public SelectableRealAssignerControlData FaderGain { get { return _faderGain; } }
		public LedSwitchAssignerControlViewModel FaderToZero { get; internal set; }
		public LedSwitchAssignerControlViewModel Cue { get; internal set; }
		public LedSwitchAssignerControlViewModel Solo { get; internal set; }
		public LedSwitchAssignerControlViewModel Talkback { get; internal set; }
		public LedSwitchAssignerControlViewModel LocalTalkback { get; internal set; }
		public LedSwitchAssignerControlViewModel Tone { get; internal set; }
		public LedSwitchAssignerControlViewModel Ident { get; internal set; }

		public string SelectedPathString { get; private set; }
		public string SelectedBusTypeString { get; private set; }
		
		/// <summary>
		/// Raises a change notification only when the value actually flips, so recomputing it with
		/// an unchanged result from OnGenericSelectionChanged stays silent.
		/// </summary>
		public bool IsTrackOrAuxSelected {
			get { return m_IsTrackOrAuxSelected; }
			set {
				if (value != m_IsTrackOrAuxSelected)
				{
					m_IsTrackOrAuxSelected = value;
					OnPropertyChanged("IsTrackOrAuxSelected");
				}
			}
		}

		bool m_IsTrackOrAuxSelected = false;

		/// <summary>
		/// Shared by every selection handler to switch the preset section shown for routing
		/// options.
		/// </summary>
		PathPresetsViewModel _presets;

		public RoutingViewModel(SelectedPathViewModel selectedPath, PathPresetsViewModel presets
			, RouteFeedListViewModel feedPointsViewModel)
		{
			_presets = presets;
			BaySelectedPath = selectedPath;
			_feedPoints = feedPointsViewModel;

			// Both the path type and the short number rebuild the same string; SelectedPathString
			// stays null until one of them first changes.
			BaySelectedPath.SelectedPathType.ValueChanged += UpdateSelectedPathString;
			BaySelectedPath.SelectedPathShortNumber.ValueChanged += UpdateSelectedPathString;

			// Each LED is assigned to its readonly field inside the initializer, so the field and
			// the dictionary entry hold the same instance.
			SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>() {
				{ "AuxSelected", _auxSelected = new LedSwitchAssignerControlViewModel() },
				{ "MixMinusSelected", _mixMinusSelected = new LedSwitchAssignerControlViewModel() },
				{ "TrackSelected", _trackSelected = new LedSwitchAssignerControlViewModel() },
				{ "MasterSelected", _masterSelected = new LedSwitchAssignerControlViewModel() },
				{ "StemSelected", _stemSelected = new LedSwitchAssignerControlViewModel() } 
			};

			// Subscribed only after the dictionary has created the LEDs; earlier, the properties
			// would return null.
			AuxSelected.BoolLedStateChanged += OnAuxSelectedChanged;
			TrackSelected.BoolLedStateChanged += OnTrackSelectedChanged;
			MixMinusSelected.BoolLedStateChanged += OnMixMinusSelectedChanged;
			StemSelected.BoolLedStateChanged += OnStemSelectedChanged;
			MasterSelected.BoolLedStateChanged += OnMasterSelectedChanged;

			//Setup all our other view models and stuff
			AddChildren(
				Auxes = new AuxesViewModel(),
				MixMinusBuses = new MixMinusBusesViewModel(),
				TrackBuses = new TrackBusesViewModel(),
				Stems = new StemsViewModel(),
				Masters = new MastersViewModel(),
				BusSettings = new BusSettingsViewModel(feedPointsViewModel),

				AuxPaging = new IntAssignerControlViewModel(),
				MixMinusPaging = new IntAssignerControlViewModel(),
				TrackBusPaging = new IntAssignerControlViewModel(),
				StemsPaging = new IntAssignerControlViewModel(),
				MastersPaging = new IntAssignerControlViewModel(),
				AuxPageTitle = new StringAssignerControlViewModel(),
				MixMinusPageTitle = new StringAssignerControlViewModel(),
				TrackBusPageTitle = new StringAssignerControlViewModel(),
				StemPageTitle = new StringAssignerControlViewModel(),
				MasterPageTitle = new StringAssignerControlViewModel(),

				MixMinusLocalPan = new LedSwitchAssignerControlViewModel(),
				TrackBusLocalPan = new LedSwitchAssignerControlViewModel(),
				BackfeedOwnerLabel = new RegularityRegularLabellingViewModel("BackfeedOwner.", "None"),
				BackfeedBusLabel = new RegularityRegularLabellingViewModel("BackfeedBus.", "None"),

				AutoCue = new LedSwitchAssignerControlViewModel(),
				_faderGain = new SelectableRealAssignerControlData(),
				FaderToZero = new LedSwitchAssignerControlViewModel(),
				Cue = new LedSwitchAssignerControlViewModel(),
				Solo = new LedSwitchAssignerControlViewModel(),
				Talkback = new LedSwitchAssignerControlViewModel(),
				LocalTalkback = new LedSwitchAssignerControlViewModel(),
				Tone = new LedSwitchAssignerControlViewModel(),
				Ident = new LedSwitchAssignerControlViewModel()
				);

			// Runs after the children exist, so the paging commands are never exposed before
			// TrackBusPaging and TrackBuses are set.
			SetupCommands();
		}

		private void SetupCommands()
		{
			this.PageTrackBusPrevCommand = new SimpleCommand()
			{
				ExecuteDelegate = PageTrackBusPrev
			};
			this.PageTrackBusNextCommand = new SimpleCommand()
			{
				ExecuteDelegate = PageTrackBusNext
			};
		}

		/// <summary>
		/// The command parameter is ignored by both paging handlers.
		/// </summary>
		public ICommand PageTrackBusPrevCommand { get; private set; }
		public ICommand PageTrackBusNextCommand { get; private set; }

		/// <summary>
		/// Only an LED turning on changes the bus-type string and preset section; turning off keeps
		/// the previous string, but the combined flag is still recomputed.
		/// </summary>
		private void OnMixMinusSelectedChanged(object sender, EventArgs e)
		{
			if (MixMinusSelected.BoolLedState)
			{
				SelectedBusTypeString = "ALL MIX MINUS FEEDS";
				OnPropertyChanged("SelectedBusTypeString");

				_presets.SetAvailableSection(PresetUISection.RoutingOptionsSelectables, "");
			}

			OnGenericSelectionChanged();
		}

		private void OnTrackSelectedChanged(object sender, EventArgs e)
		{
			if (TrackSelected.BoolLedState)
			{
				SelectedBusTypeString = "ALL TRACK BUS FEEDS";
				OnPropertyChanged("SelectedBusTypeString");

				_presets.SetAvailableSection(PresetUISection.RoutingOptionsSelectables, "");
			}

			OnGenericSelectionChanged();
		}

		private void OnAuxSelectedChanged(object sender, EventArgs e)
		{
			if (AuxSelected.BoolLedState)
			{
				SelectedBusTypeString = "AUX ";
				OnPropertyChanged("SelectedBusTypeString");

				_presets.SetAvailableSection(PresetUISection.RoutingOptionsSelectables, "");
			}

			OnGenericSelectionChanged();
		}

		/// <summary>
		/// Unlike the aux, track and mix-minus handlers, this does not recompute
		/// IsTrackOrAuxSelected.
		/// </summary>
		private void OnMasterSelectedChanged(object sender, EventArgs e)
		{
			if (MasterSelected.BoolLedState)
			{
				SelectedBusTypeString = "MASTER ";
				OnPropertyChanged("SelectedBusTypeString");
				_presets.SetAvailableSection(PresetUISection.RoutingOptionsSelectables, "");
			}
		}

		private void OnStemSelectedChanged(object sender, EventArgs e)
		{
			if (StemSelected.BoolLedState)
			{
				SelectedBusTypeString = "STEM ";
				OnPropertyChanged("SelectedBusTypeString");
				_presets.SetAvailableSection(PresetUISection.RoutingOptionsSelectables, "");
			}
		}

		/// <summary>
		/// Joins type and number with a space: type "X" and number "3" give "X 3". A null part
		/// concatenates as empty, so a null type with "3" gives " 3".
		/// </summary>
		private void UpdateSelectedPathString(object sender, EventArgs e)
		{
			string selectedPath = this.BaySelectedPath.SelectedPathType.Value;
			string selectedNumber = this.BaySelectedPath.SelectedPathShortNumber.Value;
			SelectedPathString = selectedPath + " " + selectedNumber;
			OnPropertyChanged("SelectedPathString");
		}

		/// <summary>
		/// Reads both LED states fresh, so it gives the right result whichever handler calls it,
		/// including the mix-minus one.
		/// </summary>
		private void OnGenericSelectionChanged()
		{
			IsTrackOrAuxSelected = TrackSelected.BoolLedState || AuxSelected.BoolLedState;
		}

		/// <summary>
		/// The base load runs first; then scoped child loading and the named bindings both happen
		/// while the scope is alive, before it is disposed at the end of the using block.
		/// </summary>
		public override void Load()
		{
			base.Load();

			using (var scope = new AssignerScope
			{
				Regularity = AssignerRegularity.PinnablePage,
				Regular = 1, Index = 0, NamePrefix = ""
			})
			{
				LoadAllScopedChildren(scope);

				// Each key is bound to the control name given as its value, under the scope's
				// Regularity, Regular and Index settings.
				scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{ this.AuxPaging, "AuxDetails.Paging" },
					{ this.MixMinusPaging, "MixMinusDetails.Paging" },
					{ this.TrackBusPaging, "TrackBusDetails.Paging" },
					{ this.StemsPaging, "StemDetails.Paging" },
					{ this.MastersPaging, "MasterDetails.Paging" },

					{ this.AuxPageTitle, "AuxDetails.PageTitle" },
					{ this.MixMinusPageTitle, "MixMinusDetails.PageTitle" },
					{ this.TrackBusPageTitle, "TrackBusDetails.PageTitle" },
					{ this.StemPageTitle, "StemDetails.PageTitle" },
					{ this.MasterPageTitle, "MasterDetails.PageTitle" },

					{ this.MixMinusLocalPan, "MixMinusLocalPan" },
					{ this.TrackBusLocalPan, "TrackBusLocalPan" },

					{ this.AutoCue, "BackfeedAutoCue" },
					{ this.FaderGain, "BackfeedFaderGain" },
					{ this.FaderToZero, "BackfeedFaderToZero" },
					{ this.Cue, "BackfeedCue" },
					{ this.Solo, "BackfeedSolo" },
					{ this.Talkback, "BackfeedTalkback" },
					{ this.LocalTalkback, "BackfeedLocalTalkback" },
					{ this.Tone, "BackfeedTone" },
					{ this.Ident, "BackfeedIdent" }
				});
			}

			// Called on every Load, with the arrays built once in the static fields.
			PathLabelsMonitor.MonitorRegularities(s_backfeedOwnerRegularities);
			PathLabelsMonitor.MonitorRegularities(s_backfeedBusRegularities);
		}

		/// <summary>
		/// Moves back one page by the number of visible track buses: IntValue 16 with 8 track buses
		/// requests 8. No bounds are applied in this method.
		/// </summary>
		private void PageTrackBusPrev(object parameter)
		{
			TrackBusPaging.RequestSetValue(TrackBusPaging.IntValue - this.TrackBuses.Count);
		}

		/// <summary>
		/// Moves forward by the same step: IntValue 8 with 8 track buses requests 16.
		/// </summary>
		private void PageTrackBusNext(object parameter)
		{
			TrackBusPaging.RequestSetValue(TrackBusPaging.IntValue + this.TrackBuses.Count);
		}
	}
}
