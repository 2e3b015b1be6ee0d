using System.Collections.Generic;
using System.Windows;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.UI.FFTOverlay
{
    /// <summary>Holds the speed, feed point and offset settings of the FFT overlay.</summary>
    public class FftOverlaySettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel speedSlow;
        private readonly LedSwitchAssignerControlViewModel speedFast;
        private readonly LedSwitchAssignerControlViewModel feedPointPreFilter;
        private readonly LedSwitchAssignerControlViewModel feedPointPostFilter;
        private readonly LedSwitchAssignerControlViewModel feedPointPreEq;
        private readonly LedSwitchAssignerControlViewModel feedPointPostEq;
        private readonly LedSwitchAssignerControlViewModel feedPointPreAll;
        private readonly LedSwitchAssignerControlViewModel feedPointPostAll;
        private readonly SelectableRealAssignerControlData offset;
        /// <summary>
        /// The default is the enum's zero value, Visible. The owning overlay view model sets this
        /// to copy its own visibility.
        /// </summary>
        private System.Windows.Visibility visibility;

        /// <summary>Creates the settings controls.</summary>
        public FftOverlaySettingsViewModel()
        {
            // The offset control is added as a child alongside the switches, so its type must be
            // usable as a ViewModel.
            this.AddChildren(new ViewModel[]
            {
                this.speedSlow = new LedSwitchAssignerControlViewModel(),
                this.speedFast = new LedSwitchAssignerControlViewModel(),
                this.feedPointPreFilter = new LedSwitchAssignerControlViewModel(),
                this.feedPointPostFilter = new LedSwitchAssignerControlViewModel(),
                this.feedPointPreEq = new LedSwitchAssignerControlViewModel(),
                this.feedPointPostEq = new LedSwitchAssignerControlViewModel(),
                this.feedPointPreAll = new LedSwitchAssignerControlViewModel(),
                this.feedPointPostAll = new LedSwitchAssignerControlViewModel(),
                this.offset = new SelectableRealAssignerControlData(),
            });
        }

        /// <summary>
        /// Gets the switch for the slow speed.
        /// </summary>
        public LedSwitchAssignerControlViewModel SpeedSlow
        {
            get
            {
                return this.speedSlow;
            }
        }

        /// <summary>
        /// Gets the switch for the fast speed.
        /// </summary>
        public LedSwitchAssignerControlViewModel SpeedFast
        {
            get
            {
                return this.speedFast;
            }
        }

        /// <summary>
        /// Gets the switch for the pre-filter feed point.
        /// </summary>
        public LedSwitchAssignerControlViewModel FeedPointPreFilter
        {
            get
            {
                return this.feedPointPreFilter;
            }
        }

        /// <summary>
        /// Gets the switch for the post-filter feed point.
        /// </summary>
        public LedSwitchAssignerControlViewModel FeedPointPostFilter
        {
            get
            {
                return this.feedPointPostFilter;
            }
        }

        /// <summary>
        /// Gets the switch for the pre-EQ feed point.
        /// </summary>
        public LedSwitchAssignerControlViewModel FeedPointPreEq
        {
            get
            {
                return this.feedPointPreEq;
            }
        }

        /// <summary>
        /// Gets the switch for the post-EQ feed point.
        /// </summary>
        public LedSwitchAssignerControlViewModel FeedPointPostEq
        {
            get
            {
                return this.feedPointPostEq;
            }
        }

        /// <summary>
        /// Gets the switch for the pre feed point.
        /// </summary>
        public LedSwitchAssignerControlViewModel FeedPointPreAll
        {
            get
            {
                return this.feedPointPreAll;
            }
        }

        /// <summary>
        /// Gets the switch for the post feed point.
        /// </summary>
        public LedSwitchAssignerControlViewModel FeedPointPostAll
        {
            get
            {
                return this.feedPointPostAll;
            }
        }

        /// <summary>
        ///  Gets the offset control.
        /// </summary>
        public SelectableRealAssignerControlData Offset
        {
            get
            {
                return this.offset;
            }
        }

        /// <summary>
        ///  Gets or sets the visibility of the settings.
        /// </summary>
        public System.Windows.Visibility Visibility
        {
            get
            {
                return this.visibility;
            }

            set
            {
                // Raises a change notification only on an actual change, so copying the same value
                // again makes no binding update.
                if (this.visibility != value)
                {
                    this.visibility = value;
                    OnPropertyChanged(nameof(Visibility));
                }
            }
        }

        /// <summary>
        ///  Builds the settings controls within the given scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // These names must match the assigner's control names exactly. They do not always
            // follow the property names: FeedPointPreAll maps to "FFTOverlayFeedPointPre" and
            // FeedPointPostAll maps to "FFTOverlayFeedPointPost". No scope prefix is added here.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { FeedPointPreFilter, "FFTOverlayFeedPointPreFilter" },
                { FeedPointPostFilter, "FFTOverlayFeedPointPostFilter" },
                { FeedPointPreEq, "FFTOverlayFeedPointPreEq" },
                { FeedPointPostEq, "FFTOverlayFeedPointPostEq" },
                { FeedPointPreAll, "FFTOverlayFeedPointPre" },
                { FeedPointPostAll, "FFTOverlayFeedPointPost" },
                { SpeedSlow, "FFTOverlaySpeedSlow" },
                { SpeedFast, "FFTOverlaySpeedFast" },
                { Offset, "FFTOverlayOffset" },
            });
        }
    }
}
