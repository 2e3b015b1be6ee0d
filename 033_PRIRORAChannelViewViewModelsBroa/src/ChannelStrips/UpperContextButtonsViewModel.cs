/*
 * Holds the upper context controls: six bus-kind switches, a fader mute LED, five bus route
 * indicators and six view-selected switches. Five of the switches, all but faders, forward their
 * BoolLedStateChanged through BusButtonSelectionChange with the original sender. LoadInScope
 * builds everything in three passes on one extended scope. The first pass builds the LED and the
 * indicators. The second builds the buttons after the scope's Regular is mapped from screen strip
 * to surface strip for this channel view. The third builds the view-selected switches under
 * another name prefix.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIConfig;
using PRIRORA.ViewModel;
using System;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class UpperContextButtonsViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		#region Immutable

        /// <summary>
        /// Fixed at construction and used only to map the scope's Regular value during LoadInScope.
        /// </summary>
        private readonly int _channelView;
        private readonly LedSwitchAssignerControlViewModel _fadersViewSelected;
        private readonly LedSwitchAssignerControlViewModel _masterViewSelected;
        private readonly LedSwitchAssignerControlViewModel _trackViewSelected;
        private readonly LedSwitchAssignerControlViewModel _stemViewSelected;
        private readonly LedSwitchAssignerControlViewModel _mixMinusViewSelected;
        private readonly LedSwitchAssignerControlViewModel _auxViewSelected;

        #endregion
        /// <summary>
        /// Raised when the master, track, stem, mix-minus or aux button changes its LED state;
        /// FadersButton is not subscribed, so its changes never raise this event.
        /// </summary>
        public event EventHandler BusButtonSelectionChange;

        public UpperContextButtonsViewModel(int channelView)
        {
            _channelView = channelView;

			FadersButton = new LedSwitchAssignerControlViewModel();
			FadersMuteLed = new LedAssignerControlViewModel();

			MasterButton = new LedSwitchAssignerControlViewModel();
            MasterButton.BoolLedStateChanged += OnBusButtonSelectionChange;
            // Each indicator pairs the regularity for its bus kind with the master-router LED
            // colour, and all five share that colour.
            MastersIndicator = new BusRoutesIndicatorViewModel(AssignerRegularity.NonDryMixMaster, LedColourType.MasterRouter);

			TrackButton = new LedSwitchAssignerControlViewModel();
            TrackButton.BoolLedStateChanged += OnBusButtonSelectionChange;
            TracksIndicator = new BusRoutesIndicatorViewModel(AssignerRegularity.TrackInputs, LedColourType.MasterRouter);

			StemButton = new LedSwitchAssignerControlViewModel();
            StemButton.BoolLedStateChanged += OnBusButtonSelectionChange;
            StemsIndicator = new BusRoutesIndicatorViewModel(AssignerRegularity.NonDryStem, LedColourType.MasterRouter);

			MixMinusButton = new LedSwitchAssignerControlViewModel();
            MixMinusButton.BoolLedStateChanged += OnBusButtonSelectionChange;
            MixMinusesIndicator = new BusRoutesIndicatorViewModel(AssignerRegularity.MixMinusOutput, LedColourType.MasterRouter);

			AuxButton = new LedSwitchAssignerControlViewModel();
            AuxButton.BoolLedStateChanged += OnBusButtonSelectionChange;
            AuxesIndicator = new BusRoutesIndicatorViewModel(AssignerRegularity.NonDryAux, LedColourType.MasterRouter);

            // The view-selected switches have no event subscriptions here; they are only exposed
            // through read-only properties and built in the last load pass.
            _fadersViewSelected = new LedSwitchAssignerControlViewModel();
            _masterViewSelected = new LedSwitchAssignerControlViewModel();
            _trackViewSelected = new LedSwitchAssignerControlViewModel();
            _stemViewSelected = new LedSwitchAssignerControlViewModel();
            _mixMinusViewSelected = new LedSwitchAssignerControlViewModel();
            _auxViewSelected = new LedSwitchAssignerControlViewModel();
        }

        public LedSwitchAssignerControlViewModel FadersButton { get; private set; }
		public LedAssignerControlViewModel FadersMuteLed { get; private set; }

        public LedSwitchAssignerControlViewModel MasterButton { get; private set; }
        public BusRoutesIndicatorViewModel MastersIndicator { get; private set; }

        public LedSwitchAssignerControlViewModel TrackButton { get; private set; }
        public BusRoutesIndicatorViewModel TracksIndicator { get; private set; }

        public LedSwitchAssignerControlViewModel StemButton { get; private set; }
        public BusRoutesIndicatorViewModel StemsIndicator { get; private set; }

        public LedSwitchAssignerControlViewModel MixMinusButton { get; private set; }
        public BusRoutesIndicatorViewModel MixMinusesIndicator { get; private set; }

        public LedSwitchAssignerControlViewModel AuxButton { get; private set; }
        public BusRoutesIndicatorViewModel AuxesIndicator { get; private set; }

        public LedSwitchAssignerControlViewModel FadersViewSelected
        {
            get { return _fadersViewSelected; }
        }

        public LedSwitchAssignerControlViewModel MasterViewSelected
        {
            get { return _masterViewSelected; }
        }

        public LedSwitchAssignerControlViewModel TrackViewSelected
        {
            get { return _trackViewSelected; }
        }

        public LedSwitchAssignerControlViewModel StemViewSelected
        {
            get { return _stemViewSelected; }
        }

        public LedSwitchAssignerControlViewModel MixMinusViewSelected
        {
            get { return _mixMinusViewSelected; }
        }

        public LedSwitchAssignerControlViewModel AuxViewSelected
        {
            get { return _auxViewSelected; }
        }

        #region Helpers

        private void OnBusButtonSelectionChange(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            var handler = BusButtonSelectionChange;
            if (handler != null)
                handler(sender, e);
        }
        #endregion

        #region Construction

        public void LoadInScope(AssignerScope assignerScope)
        {
            var globalButtons = assignerScope.Extend("UpperPanelButtons.");

            // This pass runs before Regular or NamePrefix are touched, so the LED and indicators
            // are built with the scope's values exactly as Extend returned them.
            globalButtons.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			    {
				    { FadersMuteLed, "FaderMuteLed" },

				    { MastersIndicator, "MasterRouteInRegulars" },
                    { TracksIndicator, "TrackRouteInRegulars" },
                    { StemsIndicator, "StemRouteInRegulars" },
			        { MixMinusesIndicator, "MixMinusRouteInRegulars" },
			        { AuxesIndicator, "AuxRouteInRegulars" }
			    });

            // Regular is reassigned on the shared scope object, so both later passes use the
            // mapped value; moving this line after the second pass would build the buttons with
            // the unmapped value.
            globalButtons.Regular = UISizes.ScreenStripToSurfaceStrip(globalButtons.Regular, _channelView);
            // The button pass replaces the name prefix set up by Extend with this fixed one.
            globalButtons.NamePrefix = "GlobalStripControls.UpperPanelButtons.";

            globalButtons.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			    {
				    { FadersButton, "FadersButtonSelected" },
				    { MasterButton, "MasterButtonSelected" },
				    { TrackButton, "TrackButtonSelected" },
                    { StemButton, "StemButtonSelected" },
                    { MixMinusButton, "MixMinusButtonSelected" },
                    { AuxButton, "AuxButtonSelected" }
                });

			// Only the prefix changes for the last pass; Regular keeps the mapped value set before
			// the buttons were built.
			globalButtons.NamePrefix = "GlobalStripControls.LowerContextDisplay.";

			globalButtons.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			    {
				    { FadersViewSelected, "FadersViewSelected" },
				    { MasterViewSelected, "MasterViewSelected" },
				    { TrackViewSelected, "TrackViewSelected" },
                    { StemViewSelected, "StemViewSelected" },
                    { MixMinusViewSelected, "MixMinusViewSelected" },
                    { AuxViewSelected, "AuxViewSelected" }
			    });
		}

		#endregion
	}
}
