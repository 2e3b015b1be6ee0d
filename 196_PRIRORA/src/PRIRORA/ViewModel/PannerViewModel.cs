/*
 * Extends the base panner with channel labels, pan position labels and two LED switches, chosen by
 * two constructor flags. When perStrip is true, the constructor builds none of these, and
 * LoadInScope only forwards a scope extended with "Pan." to the base class. Otherwise, showLabels
 * decides whether the six pan position labels or the channel number and name labels exist.
 * LoadInScope repeats that same choice when it builds its name dictionary, so the two methods must
 * stay in step. The base LoadInScope always runs last, inside the same extended scope.
 */
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// The ViewModel that describes panning for a strip in the GUI.
    /// </summary>
    public class PannerViewModel : PannerVm, ILoadsInAssignerScope
    {
        #region Private Fields

        /// <summary>
        /// Kept so that LoadInScope can make the same label choice the constructor made.
        /// </summary>
        private readonly bool _showLabels;
        private LabelDisplayViewModel _channelNumber;
        private LabelDisplayViewModel _channelName;
        private LabelDisplayViewModel _channelFormat;
        private LabelDisplayViewModel _leftRightLabelDisplay;
        private LabelDisplayViewModel _widthLabelDisplay;
        private LabelDisplayViewModel _divergenceLabelDisplay;
        private LabelDisplayViewModel _frontRearLabelDisplay;
        private LabelDisplayViewModel _depthLabelDisplay;
        private LabelDisplayViewModel _lfeGainLabelDisplay;
        private LedSwitchAssignerControlViewModel _panFeedLfeOnly;
        private LedSwitchAssignerControlViewModel _panReset;

        #endregion //Private Fields

        #region Initialise

        /// <summary>
        /// PannerViewModel
        /// </summary>
        /// <param name="showLabels">True to build the pan position labels, false to build the channel number and name labels</param>
        /// <param name="perStrip">Passed to the base panner; when true no labels or switches are built</param>
        public PannerViewModel(bool showLabels = false, bool perStrip = false) : base(perStrip)
        {
            _showLabels = showLabels;

            // m_perStrip comes from the base class after base(perStrip) has run. Returning here
            // leaves every property declared in this class null.
            if (m_perStrip) return;

            // These three views are created in both label modes, but unlike the label views below
            // they are not passed to AddChildren.
            ChannelFormat = new LabelDisplayViewModel();
            PanFeedLfeOnly = new LedSwitchAssignerControlViewModel();
            PanReset = new LedSwitchAssignerControlViewModel();

            // Only one label group is built: the six position labels when showLabels is true,
            // otherwise ChannelNumber and ChannelName. The other group stays null.
            if (_showLabels)
            {
                AddChildren(
                    LeftRightLabelDisplay = new LabelDisplayViewModel(),
                    WidthLabelDisplay = new LabelDisplayViewModel(),
                    DivergenceLabelDisplay = new LabelDisplayViewModel(),
                    FrontRearLabelDisplay = new LabelDisplayViewModel(),
                    DepthLabelDisplay = new LabelDisplayViewModel(),
                    LfeGainLabelDisplay = new LabelDisplayViewModel());
            }
            else
            {
                AddChildren(
                    ChannelNumber = new LabelDisplayViewModel(),
                    ChannelName = new LabelDisplayViewModel());
            }
        }
        #endregion Initialise

        #region Public Properties

        public LabelDisplayViewModel ChannelNumber
        {
            get => _channelNumber;
            private set => _channelNumber = value;
        }

        public LabelDisplayViewModel ChannelName
        {
            get => _channelName;
            private set => _channelName = value;
        }

        public LabelDisplayViewModel ChannelFormat
        {
            get => _channelFormat;
            private set => _channelFormat = value;
        }

        public LabelDisplayViewModel LeftRightLabelDisplay
        {
            get => _leftRightLabelDisplay;
            private set => _leftRightLabelDisplay = value;
        }

        public LabelDisplayViewModel WidthLabelDisplay
        {
            get => _widthLabelDisplay;
            private set => _widthLabelDisplay = value;
        }

        public LabelDisplayViewModel DivergenceLabelDisplay
        {
            get => _divergenceLabelDisplay;
            private set => _divergenceLabelDisplay = value;
        }

        public LabelDisplayViewModel FrontRearLabelDisplay
        {
            get => _frontRearLabelDisplay;
            private set => _frontRearLabelDisplay = value;
        }

        public LabelDisplayViewModel DepthLabelDisplay
        {
            get => _depthLabelDisplay;
            private set => _depthLabelDisplay = value;
        }

        public LabelDisplayViewModel LfeGainLabelDisplay
        {
            get => _lfeGainLabelDisplay;
            private set => _lfeGainLabelDisplay = value;
        }

        public LedSwitchAssignerControlViewModel PanFeedLfeOnly
        {
            get => _panFeedLfeOnly;
            private set => _panFeedLfeOnly = value;
        }

        public LedSwitchAssignerControlViewModel PanReset
        {
            get => _panReset;
            private set => _panReset = value;
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Overrides the base loader and wraps the whole load, including the base call, in a scope
        /// extended with "Pan." that is disposed at the end.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            using (var scopedAssignerScope = assignerScope.Extend("Pan."))
            {
                // This block is skipped in per-strip mode, because the constructor created none of
                // the views this dictionary would hold.
                if (!m_perStrip)
                {
                    // Starts with the three entries present in both modes. For example, showLabels
                    // true gives 3 + 6 = 9 entries, and false gives 3 + 2 = 5.
                    var viewModelLookup = new Dictionary<IBuildsAssignerControl, string>
                    {
                        { ChannelFormat, nameof(ChannelFormat) },
                        { PanFeedLfeOnly, nameof(PanFeedLfeOnly) },
                        { PanReset, nameof(PanReset) }
                    };

                    // This branch must mirror the constructor's. Adding a group that was never
                    // created would pass a null key, which Dictionary.Add rejects with
                    // ArgumentNullException.
                    if (_showLabels)
                    {
                        // The position labels are built under names ending in "Label" rather than
                        // under their property names.
                        viewModelLookup.Add(LeftRightLabelDisplay, "LeftRightLabel");
                        viewModelLookup.Add(WidthLabelDisplay, "WidthLabel");
                        viewModelLookup.Add(DivergenceLabelDisplay, "DivergenceLabel");
                        viewModelLookup.Add(FrontRearLabelDisplay, "FrontRearLabel");
                        viewModelLookup.Add(DepthLabelDisplay, "DepthLabel");
                        viewModelLookup.Add(LfeGainLabelDisplay, "LfeGainLabel");
                    }
                    else
                    {
                        // ChannelNumber is built under "ChannelNo", not under its property name.
                        viewModelLookup.Add(ChannelNumber, "ChannelNo");
                        viewModelLookup.Add(ChannelName, "ChannelName");
                    }

                    Extensions.BuildAssignerControls(scopedAssignerScope, viewModelLookup);
                }
                // Runs for every instance, per-strip or not, after this class's own controls are
                // built.
                base.LoadInScope(scopedAssignerScope);
            }
        }

        #endregion Public Methods
    }
}
