/*
 * Presents one AES output pair as a set of on/off controls for the SRC input, the clock source and
 * the rate, plus two output channel view models. Server settings come in through
 * ProcessSettingsFromServer, which updates the controls and the cached clock and rate. A user
 * toggle calls an OnRequested handler, which builds a settings object with one field assigned and
 * passes it to RequestChangeSettings. The cached values and the controls change only when the
 * server reports back, so a request shows up only after the server confirms it. Build creates one
 * pair per initial settings entry and gives each pair two consecutive route name entries.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    public sealed class AesOutputPairViewModel : DeviceIOViewModel<AesOutputPairSettings>, IHasPairedIO
    {
        /// <summary>
        /// Logger for this class.
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource(typeof(AesOutputPairViewModel).Name);

        /// <summary>
        /// The shown state of this toggle changes only through Display calls from server reports,
        /// and a user toggle goes to OnRequestedSrcEnabled.
        /// </summary>
        public BoolViewModel SrcEnabled { get; private set; }
        
        /// <summary>
        /// The getter returns the last clock the server reported. The setter only sends a request
        /// and leaves the cache as it is, so reading this right after setting it still gives the
        /// old value until HandleReportedClock runs.
        /// </summary>
        public AesOutputPairSettings.ClockSelection ClockSelection
        {
            get => clockSelectionCache;
            set
            {
                RequestChangeSettings(new AesOutputPairSettings
                {
                    Clock = value
                });
            }
        }

        /// <summary>
        /// Only HandleReportedClock writes this field, so it always holds a server-reported value.
        /// </summary>
        private AesOutputPairSettings.ClockSelection clockSelectionCache;

        public BoolViewModel UseInternalClock { get; private set; }

        public BoolViewModel UseIncomingClock { get; private set; }

        /// <summary>
        /// Works like ClockSelection: a set sends a rate request, and the getter keeps returning
        /// the reported rate until HandleReportedRate updates rateSelectionCache.
        /// </summary>
        public AesOutputPairSettings.Rate RateSelection
        {
            get => rateSelectionCache;
            set
            {
                RequestChangeSettings(new AesOutputPairSettings
                {
                    RateSelection = value
                });
            }
        }

        private AesOutputPairSettings.Rate rateSelectionCache;

        public BoolViewModel UseDefaultRate { get; private set; }
        
        public BoolViewModel UseRateX1 { get; private set; }
        
        public BoolViewModel UseRateX2 { get; private set; }
        
        public BoolViewModel UseRateX4 { get; private set; }

        public IIo First { get; private set; }

        public IIo Second { get; private set; }

        /// <summary>
        /// The order matters here. ProcessSettingsFromServer calls Display on the toggles, so
        /// CreateSettingViewModels must run before it, or those properties would still be null.
        /// </summary>
        internal AesOutputPairViewModel(int index, AesOutputPairSettings initialSettings,
                                        RouteNamesAssignerControlViewModel route0, RouteNamesAssignerControlViewModel route1)
            : base(index)
        {
            //Create the Dante output channel VMs
            CreateOutputChannels(route0, route1);
            //Create the settings VMs
            CreateSettingViewModels();
            //Initialize VM state to the given initial values
            ProcessSettingsFromServer(initialSettings);
        }

        private void CreateOutputChannels(RouteNamesAssignerControlViewModel route0, RouteNamesAssignerControlViewModel route1)
        {
            // Output numbers start at 1 and each pair takes two of them. Pair index 0 gives
            // outputs 1 and 2, and pair index 3 gives 7 and 8.
            int firstOutputIndex = Index*2 + 1;
            First = new AesOutputViewModel(firstOutputIndex)
            {
                RouteNames = route0
            };
            Second = new AesOutputViewModel(firstOutputIndex + 1)
            {
                RouteNames = route1
            };
        }

        private void CreateSettingViewModels()
        {
            PRIRORA.UIFramework.ViewModel[] children =
            {
                SrcEnabled = new BoolViewModel
                {
                    RequestSetValue = OnRequestedSrcEnabled,
                    Legend = "SRC In",
                    LongLegend = "SRC In"
                },
                UseInternalClock = new BoolViewModel
                {
                    RequestSetValue = OnRequestedClockInternal,
                    Legend = "INT",
                    LongLegend = "Internal"
                },
                UseIncomingClock = new BoolViewModel
                {
                    RequestSetValue = OnRequestedClockIn,
                    Legend = "IN",
                    LongLegend = "Incoming"
                },
                UseDefaultRate = new BoolViewModel
                {
                    RequestSetValue = OnRequestedRateDefault,
                    Legend = "Def",
                    LongLegend = "Default"
                },
                UseRateX1 = new BoolViewModel
                {
                    RequestSetValue = OnRequestedRate1,
                    Legend = "x 1",
                    LongLegend = "x 1"
                },
                UseRateX2 = new BoolViewModel
                {
                    RequestSetValue = OnRequestedRate2,
                    Legend = "x 2",
                    LongLegend = "x 2"
                },
                UseRateX4 = new BoolViewModel
                {
                    RequestSetValue = OnRequestedRate4,
                    Legend = "x 4",
                    LongLegend = "x 4"
                }
            };
            // All seven toggles are registered as children in one call, so the dispose-time
            // nulling below only drops this class's own references to them.
            AddChildren(children);
        }
        
        /// <summary>
        /// The references are cleared only on explicit disposal, and base.Dispose runs in the
        /// finally block so base cleanup still happens if clearing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    SrcEnabled = null;
                    UseIncomingClock = null;
                    UseInternalClock = null;
                    UseDefaultRate = null;
                    UseRateX1 = null;
                    UseRateX2 = null;
                    UseRateX4 = null;
                    First = null;
                    Second = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        internal override bool ProcessSettingsFromServer(AesOutputPairSettings settings)
        {
            // The Start and Stop trace events bracket the call. Stop is in the finally block, so
            // it is logged on the early false return and on exceptions too.
            Log.TraceEvent(TraceEventType.Start, 0, "{0} ProcessSettingsFromServer({1})", this, settings);
            try
            {
                // If the base rejects the settings, none of the fields below are applied.
                if (!base.ProcessSettingsFromServer(settings)) return false;
                // Each field is applied only if it is marked as set, so a partial update leaves
                // the other controls as they were.
                if (settings.FieldIsSet(AesOutputPairSettings.Fields.SrcEnabled))
                {
                    SrcEnabled.Display(settings.SrcEnabled);
                }
                if (settings.FieldIsSet(AesOutputPairSettings.Fields.Clock))
                {
                    HandleReportedClock(settings.Clock);
                }
                if (settings.FieldIsSet(AesOutputPairSettings.Fields.Rate))
                {
                    HandleReportedRate(settings.RateSelection);
                }
                return true;
            }
            finally { Log.TraceEvent(TraceEventType.Stop, 0, "{0} ProcessSettingsFromServer({1})", this, settings); }
        }

        private void HandleReportedClock(AesOutputPairSettings.ClockSelection selection)
        {
            clockSelectionCache = selection;
            // Both clock toggles are driven from the one reported value, so at most one shows on.
            // A value that is neither Internal nor Incoming shows both off.
            UseInternalClock.Display(selection == AesOutputPairSettings.ClockSelection.Internal);
            UseIncomingClock.Display(selection == AesOutputPairSettings.ClockSelection.Incoming);
            // This is raised after the cache is written, so bindings that re-read ClockSelection
            // get the new value.
            OnPropertyChanged(nameof(ClockSelection));
        }

        private void HandleReportedRate(AesOutputPairSettings.Rate rate)
        {
            rateSelectionCache = rate;
            // Each rate toggle shows on only for its own rate, so the four act as a radio group.
            // For example, a reported X2 turns on only UseRateX2.
            UseDefaultRate.Display(rate == AesOutputPairSettings.Rate.Default);
            UseRateX1.Display(rate == AesOutputPairSettings.Rate.X1);
            UseRateX2.Display(rate == AesOutputPairSettings.Rate.X2);
            UseRateX4.Display(rate == AesOutputPairSettings.Rate.X4);
            OnPropertyChanged(nameof(RateSelection));
        }

        public override string ToString()
        {
            // This reads the cached, server-confirmed clock and rate, not values that are still
            // pending in a request.
            return $@"AES output pair VM [{First}/{Second}] [SRC in: {SrcEnabled.Value}] [clock: {ClockSelection}] [rate: {RateSelection
            }]";
        }

        /// <summary>
        /// Each initial settings entry becomes one pair. RouteNames must hold at least twice as
        /// many entries as there are settings, or the indexing throws.
        /// </summary>
        public static AesOutputPairViewModel[] Build(RangeSpecification rangeSpecification)
        {
            return rangeSpecification.InitialSettings
                .Select((initialSettings, index) =>
                        {
                            // Pair index 2 takes RouteNames[4] for its first output and
                            // RouteNames[5] for its second.
                            int routeNameIndex0 = index*2;
                            RouteNamesAssignerControlViewModel route0 = rangeSpecification.RouteNames[routeNameIndex0];
                            RouteNamesAssignerControlViewModel route1 = rangeSpecification.RouteNames[routeNameIndex0 + 1];

                            return new AesOutputPairViewModel(index, initialSettings, route0, route1);
                        })
                .ToArray();
        }
        
        private void OnRequestedSrcEnabled(bool enabled)
        {
            RequestChangeSettings(new AesOutputPairSettings
            {
                SrcEnabled = enabled
            });
        }

        private void OnRequestedClockInternal(bool internalEnabled)
        {
            // Turning Internal off requests Incoming, so the two clock toggles behave as an
            // either-or pair rather than allowing no clock.
            RequestChangeSettings(new AesOutputPairSettings
            {
                Clock = internalEnabled
                    ? AesOutputPairSettings.ClockSelection.Internal
                    : AesOutputPairSettings.ClockSelection.Incoming
            });
        }

        private void OnRequestedClockIn(bool incomingEnabled)
        {
            // This mirrors OnRequestedClockInternal: switching Incoming off requests Internal.
            RequestChangeSettings(new AesOutputPairSettings
            {
                Clock = incomingEnabled
                    ? AesOutputPairSettings.ClockSelection.Incoming
                    : AesOutputPairSettings.ClockSelection.Internal
            });
        }

        private void OnRequestedRateDefault(bool defaultEnabled)
        {
            // A request to turn Default off is dropped, so unchecking Default sends nothing and
            // the reported rate stays as it is.
            if (!defaultEnabled) return;
            RequestChangeSettings(new AesOutputPairSettings
            {
                RateSelection = AesOutputPairSettings.Rate.Default
            });
        }

        private void OnRequestedRate1(bool rate1Enabled)
        {
            // Turning X1 off falls back to Default. X2 and X4 below behave the same way.
            RequestChangeSettings(new AesOutputPairSettings
            {
                RateSelection = rate1Enabled
                    ? AesOutputPairSettings.Rate.X1
                    : AesOutputPairSettings.Rate.Default
            });
        }

        private void OnRequestedRate2(bool rate2Enabled)
        {
            RequestChangeSettings(new AesOutputPairSettings
            {
                RateSelection = rate2Enabled
                    ? AesOutputPairSettings.Rate.X2
                    : AesOutputPairSettings.Rate.Default
            });
        }

        private void OnRequestedRate4(bool rate4Enabled)
        {
            RequestChangeSettings(new AesOutputPairSettings
            {
                RateSelection = rate4Enabled
                    ? AesOutputPairSettings.Rate.X4
                    : AesOutputPairSettings.Rate.Default
            });
        }
    }
}
