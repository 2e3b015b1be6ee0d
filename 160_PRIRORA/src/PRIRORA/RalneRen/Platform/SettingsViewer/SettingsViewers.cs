/*
 * Wraps assigner-backed settings in viewer objects, most of which are reached through a static
 * singleton property. Each singleton class builds a NetworkFunctionId from a function name, a
 * regularity and sometimes a location. It wraps that id in a FunctionViewerControl-derived object
 * with a default value, then publishes itself in its static property as the last step of its
 * constructor. Until a constructor runs, the matching property is null. Typed subclasses read
 * Value under the base class's data lock and return a fallback, with an error trace, when the
 * value is missing or of the wrong type. DanteOwnershipNameSettingViewer merges two name settings
 * into one current name and re-raises their changes. SystemSettingsViewer groups frequently read
 * console settings; some of them are created only when an option flag is set.
 */
using System;
using System.Diagnostics;

using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace PRIRORA.RalneRen.Platform.SettingsViewer
{
    public class ConnectionActiveSettingViewer
    {
        private readonly BoolSettingViewer m_connectionActiveSetting;

        public ConnectionActiveSettingViewer()
        {
            // Asserts that no instance exists yet. TheSettingsViewer is assigned only after the
            // setting has been built.
            PriroraAssert.Assert(TheSettingsViewer == null);
            var assignerFunctionID = new NetworkFunctionId("ConnectionActive", AssignerRegularity.Global);
            // The value reads false until the assigner supplies one.
            m_connectionActiveSetting = new BoolSettingViewer(assignerFunctionID , new BoolValueEventArgs(false));
            TheSettingsViewer = this;
        }

        /// <summary>
        /// Use this to get the settings of the connection active (assigner info).
        /// NOTE: If the connection active info is being set by the console and someone queries
        /// this value then the app may become unerponsive for a moment until the response is returned from the assigner.
        /// </summary>
        public static ConnectionActiveSettingViewer TheSettingsViewer { get; private set; }

        public BoolSettingViewer ConnectionActiveSetting
        {
            get { return m_connectionActiveSetting; }
        }
    }

    public class ConnectivityModeSettingViewer
    {
        private readonly EnumSettingViewer<ConnectivityMode> m_currentMode;

        public ConnectivityModeSettingViewer()
        {
            // Same single-instance assertion as ConnectionActiveSettingViewer; the mode defaults
            // to Online.
            PriroraAssert.Assert(TheSettingsViewer == null);
            var assignerFunctionID = new NetworkFunctionId("ConnectivityMode", AssignerRegularity.Global);
            m_currentMode = new EnumSettingViewer<ConnectivityMode>(assignerFunctionID, new EnumValueEventArgs<ConnectivityMode>(ConnectivityMode.Online));
            TheSettingsViewer = this;
        }

        /// <summary>
        /// Use this to get the settings of the system capabilites.
        /// NOTE: If the system capabilities is being set by the console and someone queries
        /// this value then the app may become unerponsive for a moment until the response is returned from the assigner.
        /// </summary>
        public static ConnectivityModeSettingViewer TheSettingsViewer { get; private set; }

        public EnumSettingViewer<ConnectivityMode> CurrentMode
        {
            get { return m_currentMode; }
        }
    }

    public class ConsoleNameSettingViewer
    {
        /// <summary>
        /// Unlike its siblings, this constructor makes no single-instance assertion, so a later
        /// construction replaces TheSettingsViewer.
        /// </summary>
        public ConsoleNameSettingViewer()
        {
            var assignerFunctionID = new NetworkFunctionId("ConsoleNameSetting", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner);
            // Uses the process's machine name as the default console name.
            NameSetting = new ConsoleNameSetting(assignerFunctionID, new TextValueEventArgs(ProcessUtil.MachineName));
            TheSettingsViewer = this;
        }

        /// <summary>
        /// Use this to get the settings of the system console name.
        /// NOTE: If the name is being set by the console and someone queries
        /// this value then the app may become unerponsive for a moment until the response is returned from the assigner.
        /// </summary>
        public static ConsoleNameSettingViewer TheSettingsViewer { get; private set; }

        public ConsoleNameSetting NameSetting { get; private set; }

        public class ConsoleNameSetting : FunctionViewerControl
        {
            public ConsoleNameSetting(NetworkFunctionId assignerFunctionId, ValueEventArgs defaultValue)
                : base(assignerFunctionId, defaultValue)
            {
            }

            public string CurrentName
            {
                // Returns whatever value is held, formatted with ToDisplayString, so the default
                // machine name is returned until the assigner sends another value.
                get { return Value.ToDisplayString(); }
            }
        }
    }

    public class DanteOwnershipNameSettingViewer
    {
        /// <summary>
        /// A backing field rather than an auto-property, so the public getter can assert that the
        /// instance was created before it is read.
        /// </summary>
        private static DanteOwnershipNameSettingViewer s_theSettingsViewer;
        private readonly FunctionViewerControl m_consoleNameSetting;
        private readonly FunctionViewerControl m_danteOwnershipNameSetting;

        public DanteOwnershipNameSettingViewer()
        {
            PriroraAssert.Assert(s_theSettingsViewer == null);
            // Built from the same name, regularity and location as the id in
            // ConsoleNameSettingViewer.
            var consoleNameSettingId = new NetworkFunctionId("ConsoleNameSetting", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner);
            var danteOwnershipNameSettingId = new NetworkFunctionId("Dante.OwnershipName", AssignerRegularity.Global,
                0, 0,
                AssignerFunctionLocation.ConsoleAssigner);
            this.m_consoleNameSetting = new FunctionViewerControl(consoleNameSettingId,
                new TextValueEventArgs(ProcessUtil.MachineName));
            // A null text default means no ownership name exists until the assigner provides one,
            // so CurrentName falls back to the console name.
            m_danteOwnershipNameSetting = new FunctionViewerControl(danteOwnershipNameSettingId,
                new TextValueEventArgs((string)null));
            // Both settings feed CurrentName, so a change to either one raises CurrentNameChanged.
            ConsoleNameSetting.ValueChanged += ConsoleNameSettingValueChanged;
            OwnershipNameSetting.ValueChanged += OwnershipNameSettingValueChanged;

            s_theSettingsViewer = this;
        }

        public static DanteOwnershipNameSettingViewer TheSettingsViewer
        {
            get
            {
                // Reading before the constructor has run trips this assertion instead of returning
                // null silently.
                PriroraAssert.Assert(s_theSettingsViewer != null);
                return s_theSettingsViewer;
            }
        }

        private FunctionViewerControl ConsoleNameSetting
        {
            get { return m_consoleNameSetting; }
        }

        private FunctionViewerControl OwnershipNameSetting
        {
            get { return m_danteOwnershipNameSetting; }
        }

        public string CurrentName
        {
            get
            {
                // The null-conditional handles a missing Value. If the ownership name is null or
                // empty, the console name is used. For example, an empty ownership name with
                // console name "Desk" gives "Desk", and ownership name "Stage" gives "Stage".
                var name = OwnershipNameSetting.Value?.ToDisplayString();
                return string.IsNullOrEmpty(name) ? ConsoleNameSetting.Value.ToDisplayString() : name;
            }
        }

        public event EventHandler<TextValueEventArgs> CurrentNameChanged;

        /// <summary>
        /// Raises CurrentNameChanged with the current name.
        /// </summary>
        private void RaiseCurrentNameChanged()
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = CurrentNameChanged;
            // The event carries the freshly merged CurrentName, not the raw value of whichever
            // setting changed.
            handler?.Invoke(this, new TextValueEventArgs(CurrentName));
        }

        private void ConsoleNameSettingValueChanged(object sender, EventArgs e)
        {
            RaiseCurrentNameChanged();
        }

        private void OwnershipNameSettingValueChanged(object sender, EventArgs e)
        {
            RaiseCurrentNameChanged();
        }
    }


    /// <summary>
    /// This is boiler plate around threading and locking.  It makes it easier to use for enums.
    /// </summary>
    public class EnumSettingViewer<TEnum> : FunctionViewerControl
        where TEnum : struct
    {
        /// <param name="defaultValue">optional default value to use when initialising this setting.</param>
        public EnumSettingViewer(NetworkFunctionId assignerFunctionId, EnumValueEventArgs<TEnum> defaultValue = null)
            : base(assignerFunctionId, defaultValue)
        {
        }


        /// <summary>
        /// Returns default(TEnum), the enum's zero value, when Value is null or is not an
        /// EnumValueEventArgs&lt;TEnum&gt;, and traces an error in either case. Only a matching
        /// value yields the stored EnumValue.
        /// </summary>
        public TEnum GetValue()
        {
            var val = default(TEnum);
            // m_dataLock comes from the base class. Holding it keeps Value from changing between
            // the type check and the cast.
            lock (m_dataLock)
            {
                var value = Value;
                if (value == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "EnumSetting has no value for function {0}",
                        m_functionId);
                }
                else if (!(value is EnumValueEventArgs<TEnum>))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "EnumSetting value is not type {0} for function {1} (it's {2})",
                        typeof (EnumValueEventArgs<TEnum>), m_functionId, value.GetType());
                }
                else
                {
                    val = (value as EnumValueEventArgs<TEnum>).EnumValue;
                }
            }
            return val;
        }
    }

    public class PhysicalModelSettingViewer
    {
        private readonly EnumSettingViewer<PhysicalModel> m_physicalModelViewer;

        public PhysicalModelSettingViewer()
        {
            var assignerFunctionId = new NetworkFunctionId("ConsolePhysicalModel", AssignerRegularity.Global);
            // RP120 is the default unless the condition below switches it to DCP12. That happens
            // only when the process is neither in development mode nor on a console, and is not
            // set to pretend it is on a console.
            var defaultValue = new EnumValueEventArgs<PhysicalModel>(PhysicalModel.RP120);
// This is here because we need a default of DCP when running on a laptop / development PC.
            if (!(ProcessUtil.IsInDevelopmentMode || TempestUtils.ProcessUtil.IsOnAConsole) && !TempestUtils.ProcessUtil.PretendOnAConsole)
                defaultValue = new EnumValueEventArgs<PhysicalModel>(PhysicalModel.DCP12);
            m_physicalModelViewer = new EnumSettingViewer<PhysicalModel>(assignerFunctionId, defaultValue);

            // Nothing asserts a single instance here; a later construction replaces
            // TheSettingsViewer.
            TheSettingsViewer = this;
        }

        public static PhysicalModelSettingViewer TheSettingsViewer { get; private set; }

        public EnumSettingViewer<PhysicalModel> CurrentPhysicalModelViewer
        {
            get { return m_physicalModelViewer; }
        }
    }

    public class FrameRateSettingViewer : EnumSettingViewer<NetworkTypes.TimecodeLib.eFrameRate>
    {
        /// <summary>
        /// Defaults to 30 fps until the assigner supplies a frame rate.
        /// </summary>
        public FrameRateSettingViewer(NetworkFunctionId assignerFunctionId)
            : base(assignerFunctionId, new EnumValueEventArgs<NetworkTypes.TimecodeLib.eFrameRate>(NetworkTypes.TimecodeLib.eFrameRate._30fps))
        {
        }

        public NetworkTypes.TimecodeLib.CFrameRate GetFrameRate()
        {
            // Wraps whatever GetValue returns, including the enum's zero value when the setting is
            // missing or mistyped.
            return new NetworkTypes.TimecodeLib.CFrameRate(GetValue());
        }
    }

    /// <summary>
    /// Non-specialised event viewer for easy safe usage
    /// </summary>
    public class RealSettingViewer : FunctionViewerControl
    {
        /// <param name="defaultValue">Optional default value to use when initialising this setting</param>
        public RealSettingViewer(NetworkFunctionId assignerFunctionId, ValueEventArgs defaultValue = null)
            : base(assignerFunctionId, defaultValue)
        {
        }

        /// <summary>
        /// Falls back to 1.0 rather than 0 when Value is null or is not a RealValueEventArgs, and
        /// traces an error in both cases.
        /// </summary>
        public double GetRealValue()
        {
            var val = 1.0;
            lock (m_dataLock)
            {
                var value = Value;
                if (value == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RealSetting has no value for function {0}",
                        m_functionId);
                }
                else if (!(value is RealValueEventArgs))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RealSetting value is not RealValue for function {0} (it's {1})",
                        m_functionId, value.GetType());
                }
                else
                {
                    val = (value as RealValueEventArgs).RealValue;
                }
            }

            return val;
        }

        public int GetIntValue()
        {
            // Convert.ToInt32 rounds to the nearest integer, with ties going to even: 2.5 gives 2
            // and 3.5 gives 4. The 1.0 fallback gives 1, and a value outside the int range throws
            // OverflowException.
            return Convert.ToInt32(GetRealValue());
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // The arguments are stored before the base class runs, so LastPrepareArgs already
            // holds them while base.Prepare executes.
            LastPrepareArgs = e;
            base.Prepare(e);
        }

        /// <summary>
        /// Null until Prepare has been called at least once.
        /// </summary>
        public PrepareEventArgs LastPrepareArgs { get; private set; }
    }

    public class SampleRateSettingViewer : EnumSettingViewer<SampleRate>
    {
        /// <summary>
        /// Defaults to 48k until the assigner supplies a sample rate.
        /// </summary>
        public SampleRateSettingViewer(NetworkFunctionId assignerFunctionId)
            : base(assignerFunctionId, new EnumValueEventArgs<SampleRate>(SampleRate._48k))
        {
        }

        public double GetRate()
        {
            return SampleRateHelper.Rate(GetValue());
        }

        public double GetPeriod()
        {
            // The reciprocal of GetRate. Because this is double division, a zero rate gives
            // infinity instead of throwing.
            return 1.0/GetRate();
        }
    }

    public class SystemCapabilitiesViewer
    {
        private static SystemCapabilitiesViewer s_theCapabilitiesViewer;
        private readonly EnumSettingViewer<Model> m_currentModel;

        public SystemCapabilitiesViewer()
        {
            PriroraAssert.Assert(s_theCapabilitiesViewer == null);
            var assignerFunctionID = new NetworkFunctionId("ConsoleModel", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner);
            // Defaults to TV_X3, or to RP19_9RU when the broadcast-family option is set.
            var defaultValue = new EnumValueEventArgs<Model>(Model.TV_X3);
            if (Options.Options.IsBroadcastFamily)
            {
                defaultValue = new EnumValueEventArgs<Model>(Model.RP19_9RU);
            }
            m_currentModel = new EnumSettingViewer<Model>(assignerFunctionID, defaultValue);

            s_theCapabilitiesViewer = this;
        }

        /// <summary>
        /// Use this to get the capabilities of the system capabilities.
        /// NOTE: If the system capabilities is being set by the console and someone queries
        /// this value then the app may become unerponsive for a moment until the response is returned from the assigner.
        /// </summary>
        public static SystemCapabilitiesViewer TheCapabilitiesViewer
        {
            get
            {
                // Unlike the other singletons, this assertion carries a message naming the cause.
                PriroraAssert.Assert(s_theCapabilitiesViewer != null,
                    "SystemCapabilitiesViewer.TheCapabilitiesViewer called before instance created.");
                return s_theCapabilitiesViewer;
            }
        }

        public EnumSettingViewer<Model> CurrentModel
        {
            get { return m_currentModel; }
        }
    }


    /// <summary>
    /// Singleton monitor for most commonly queried settings.  Using this for get operations for the settings provided
    /// by the setting function.  We should reduce CPU load by reducing the number of queries and responses to console.
    /// </summary>
    public class SystemSettingsViewer
    {
        private static SystemSettingsViewer s_theSettingsViewer;
        private readonly RealSettingViewer m_speedOfSound;
        private readonly SampleRateSettingViewer m_currentSampleRate;
        private readonly EnumSettingViewer<UnitsSystem> m_currentUnitsSystem;
        private readonly FrameRateSettingViewer m_currentTimecodeFrameRate;
        private readonly FrameRateSettingViewer m_currentVideoFrameRate;
        private readonly RealSettingViewer m_operatingLevel;
        private readonly BoolSettingViewer m_danteOptionEnabledSetting;
        private readonly TupleList<BoolSettingViewer, RealSettingViewer> m_meterBreakPoints;
        private readonly System.Collections.Generic.Dictionary<ChannelNameOption, BoolSettingViewer> m_channelNameOptions;
        private readonly EnumSettingViewer<NetworkTypes.Enums.PathNumberingScheme> m_pathNumberingScheme;
        private readonly BoolSettingViewer m_offlineIoIndication;
        private readonly EnumSettingViewer<NetworkTypes.Enums.DeviceListSortingType> m_danteDeviceListSorting;
        private readonly LicenceViewer.LicenceViewer m_licenceViewer;

        public SystemSettingsViewer()
        {
            //Sanity check -> This should never fail can't have 2 settings viewer. If it does someone is not using the singleton design correctly
            PriroraAssert.Assert(s_theSettingsViewer == null);
            // Every setting below is Global and located on the console assigner. Those built
            // without an explicit default pass null or rely on the optional parameter.
            m_speedOfSound = new RealSettingViewer(new NetworkFunctionId("SpeedOfSound", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner));
            m_currentSampleRate = new SampleRateSettingViewer(new NetworkFunctionId("SampleRate", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner));
            m_currentUnitsSystem = new EnumSettingViewer<UnitsSystem>(new NetworkFunctionId("UnitsSystem", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner));
            m_currentTimecodeFrameRate = new FrameRateSettingViewer(new NetworkFunctionId("ReceivedFrameRate", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner));
            m_currentVideoFrameRate = new FrameRateSettingViewer(new NetworkFunctionId("VideoFrameRate", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner));
            m_operatingLevel = new RealSettingViewer(new NetworkFunctionId("OperatingLevel", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner));
            m_danteOptionEnabledSetting = new BoolSettingViewer(new NetworkFunctionId("IsDanteEnabled", AssignerRegularity.Global, 0, 0,
                AssignerFunctionLocation.ConsoleAssigner), null);
            m_licenceViewer = new LicenceViewer.LicenceViewer();

            // Meter break points exist only when this option is set. Otherwise the field stays
            // null and the MeterBreakPoints getter asserts.
            if (Options.Options.HasMeterColourBreakPoints)
            {
                m_meterBreakPoints = new TupleList<BoolSettingViewer, RealSettingViewer>();
                // Names are 1-based. With three break points this creates
                // MeterBreakPoint1Enabled/MeterBreakPoint1 through
                // MeterBreakPoint3Enabled/MeterBreakPoint3.
                for (int i = 1; i <= Options.Options.NumberOfMeterColourBreakPoints; i++)
                {
                    var enabled = new BoolSettingViewer(new NetworkFunctionId("MeterBreakPoint" + i + "Enabled",
                        AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.ConsoleAssigner),
                        BoolValueEventArgs.False);
                    // The enabled flag and the value share one handler, so a change to either part
                    // raises MeterBreakPointsChanged.
                    enabled.ValueChanged += MeterBreakPointsComponentChanged;
                    var value = new RealSettingViewer(new NetworkFunctionId("MeterBreakPoint" + i,
                        AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.ConsoleAssigner),
                        new RealValueEventArgs(0));
                    value.ValueChanged += MeterBreakPointsComponentChanged;
                    // Each pair is added in loop order, so the pair at position k belongs to break
                    // point k+1.
                    m_meterBreakPoints.Add(enabled, value);
                }
            }

            if (Options.Options.HasChannelNameOptionSetting)
            {
                m_channelNameOptions = new System.Collections.Generic.Dictionary<ChannelNameOption, BoolSettingViewer>();
                // Creates one setting per option in PriorityOrder, each Local and defaulting to
                // true. The indexer assignment means a repeated option replaces the earlier
                // setting instead of throwing.
                foreach (ChannelNameOption option in ChannelNameOptionHelper.PriorityOrder)
                {
                    var setting = new BoolSettingViewer(new NetworkFunctionId(
                        ChannelNameOptionHelper.GetSettingFunctionName(option), AssignerRegularity.Local, 0, 0,
                        AssignerFunctionLocation.ConsoleAssigner), BoolValueEventArgs.True);
                    m_channelNameOptions[option] = setting;
                }
            }

            // When this option is off, the field stays null and CurrentPathNumberingScheme returns
            // null without asserting.
            if (Options.Options.CanUseAlternativeInputChannelPathNumbering)
            {
                var id = new NetworkFunctionId("PathNumberingScheme", AssignerRegularity.Global, 0, 0,
                    AssignerFunctionLocation.ConsoleAssigner);
                m_pathNumberingScheme = new EnumSettingViewer<NetworkTypes.Enums.PathNumberingScheme>(id
                    );
            }
            // Same pattern as above: without the option, OfflineIoIndicationSettingViewer returns
            // null.
            if (Options.Options.HasOfflineIoIndication)
            {
                var id = new NetworkFunctionId("OfflineIoIndication", AssignerRegularity.Global, 0, 0,
                    AssignerFunctionLocation.ConsoleAssigner);
                m_offlineIoIndication = new BoolSettingViewer(id, null);
            }
            var danteDeviceListSortingID = new NetworkFunctionId("DanteDeviceListSorting", AssignerRegularity.Global, 0,
                0, AssignerFunctionLocation.ConsoleAssigner);
            m_danteDeviceListSorting = new EnumSettingViewer<NetworkTypes.Enums.DeviceListSortingType>(danteDeviceListSortingID
                );

            // Published last, so TheSettingsViewer never exposes an instance whose optional
            // collections are still being filled.
            s_theSettingsViewer = this;
        }

        /// <summary>
        /// Use this to get the settings of the system console.
        /// NOTE: If the settings is being set by the console and someone queries
        /// this value then the app may become unerponsive for a moment until the response is returned from the assigner.
        /// </summary>
        public static SystemSettingsViewer TheSettingsViewer
        {
            get
            {
                // Reads the field once into a local, so the assertion and the return see the same
                // reference.
                var rc = s_theSettingsViewer;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        /// <summary>
        /// This getter and the next five assert non-null, but the constructor always assigns these
        /// fields, so the assertions hold once construction completes.
        /// </summary>
        public RealSettingViewer SpeedOfSound
        {
            get
            {
                var rc = m_speedOfSound;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public SampleRateSettingViewer CurrentSampleRate
        {
            get
            {
                var rc = m_currentSampleRate;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public EnumSettingViewer<UnitsSystem> CurrentUnitsSystem
        {
            get
            {
                var rc = m_currentUnitsSystem;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public FrameRateSettingViewer CurrentReceivedTimecodeFrameRate
        {
            get
            {
                var rc = m_currentTimecodeFrameRate;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public FrameRateSettingViewer CurrentVideoFrameRate
        {
            get
            {
                var rc = m_currentVideoFrameRate;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public RealSettingViewer OperatingLevel
        {
            get
            {
                var rc = m_operatingLevel;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public BoolSettingViewer IsDanteEnabled
        {
            get
            {
                var rc = m_danteOptionEnabledSetting;
                PriroraAssert.Assert(rc != null);
                return rc;
            }
        }

        public TupleList<BoolSettingViewer, RealSettingViewer> MeterBreakPoints
        {
            get
            {
                // Unlike the getters above, this one can trip its assertion: the field is null
                // when the meter break point option is off.
                TupleList<BoolSettingViewer, RealSettingViewer> rc = m_meterBreakPoints;
                PriroraAssert.Assert(rc != null);

                return rc;
            }
        }

        /// <summary>
        /// Raised with the individual component setting as sender and its original arguments, not
        /// with this viewer.
        /// </summary>
        public event EventHandler MeterBreakPointsChanged;

        private void MeterBreakPointsComponentChanged(object sender, EventArgs e)
        {
            EventHandler handler = MeterBreakPointsChanged;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Null, and so asserting, when the channel name option setting is off. Keys follow
        /// ChannelNameOptionHelper.PriorityOrder.
        /// </summary>
        public System.Collections.Generic.Dictionary<ChannelNameOption, BoolSettingViewer> CurrentChannelNameOptions
        {
            get
            {
                System.Collections.Generic.Dictionary<ChannelNameOption, BoolSettingViewer> settings =
                    m_channelNameOptions;
                PriroraAssert.Assert(settings != null);
                return settings;
            }
        }

        /// <summary>
        /// May return null; callers must check, because this getter has no assertion.
        /// </summary>
        public EnumSettingViewer<NetworkTypes.Enums.PathNumberingScheme> CurrentPathNumberingScheme
        {
            get { return m_pathNumberingScheme; }
        }

        /// <summary>
        /// May return null when offline I/O indication is off; there is no assertion.
        /// </summary>
        public BoolSettingViewer OfflineIoIndicationSettingViewer
        {
            get { return m_offlineIoIndication; }
        }

        /// <summary>
        /// Always created in the constructor, without an explicit default value.
        /// </summary>
        public EnumSettingViewer<NetworkTypes.Enums.DeviceListSortingType> DanteDeviceListSorting
        {
            get { return m_danteDeviceListSorting; }
        }

        /// <summary>
        /// Created in the constructor regardless of any option flag.
        /// </summary>
        public LicenceViewer.LicenceViewer LicenceViewer
        {
            get { return m_licenceViewer; }
        }
    }
}
