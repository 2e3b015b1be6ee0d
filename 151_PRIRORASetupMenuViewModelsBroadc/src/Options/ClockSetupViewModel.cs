/*
 * Backs a clock sync setup screen with two sets of controls: a requested sync source, OCP input
 * number and video format, and the achieved values for the same three. Change events from each set
 * recompute a single text label for that set, so the view shows one summary string for the request
 * and one for the result. When the requested format control's list of valid formats changes, that
 * list is split into SD, 720 and 1080 groups for the view. LoadInScope binds every child control
 * to its key in an assigner scope.
 */
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.GUIUtils.HelperClasses;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UtilsLib;

    public class ClockSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The three format groups are replaced as whole new collections by
        /// OnValidVideoFormatsChanged and are never edited in place.
        /// </summary>
        private ObservableCollection<VideoFormat> sdFormats;

        private ObservableCollection<VideoFormat> hd720Formats;

        private ObservableCollection<VideoFormat> hd1080Formats;

        private string requestedInputLabel;

        private string achievedInputLabel;

        private EnumAssignerControlViewModel<SyncSource> syncSource;

        private EnumAssignerControlViewModel<SyncSource> achievedSyncSource;

        private RealAsIntAssignerControlViewModel syncOcpInput;

        private IntAssignerControlViewModel achievedSyncOcpInput;

        private EnumAssignerControlViewModel<VideoFormat> syncVideoFormat;

        private EnumAssignerControlViewModel<VideoFormat> achievedSyncVideoFormat;

        private BoolAssignerControlViewModel localIoFitted;

        /// <summary>
        /// Only SetAchievedInputLabel writes to this trace source.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new GuiSeverityTraceSource(nameof(ClockSetupViewModel), SourceLevels.Information);

        public ClockSetupViewModel()
        {
            // The seven controls are created and registered as children in one call, so each
            // property is set before any handler below is attached.
            this.AddChildren(
                this.SyncSource = new EnumAssignerControlViewModel<SyncSource>(),
                this.AchievedSyncSource = new EnumAssignerControlViewModel<SyncSource>(),
                this.SyncOcpInput = new RealAsIntAssignerControlViewModel(),
                this.AchievedSyncOcpInput = new IntAssignerControlViewModel(),
                this.SyncVideoFormat = new EnumAssignerControlViewModel<VideoFormat>(),
                this.AchievedSyncVideoFormat = new EnumAssignerControlViewModel<VideoFormat>(),
                this.LocalIoFitted = new BoolAssignerControlViewModel());

            // Any of the three requested values changing rebuilds the whole requested label from
            // the current values of all three controls.
            this.SyncOcpInput.RealAsIntValueChanged += this.OnRequestedInputChanged;
            this.SyncVideoFormat.ValueChanged += this.OnRequestedInputChanged;
            this.SyncSource.ValueChanged += this.OnRequestedInputChanged;

            // Runs before the valid formats handler is attached, so with a Video source and no
            // valid list yet, the requested label is left unset at this point.
            this.SetRequestedInputLabel(this.SyncSource.Value, this.SyncOcpInput.RealAsIntValue, this.SyncVideoFormat.Value);
            this.AchievedSyncOcpInput.IntValueChanged += this.OnAchievedInputChanged;
            this.SyncVideoFormat.ValidEnumEntriesChanged += this.OnValidVideoFormatsChanged;
            // The handler reads ValidEnumEntries without a null check, so it is only run now when
            // a list is already present.
            if (this.SyncVideoFormat.ValidEnumEntries != null)
            {
                this.OnValidVideoFormatsChanged(this, EventArgs.Empty);
            }

            this.AchievedSyncVideoFormat.ValueChanged += this.OnAchievedInputChanged;
            this.AchievedSyncSource.ValueChanged += this.OnAchievedInputChanged;

            // The achieved label is first computed here, after its three handlers are attached.
            this.SetAchievedInputLabel(this.AchievedSyncSource.Value, this.AchievedSyncOcpInput.IntValue, this.AchievedSyncVideoFormat.Value);
        }

        /// <summary>
        /// Setting this raises a property change, which the view needs because the collection
        /// object itself is swapped.
        /// </summary>
        public ObservableCollection<VideoFormat> SdFormats
        {
            get { return this.sdFormats; }
            private set { this.sdFormats = value; this.OnPropertyChanged(nameof(SdFormats)); }
        }

        public ObservableCollection<VideoFormat> Hd720Formats
        {
            get { return this.hd720Formats; }
            private set { this.hd720Formats = value; this.OnPropertyChanged(nameof(Hd720Formats)); }
        }

        public ObservableCollection<VideoFormat> Hd1080Formats
        {
            get { return this.hd1080Formats; }
            private set { this.hd1080Formats = value; this.OnPropertyChanged(nameof(Hd1080Formats)); }
        }

        /// <summary>
        /// The setter raises a property change on every assignment, even when the text is
        /// unchanged.
        /// </summary>
        public string RequestedInputLabel
        {
            get
            {
                return this.requestedInputLabel;
            }

            private set
            {
                this.requestedInputLabel = value;
                this.OnPropertyChanged(nameof(RequestedInputLabel));
            }
        }

        public string AchievedInputLabel
        {
            get
            {
                return this.achievedInputLabel;
            }

            private set
            {
                this.achievedInputLabel = value;
                this.OnPropertyChanged(nameof(AchievedInputLabel));
            }
        }

        /// <summary>
        /// The seven control properties raise no change notification; each is assigned once, in the
        /// constructor.
        /// </summary>
        public EnumAssignerControlViewModel<SyncSource> SyncSource
        {
            get { return this.syncSource; }

            private set { this.syncSource = value; }
        }

        public EnumAssignerControlViewModel<SyncSource> AchievedSyncSource
        {
            get { return this.achievedSyncSource; }

            private set { this.achievedSyncSource = value; }
        }

        public RealAsIntAssignerControlViewModel SyncOcpInput
        {
            get { return this.syncOcpInput; }

            private set { this.syncOcpInput = value; }
        }

        public IntAssignerControlViewModel AchievedSyncOcpInput
        {
            get { return this.achievedSyncOcpInput; }

            private set { this.achievedSyncOcpInput = value; }
        }

        public EnumAssignerControlViewModel<VideoFormat> SyncVideoFormat
        {
            get { return this.syncVideoFormat; }

            private set { this.syncVideoFormat = value; }
        }

        public EnumAssignerControlViewModel<VideoFormat> AchievedSyncVideoFormat
        {
            get { return this.achievedSyncVideoFormat; }

            private set { this.achievedSyncVideoFormat = value; }
        }

        public BoolAssignerControlViewModel LocalIoFitted
        {
            get { return this.localIoFitted; }

            private set { this.localIoFitted = value; }
        }

        /// <summary>
        /// Each child control is paired with the key the scope builds it from; LocalIoFitted is the
        /// only key without the Clock_ prefix.
        /// </summary>
        public void LoadInScope(AssignerScope scope)
        {
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { this.SyncSource, "Clock_SyncSource" },
                { this.AchievedSyncSource, "Clock_AchievedSyncSource" },
                { this.SyncOcpInput, "Clock_SyncOcpInput" },
                { this.AchievedSyncOcpInput, "Clock_AchievedSyncOcpInput" },
                { this.SyncVideoFormat, "Clock_SyncVideoFormat" },
                { this.AchievedSyncVideoFormat, "Clock_AchievedVideoFormat" },
                { this.LocalIoFitted, "LocalIoFitted" },
            });
        }

        /// <summary>
        /// Builds the text shown for the requested sync. For Ocp it shows the input number, for
        /// example 3 gives "3". For Video it shows the format's description. Any other
        /// source clears the label.
        /// </summary>
        public void SetRequestedInputLabel(SyncSource source, int ocpInput, VideoFormat videoFormat)
        {
            // Video is the only case that can leave the label untouched: it returns before
            // assigning when the format is not in the current valid list or no list exists, so the
            // previous text stays on screen.
            switch (source)
            {
                case NetworkTypes.SyncSource.Ocp:
                    RequestedInputLabel = ocpInput.ToString();
                    break;
                case NetworkTypes.SyncSource.Video:
                    if (SyncVideoFormat.ValidEnumEntries == null || !SyncVideoFormat.ValidEnumEntries.Contains(videoFormat))
                    {
                        return;
                    }
                    RequestedInputLabel = videoFormat.ToDescription();
                    break;
                default:
                    RequestedInputLabel = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Works like SetRequestedInputLabel but writes AchievedInputLabel and traces the call. The
        /// Video case checks the achieved format against the requested control's valid list,
        /// SyncVideoFormat.ValidEnumEntries. If that check fails, the label keeps its old text and
        /// the final trace line is still written.
        /// </summary>
        public void SetAchievedInputLabel(SyncSource source, int ocpInput, VideoFormat videoFormat)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Achieved input label change requested with arguments {0} {1} {2}", source, ocpInput, videoFormat);

            switch (source)
            {
                case NetworkTypes.SyncSource.Ocp:
                    AchievedInputLabel = ocpInput.ToString();
                    break;
                case NetworkTypes.SyncSource.Video:
                    if (SyncVideoFormat.ValidEnumEntries == null || !SyncVideoFormat.ValidEnumEntries.Contains(videoFormat))
                    {
                        // Leaves the switch rather than the method, so the trace after the switch
                        // still runs.
                        break;
                    }
                    AchievedInputLabel = videoFormat.ToDescription();
                    break;
                default:
                    AchievedInputLabel = string.Empty;
                    break;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "Achieved input label set.");
        }

        /// <summary>
        /// Ignores the sender and arguments; the label is always rebuilt from all three requested
        /// values.
        /// </summary>
        private void OnRequestedInputChanged(object sender, EventArgs e)
        {
            this.SetRequestedInputLabel(this.SyncSource.Value, this.SyncOcpInput.RealAsIntValue, this.SyncVideoFormat.Value);
        }

        /// <summary>
        /// Rebuilds the achieved label from all three achieved controls, whichever one raised the
        /// event.
        /// </summary>
        private void OnAchievedInputChanged(object sender, EventArgs e)
        {
            this.SetAchievedInputLabel(this.AchievedSyncSource.Value, this.AchievedSyncOcpInput.IntValue, this.AchievedSyncVideoFormat.Value);
        }

        /// <summary>
        /// Rebuilds the three format groups whenever the valid list changes. New collections are
        /// assigned, and each setter raises a property change, so a view bound before the rebuild
        /// picks up the new collections.
        /// </summary>
        private void OnValidVideoFormatsChanged(object sender, EventArgs e)
        {
            // Each group keeps the order of ValidEnumEntries, because Where preserves order. A
            // format whose description matches none of the tests appears in no group, and one that
            // matches two tests appears in both.
            this.SdFormats = new ObservableCollection<VideoFormat>(this.SyncVideoFormat.ValidEnumEntries.Where(IsSdFormat));
            this.Hd1080Formats = new ObservableCollection<VideoFormat>(this.SyncVideoFormat.ValidEnumEntries.Where(Is1080Format));
            this.Hd720Formats = new ObservableCollection<VideoFormat>(this.SyncVideoFormat.ValidEnumEntries.Where(Is720Format));

            // A format counts as SD when its description contains PAL or NTSC. The description is
            // computed again for each test.
            bool IsSdFormat(VideoFormat format) => format.ToDescription().Contains("PAL") || format.ToDescription().Contains("NTSC");

            // This is a plain substring test, so it matches 1080 anywhere in the description text.
            bool Is1080Format(VideoFormat format) => format.ToDescription().Contains("1080");

            bool Is720Format(VideoFormat format) => format.ToDescription().Contains("720");
        }
    }
}
