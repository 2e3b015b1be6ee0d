/*
 * Models the fader section of a channel details window: a gain value, switches for reset, mute,
 * mute lock, solo-in-place, AFL and PFL, and two feed-point selectors, all registered as children
 * at construction. LoadInScope then binds each control to its name under a "FaderControl." scope,
 * with no further logic linking the controls.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
	public class FaderPanelViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
	    /// <summary>
	    /// Each control is created and registered as a child in one expression, so every property
	    /// is set once the constructor finishes.
	    /// </summary>
	    public FaderPanelViewModel()
	    {
	        this.AddChildren(
	            this.Gain = new SelectableRealAssignerControlData(),
	            this.Reset = new LedSwitchAssignerControlViewModel(),
	            this.Mute = new LedSwitchAssignerControlViewModel(),
	            this.MuteLock = new LedSwitchAssignerControlViewModel(),
	            this.SoloInPlace = new LedSwitchAssignerControlViewModel(),
	            this.SoloInPlaceIso = new LedSwitchAssignerControlViewModel(),
	            this.Afl = new LedSwitchAssignerControlViewModel(),
	            this.Pfl = new LedSwitchAssignerControlViewModel(),
	            this.AflFeedPoint = new GenericEnumValueNameAssignerControlViewModel(),
	            this.PflFeedPoint = new GenericEnumValueNameAssignerControlViewModel()
                );
	    }

        public SelectableRealAssignerControlData Gain { get; private set; }

        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        public LedSwitchAssignerControlViewModel MuteLock { get; private set; }

        public LedSwitchAssignerControlViewModel SoloInPlace { get; private set; }

        public LedSwitchAssignerControlViewModel SoloInPlaceIso { get; private set; }

        public LedSwitchAssignerControlViewModel Afl { get; private set; }

        public LedSwitchAssignerControlViewModel Pfl { get; private set; }
        
        /// <summary>
        /// Declared with the base type EnumValueNameAssignerControlViewModel though the constructor
        /// stores a GenericEnumValueNameAssignerControlViewModel, so through this property callers
        /// reach only the base members.
        /// </summary>
        public EnumValueNameAssignerControlViewModel AflFeedPoint { get; private set; }

        public EnumValueNameAssignerControlViewModel PflFeedPoint { get; private set; }

        /// <summary>
        /// Binding names do not always match property names: Reset binds as "ResetButton", and
        /// SoloInPlaceIso, Afl, Pfl and the feed points use upper-case "ISO", "AFL" and "PFL", so
        /// renaming a property leaves its binding unchanged while editing a string here rebinds it.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var assignerScope1 = assignerScope.Extend("FaderControl."))
            {
                assignerScope1.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    { {this.Gain, "Gain"}
                    , {this.Reset, "ResetButton"}
                    , {this.Mute, "Mute"}
                    , {this.MuteLock, "MuteLock"}
                    , {this.SoloInPlace, "SoloInPlace"}
                    , {this.SoloInPlaceIso, "SoloInPlaceISO"}
                    , {this.Afl, "AFL"}
                    , {this.Pfl, "PFL"}
                    , {this.AflFeedPoint, "AFLFeedPoint"}
                    , {this.PflFeedPoint, "PFLFeedPoint"}
                    });
            }
        }
    }
}
