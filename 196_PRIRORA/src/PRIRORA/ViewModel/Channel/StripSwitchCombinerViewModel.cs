/*
 * Merges a strip's select and spill LED switches into one lit state and one colour, with a
 * link-mode setting that decides how a select request is sent. A state or colour change on either
 * switch raises property-change notifications and one StateOrColourChanged event, so a view can
 * follow the pair as one indicator. LinkMode is bound beside the switches but only read in
 * PerformSelect.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.ViewModel;

namespace PRIRORA.ViewModel.Channel
{
	public class StripSwitchCombinerViewModel : ContainerViewModel,ILoadsInAssignerScope
    {
	    public StripSwitchCombinerViewModel(LedColourType defaultColour =
                                          LedColourType.Green)
	    {
	        _defaultColour = defaultColour;
            AddChildren(SelectSwitch = new LedSwitchAssignerControlViewModel(),
                        SpillSwitch = new LedSwitchAssignerControlViewModel(),
                        LinkMode = new EnumAssignerControlViewModel<PathLinkMode>());

            // Both switches feed the same two handlers, so a change on either raises the combined
            // notifications.
            SelectSwitch.BoolLedStateChanged += OnStateChanged;
            SelectSwitch.MainColourChanged += OnColourChanged;

            SpillSwitch.BoolLedStateChanged += OnStateChanged;
            SpillSwitch.MainColourChanged += OnColourChanged;
	    }

        public event EventHandler StateOrColourChanged;

	    public EnumAssignerControlViewModel<PathLinkMode> LinkMode { get; private set; }

        public LedSwitchAssignerControlViewModel SelectSwitch { get; private set; }

	    public LedSwitchAssignerControlViewModel SpillSwitch { get; private set; }

	    public bool State
	    {
            get
            {
                return SelectSwitch.BoolLedState ||
                       SpillSwitch.BoolLedState;
            }
	    }

	    public LedColourType Colour
	    {
	        get
	        {
	            // The select switch wins whenever it is lit. Otherwise the spill switch's colour
	            // is taken even if spill is unlit too, so with both off the result is spill's
	            // colour unless that is Black.
	            var colour = SelectSwitch.BoolLedState
	                             ? SelectSwitch.MainColour
	                             : SpillSwitch.MainColour;

                // Black is swapped for the default colour, Green unless one is passed in. A
                // combined colour of Black is never returned.
                if (colour == LedColourType.Black)
                    return _defaultColour;

	            return colour;
	        }
	    }

        private readonly LedColourType _defaultColour;

	    private void OnColourChanged(
            object sender,
            EventArgs e)
	    {
	        OnPropertyChanged("Colour");
	        // The delegate is copied first, so a subscriber removed between the check and the call
	        // can't leave a null to invoke.
	        var handler = StateOrColourChanged;
	        if (handler != null) handler(this, EventArgs.Empty);
	    }

	    private void OnStateChanged ( 
            object sender,
                                        EventArgs e)
	    {
            OnPropertyChanged("State");
            // Colour depends on which switch is lit, so a state change also announces Colour.
            OnPropertyChanged("Colour");
	        var handler = StateOrColourChanged;
	        if (handler != null) handler(this, EventArgs.Empty);
	    }

        public void PerformSelect()
        {
            // In Select mode an explicit on is sent only when the switch is off, and nothing is
            // sent if it is already lit. In any other mode a press is sent instead.
            if (LinkMode.Value == PathLinkMode.Select)
            {
                if (!SelectSwitch.BoolLedState)
                {
                    SelectSwitch.SendOn();
                    return;
                }
            }
            else
            {
                SelectSwitch.SendPress();
				return;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {SelectSwitch, "SelectSwitch"},
                    {SpillSwitch, "SpillSwitch"},
                    {LinkMode, "LinkMode"},
                });
        }
    }
}
