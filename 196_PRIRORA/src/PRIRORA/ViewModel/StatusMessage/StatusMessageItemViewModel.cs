// ReSharper disable CheckNamespace
namespace PRIRORA.ViewModel.StatusMessage
// ReSharper restore CheckNamespace
{
    using System;
    using System.Windows.Threading;

    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;

    /// <summary>
    /// Holds one status line. The text, source type, id and timestamp are fixed at construction,
    /// while the duration can change. A duration of zero marks the message as persistent until it
    /// is acknowledged, and the duration decides DisplayType.
    /// </summary>
    public class StatusMessageItemViewModel : ViewModel
    {
        MsgDisplayType displayTypeCacheAndversionCache;

        int durationInSecsAndversionCache;
        readonly string textCacheAndversionCache;
        readonly Type messageTypeCacheAndversionCache;
        readonly long timestampTicksAndversionCache;
        readonly Guid mssgIdCache;

        /// <summary>
        /// Builds the text from the message prefix for these event args followed by the message. It
        /// keeps the concrete event args type so the display type can be worked out from it.
        /// </summary>
        public StatusMessageItemViewModel(MsgEventArgs eventArgs)
            : this(
                eventArgs.Timestamp,
                MsgPrefix.GetMsgPrefix(eventArgs) + eventArgs.Message,
                eventArgs.GetType(),
                eventArgs.Duration,
                eventArgs.Id)
        {
        }

        public StatusMessageItemViewModel(
            DateTime timestamp,
            string text,
            Type messageType,
            NetworkTypes.MsgAssignerArgs.StatusMessageDuration duration,
            Guid id)
        {
            // The stored text is the local long time string, a dash, then the text; for example,
            // 14:05:09 and "Link up" give "14:05:09 - Link up" where the culture formats long time
            // that way.
            this.textCacheAndversionCache = timestamp.ToLongTimeString() + " - " + text;
            this.messageTypeCacheAndversionCache = messageType;
            this.durationInSecsAndversionCache = StatusMessageDurationHelper.GetDurationInSeconds(duration);
            this.mssgIdCache = id;
            this.timestampTicksAndversionCache = timestamp.Ticks;

            // Runs last so that GetMessageDisplayType sees the final duration and message type.
            this.BuildDisplayTypeAndDeleteImage();
        }

        public string Text => this.textCacheAndversionCache;

        public Type MessageType => this.messageTypeCacheAndversionCache;
        
        public event EventHandler MessageAcknowledged;

        public bool IsPersistent => this.durationInSecsAndversionCache == 0;

        public long TimestampTicks => this.timestampTicksAndversionCache;

        public int DurationInSecs
        {
            get => this.durationInSecsAndversionCache;

            set
            {
                // Only a move between zero and non-zero changes persistence, so only then is the
                // display type recomputed: 5 to 10 does not rebuild, but 0 to 5 does.
                var rebuildType = (this.durationInSecsAndversionCache == 0) != (value == 0);
                this.durationInSecsAndversionCache = value;

                if (rebuildType)
                {
                    this.BuildDisplayTypeAndDeleteImage();
                }
            }
        }

        public MsgDisplayType DisplayType
        {
            get => displayTypeCacheAndversionCache;

            private set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (value != this.displayTypeCacheAndversionCache)
                {
                    this.displayTypeCacheAndversionCache = value;
                    this.OnPropertyChanged(nameof(DisplayType));
                }
            }
        }

        public Guid Id => mssgIdCache;

        public void AcknowledgeEntry()
        {
            // Acknowledging a message that is not persistent does nothing and raises no event.
            if (!this.IsPersistent)
            {
                return;
            }
            // Goes through the DurationInSecs setter. If the default is non-zero, the message
            // stops being persistent and its display type is rebuilt before MessageAcknowledged is
            // raised.
            this.DurationInSecs = StatusMessageDurationHelper.GetDefaultMessgeDurationInSeconds();
            this.MessageAcknowledged?.Invoke(this, EventArgs.Empty);
        }

        void BuildDisplayTypeAndDeleteImage()
        {
            this.DisplayType = this.GetMessageDisplayType();
        }
    }
}
