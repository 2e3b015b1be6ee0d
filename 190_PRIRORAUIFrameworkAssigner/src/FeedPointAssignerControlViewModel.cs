namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using NetworkTypes;

    /// <summary>
    /// A View Model for displaying the bus feed point.
    /// </summary>
    public class FeedPointAssignerControlViewModel : AssignerControlViewModel
    {
        private BusFeedPoint effectiveFeedPoint;

        private BusFeedRelativeToFader feedRelativeToFader;

        private EventHandler effectiveFeedPointChanged;

        private EventHandler feedRelativeToFaderChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedPointAssignerControlViewModel"/> class.
        /// </summary>
        public FeedPointAssignerControlViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the feed relative to fader.
        /// </summary>
        /// <value>The feed relative to fader.</value>
        public BusFeedRelativeToFader FeedRelativeToFader
        {
            get => this.feedRelativeToFader;

            set
            {
                if (value == this.feedRelativeToFader)
                {
                    return;
                }

                this.feedRelativeToFader = value;
                this.OnPropertyChanged(nameof(this.FeedRelativeToFader));

                this.OnFeedRelativeToFaderChanged();
            }
        }

        /// <summary>
        /// Gets or sets the effective feed point.
        /// </summary>
        /// <value>The effective feed point.</value>
        public BusFeedPoint EffectiveFeedPoint
        {
            get => this.effectiveFeedPoint;

            set
            {
                // Each setter returns early when the value is unchanged, so the events fire only
                // on a real change.
                if (value == this.effectiveFeedPoint)
                {
                    return;
                }

                this.effectiveFeedPoint = value;
                this.OnPropertyChanged(nameof(this.EffectiveFeedPoint));

                this.OnEffectiveFeedPointChanged();
            }
        }
        
        /// <summary>
        /// Occurs when the effective feed point changes.
        /// </summary>
        public event EventHandler EffectiveFeedPointChanged
        {
            add => this.effectiveFeedPointChanged += value;

            remove => this.effectiveFeedPointChanged -= value;
        }

        /// <summary>
        /// Called when the effective feed point changes.
        /// </summary>
        protected virtual void OnEffectiveFeedPointChanged()
        {
            var handler = this.effectiveFeedPointChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the feed relative to fader changes.
        /// </summary>
        public event EventHandler FeedRelativeToFaderChanged
        {
            add => this.feedRelativeToFaderChanged += value;

            remove => this.feedRelativeToFaderChanged -= value;
        }

        /// <summary>
        /// Called when the feed relative to fader changes.
        /// </summary>
        protected virtual void OnFeedRelativeToFaderChanged()
        {
            var handler = this.feedRelativeToFaderChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the prepare.
        /// </summary>
        /// <param name="e">The prepare event args.</param>
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // When output is not valid, the display resets to Fader with no relative feed, so the
            // previous bus state is not left showing.
            if (e.OutputValid != OutputValidity.Valid)
            {
                this.EffectiveFeedPoint = BusFeedPoint.Fader;
                this.FeedRelativeToFader = BusFeedRelativeToFader.None;
            }
        }

        /// <summary>
        /// Handles the display.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Value events received while output is invalid are ignored, so the reset from
            // HandlePrepare stays in place.
            if (this.OutputValid == OutputValidity.Valid)
            {
                var busEffectiveFeedValueargs = e as BusEffectiveFeedValueEventArgs;

                if (busEffectiveFeedValueargs != null)
                {
                    // The effective point is set before the relative-to-fader value, so handlers
                    // of the first event may still see the old relative value.
                    this.EffectiveFeedPoint = busEffectiveFeedValueargs.GetEffectiveFeedPoint();
                    this.FeedRelativeToFader = busEffectiveFeedValueargs.FeedRelativeToFader;
                }
            }
        }
    }
}
