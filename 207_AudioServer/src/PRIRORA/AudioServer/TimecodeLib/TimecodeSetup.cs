using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.TimecodeLib
{
    /// <summary>
    /// The audio server's timecode functions, over the timecode port manager (164; the sync card's port, 169, is one of
    /// its ports). <see cref="Init"/> makes what the manager reports, under the names and regularities its readers
    /// look up: "CurrentTimecode" (the status strip's, Monitoring; the small automation panel's, FunctionInput; the
    /// automation screen's trigger timer, Fixed), "ValidTimecodeReceived" and "MmcLocateReceived" (Monitoring) and
    /// "ReceivedFrameRate" (the settings viewers', Global; the clocking page's, SessionInfo). <see cref="LateInit"/>
    /// makes the settings a user changes once the server's ports are registered: "TimecodeSource" (FunctionInput),
    /// the requested "FrameRate" (SessionInfo) and "ActualAndRequestedFrameRatesDiffer" (Monitoring).
    /// </summary>
    public static class TimecodeSetup
    {
        private static readonly object s_lock = new object();
        private static CFrameRate s_requestedFrameRate;
        private static ReadonlyLedAssignerFunction s_frameRatesDiffer;

        /// <summary>The server's "Timecode" step.</summary>
        public static void Init()
        {
            TimecodePortManager manager = Singleton<TimecodePortManager>.Instance;

            TimecodeFunction[] currentTimecode =
            {
                new TimecodeFunction(AssignerRegularity.Monitoring),
                new TimecodeFunction(AssignerRegularity.FunctionInput),
                new TimecodeFunction(AssignerRegularity.Fixed),
            };
            manager.TimecodeWithFrameRateChangedEvent += (sender, e) =>
            {
                foreach (TimecodeFunction function in currentTimecode)
                    function.SendToDisplays(e);
            };

            var validTimecodeReceived = new ReadonlyLedAssignerFunction("ValidTimecodeReceived", AssignerRegularity.Monitoring, 0, 0,
                                                                        manager.ValidTimecodeReceivedFromCurrentPort ? LedStatus.On : LedStatus.Off);
            manager.ValidTimecodeReceivedFromCurrentPortChanged += (sender, e) =>
                validTimecodeReceived.SendLedStatusToDisplays(e.BoolValue ? LedStatus.On : LedStatus.Off);

            var mmcLocateReceived = new ReadonlyLedAssignerFunction("MmcLocateReceived", AssignerRegularity.Monitoring, 0, 0, LedStatus.Off);
            manager.LastTimecodeWasMmcLocateChanged += (sender, e) =>
                mmcLocateReceived.SendLedStatusToDisplays(e.BoolValue ? LedStatus.On : LedStatus.Off);

            ReadonlyEnumAssignerFunction<eFrameRate>[] receivedFrameRate =
            {
                new ReadonlyEnumAssignerFunction<eFrameRate>("ReceivedFrameRate", AssignerRegularity.Global, 0, 0, manager.FrameRate.ToEnum()),
                new ReadonlyEnumAssignerFunction<eFrameRate>("ReceivedFrameRate", AssignerRegularity.SessionInfo, 0, 0, manager.FrameRate.ToEnum()),
            };
            manager.FrameRateChangedEvent += (sender, frameRate) =>
            {
                foreach (ReadonlyEnumAssignerFunction<eFrameRate> function in receivedFrameRate)
                    function.SendEnumValueToDisplays(frameRate.ToEnum());
                UpdateFrameRatesDiffer();
            };
        }

        /// <summary>The server's "Timecode Settings" step.</summary>
        public static void LateInit()
        {
            TimecodePortManager manager = Singleton<TimecodePortManager>.Instance;

            var timecodeSource = new TimecodeSourceFunction(manager);
            manager.SourceChangedEvent += (sender, e) => timecodeSource.Refresh(e.Source);

            s_frameRatesDiffer = new ReadonlyLedAssignerFunction("ActualAndRequestedFrameRatesDiffer", AssignerRegularity.Monitoring, 0, 0, LedStatus.Off);
            EventEnumAssignerFunction<eFrameRate> frameRate = null;
            frameRate = new EventEnumAssignerFunction<eFrameRate>("FrameRate", AssignerRegularity.SessionInfo, 0, 0, manager.FrameRate.ToEnum(), requested =>
            {
                lock (s_lock)
                {
                    s_requestedFrameRate = new CFrameRate(requested);
                }
                manager.FrameRate = new CFrameRate(requested);
                frameRate.SendEnumValueToDisplays(requested);
                UpdateFrameRatesDiffer();
            });
        }

        /// <summary>On while a rate has been requested and the current port runs at another.</summary>
        private static void UpdateFrameRatesDiffer()
        {
            lock (s_lock)
            {
                bool differ = s_requestedFrameRate != null && !s_requestedFrameRate.Equals(Singleton<TimecodePortManager>.Instance.FrameRate);
                s_frameRatesDiffer?.SendLedStatusToDisplays(differ ? LedStatus.On : LedStatus.Off);
            }
        }

        /// <summary>"CurrentTimecode": the timecode of the current port, with its frame rate; it takes no input.</summary>
        private sealed class TimecodeFunction : AssignerFunction
        {
            public TimecodeFunction(AssignerRegularity regularity)
                : base("CurrentTimecode", regularity, 0, 0, DisplayAs.ReadOnlyText, null, InputValidity.NoInput, OutputValidity.Valid)
            {
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// "TimecodeSource": the current port and source; its controls are prepared with every port's valid sources,
        /// and a source sent to it becomes the current one.
        /// </summary>
        private sealed class TimecodeSourceFunction : AssignerFunction
        {
            private readonly TimecodePortManager m_manager;

            public TimecodeSourceFunction(TimecodePortManager manager)
                : base("TimecodeSource", AssignerRegularity.FunctionInput, 0, 0, DisplayAs.Enum,
                       new TimecodeSourceValueEventArgs(manager.CurrentSource), InputValidity.Valid, OutputValidity.Valid)
            {
                m_manager = manager;
            }

            /// <summary>A port was added or removed, or its source changed: new valid sources, then the current one.</summary>
            public void Refresh(TimecodeSource current)
            {
                PrepareAgainNoDisplay();
                SendToDisplays(new TimecodeSourceValueEventArgs(current));
            }

            protected override void CollatePrepareData()
            {
                if (PrepareData == null)
                {
                    PrepareData = new TimecodeSourcePrepareEventArgs();
                }
                ((TimecodeSourcePrepareEventArgs)PrepareData).ValidSources = m_manager.GetAllValidSources();
                base.CollatePrepareData();
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is TimecodeSourceValueEventArgs source)
                {
                    m_manager.CurrentSource = source.Source;
                }
            }
        }
    }
}
