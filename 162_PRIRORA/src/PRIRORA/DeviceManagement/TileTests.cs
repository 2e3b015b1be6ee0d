/*
 * Runs hardware tile self-tests. A TestMode singleton receives the chosen TileTestModeType from a
 * monitor control and passes it to every registered TileTestFunction. In Soak mode it also runs a
 * timer that calls UpdateSoakColour every 2 seconds, cycling green, red and amber. Each test
 * function sets itself up for the current mode in OrderPane and reacts to control events in Input
 * or its switch handlers. The encoder test picks LED colours and the fader test lights meter
 * segments and a percentage readout. In Display mode the encoder and fader tests start at full
 * value and switch their validity to On once the control is brought down to zero.
 */
namespace PRIRORA.DeviceManagement
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using UtilsLib;
    using System.Threading;



    /// <summary>
    /// Tests an encoder that has touch sensing and a switch. The encoder value, truncated, indexes
    /// LED_COLOURS. The constructor creates a ".Touch" switch function handled by OnIdUpdated and a
    /// ".Switch" function handled by HandleSwitchEvent; the switch's LED is driven through
    /// m_ledFunction.
    /// </summary>
    public class TestEncoderAndFlagFunction : TileTestFunction
    {
        #region statics
        /// <summary>
        /// The encoder index maps in this order: 0 is Green, 1 is Red, 2 is Amber.
        /// </summary>
        static readonly LedColourType[] LED_COLOURS =
        {
            LedColourType.Green,
            LedColourType.Red,
            LedColourType.Amber
        };

        /// <summary>
        /// Name variants passed to both switch assigner functions created in the constructor.
        /// </summary>
        static readonly string[] NAME_MODIFEDS = { "TstE", "Test Enc","Test Encoder"};
        #endregion

        #region private fields
        const double INITIAL_VALUE = 0;

        /// <summary>
        /// Set while the switch is held. HandleInput skips recolouring while it is true, so the
        /// white or off state a press chose stays visible.
        /// </summary>
        protected bool m_pressed;
        /// <summary>
        /// Whether the LED should show BrightWhite rather than Off when not showing a colour;
        /// toggled by switch presses in ManualOnPoll.
        /// </summary>
        protected bool m_on;

        /// <summary>
        /// 3 - 0.01 = 2.99. It is used as the top of the encoder range, so truncating any in-range
        /// value gives at most 2, a valid LED_COLOURS index. A top of 3 would produce index 3.
        /// </summary>
        static readonly double LED_COUNT = LED_COLOURS.Length - 0.01;

        int m_colour;
        /// <summary>
        /// True while the encoder is touched (ManualOnPoll only). Colour changes are shown only
        /// while touched.
        /// </summary>
        bool m_soaking;

        /// <summary>
        /// Static, so one initial-value object is shared by every instance's base constructor.
        /// </summary>
        static readonly RealValueEventArgs m_realValue = new RealValueEventArgs(INITIAL_VALUE);

        readonly EventSwitchAssignerFunction m_ledFunction;
        #endregion

        #region construction
        public TestEncoderAndFlagFunction( string name, AssignerRegularity regularity, int regular, int index )
            : base( name, regularity, regular, index, DisplayAs.FlagLabel, m_realValue )
        {
            // Not kept in a field; touch events reach OnIdUpdated through the handler passed here.
            new EventSwitchAssignerFunction( name + ".Touch", regularity, regular, index, NAME_MODIFEDS, OnIdUpdated, LedStatus.Off, LedColourType.None );
            // Kept so SplitView can mirror LED state onto the switch's display.
            m_ledFunction = new EventSwitchAssignerFunction( name + ".Switch", regularity, regular, index, NAME_MODIFEDS, HandleSwitchEvent, LedStatus.Off, LedColourType.None );
        }
        #endregion

        #region TileTestFunction
        /// <summary>
        /// Resets validity to Validating, then sets a start state. ManualOnPoll and Soak start off
        /// at value 0. Display starts white at LED_COUNT, so m_colour = (int)2.99 = 2. Any other
        /// mode leaves v at 0 and m_on unchanged.
        /// </summary>
        internal override void OrderPane()
        {
            SetInputValidity(InputValidity.Validating, true);
            SetOutputValidity(OutputValidity.Validating, true);
            double v = 0;
            switch (TestMode)
            {
                case TileTestModeType.ManualOnPoll: /* fall through */
                case TileTestModeType.Soak:
                    m_on = false;
                    v = 0;
                    break;
                case TileTestModeType.Display:
                    m_on = true;
                    v = LED_COUNT;
                    break;
            }
            m_colour = (int)v;
            ApplyWhiteOrOff(m_on);
            SendToDisplays(new RealValueEventArgs(v));
        }

        /// <summary>
        /// Only real values are handled; each one is echoed to displays after HandleInput.
        /// </summary>
        protected override void Input( ValueEventArgs e )
        {
            RealValueEventArgs v = e as RealValueEventArgs;
            if ( v != null )
            {
                HandleInput( v );
                SendToDisplays( v );
            }
        }

        /// <summary>
        /// In ManualOnPoll, the truncated value picks the colour; for example 1.7 gives index 1,
        /// Red. The colour is painted only while touched and not pressed. In Display, a value at or
        /// below 0 marks validity On, which completes the turn-down that started at LED_COUNT.
        /// </summary>
        void HandleInput( RealValueEventArgs evArgs )
        {
            if ( TestMode == TileTestModeType.ManualOnPoll )
            {
                int colour = (int)( evArgs.RealValue );
                // A move that stays within the same integer changes nothing and causes no LED
                // update.
                if ( colour == m_colour )
                {
                    return;
                }
                m_colour = colour;
                if ( m_soaking && !m_pressed )
                {
                    SetLedColour();
                }
            }
            else if ( ( TestMode == TileTestModeType.Display ) && ( evArgs.RealValue <= 0 ) )
            {
                SetInputValidity( InputValidity.On, true );
                SetOutputValidity( OutputValidity.On, true );
            }
        }

        /// <summary>
        /// Active only in ManualOnPoll. Touching shows the selected colour; releasing restores the
        /// white or off state kept in m_on.
        /// </summary>
        void OnIdUpdated(EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs evArgs)
        {
            if ( TestMode != TileTestModeType.ManualOnPoll )
            {
                return;
            }

            switch ( evArgs.SwitchValue )
            {
                case SwitchEventType.Push:
                    m_soaking = true;
                    SetLedColour();
                    break;

                case SwitchEventType.Release:
                    m_soaking = false;
                    ApplyWhiteOrOff( m_on );
                    break;
            }
        }

        /// <summary>
        /// The handler for the switch event.
        /// </summary>
        protected virtual void HandleSwitchEvent(EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs evArgs)
        {
            // In ManualOnPoll, a press toggles white and off. In Display, a press turns the LED
            // off as the press check. Other modes only track m_pressed.
            switch (evArgs.SwitchValue)
            {
                case SwitchEventType.Push:
                    m_pressed = true;
                    switch ( TestMode )
                    {
                        case TileTestModeType.ManualOnPoll:
                            m_on = !m_on;
                            ApplyWhiteOrOff( m_on );
                            break;

                        case TileTestModeType.Display:
                            ApplyOff();
                            break;
                    }
                    break;

                case SwitchEventType.Release:
                    m_pressed = false;
                    break;
            }
        }

        protected void ApplyWhiteOrOff( bool white )
        {
            SplitView( (LedColourType)( white ? LedColourType.BrightWhite : LedColourType.Off ) );
        }

        protected void ApplyOff()
        {
            SplitView( LedColourType.Off );
        }

        void SetLedColour()
        {
            SplitView( LED_COLOURS[m_colour] );
        }

        /// <summary>
        /// Sends the colour to the switch LED and to this function's base colour. Off maps to
        /// LedStatus.Off and any other colour to LedStatus.On, with no secondary colour.
        /// </summary>
        void SplitView( LedColourType colourType )
        {
            LedStatus ledStatus = ( colourType == LedColourType.Off ) ? LedStatus.Off : LedStatus.On;
            m_ledFunction.SendToDisplays( LedValueEventArgs.Create( ledStatus, colourType, LedColourType.None ) );
            SetBaseColour(colourType, true);
        }

        /// <summary>
        /// Sets travel and scaled ranges to 0 through LED_COUNT, so raw encoder values map one to
        /// one onto colour indices.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if ( PrepareData == null )
            {
                PrepareData = new RealPrepareEventArgs();
            }
            RealPrepareEventArgs prepareData = PrepareData as RealPrepareEventArgs;
            PriroraAssert.Assert(null != prepareData, "TestEncoderAndFlagFunction prepare data is null.");
            prepareData.TravelMin = prepareData.ScaledMin = 0;
            prepareData.TravelMax = prepareData.ScaledMax = LED_COUNT;
            base.CollatePrepareData();
        }

        /// <summary>
        /// On a soak tick, shows the soak colour and drives the encoder value to its maximum.
        /// </summary>
        public override void UpdateSoakColour( LedColourType colour )
        {
            SplitView( colour );
            SendToDisplays( new RealValueEventArgs( LED_COUNT ) );
        }

        #endregion
    }

    /// <summary>
    /// Adds numExtraLeds child push-switch functions. Switch presses step through a sequence that
    /// lights each extra LED in turn, then the main LED, and also runs a last step.
    /// </summary>
    public class TestEncoderAndFlagFunctionWithExtraLeds : TestEncoderAndFlagFunction
    {
        /// <summary>
        /// Stays 0 when the constructor returns early, so with no children the press sequence
        /// covers only the main LED steps.
        /// </summary>
        readonly int m_numExtraLeds;
        readonly List<TestPushSwitchFunction> m_extraLeds = new List<TestPushSwitchFunction>();

        /// <summary>
        /// Position in the press sequence, from 0 to m_numExtraLeds + 1, then wrapping to 0.
        /// </summary>
        int m_indexOfLedBeingTested;

        public TestEncoderAndFlagFunctionWithExtraLeds( string name, AssignerRegularity regularity, int regular, int index, int numExtraLeds )
            : base( name, regularity, regular, index )
        {
            if ( numExtraLeds < 1 )
                return;

            m_numExtraLeds = numExtraLeds;
            for ( int i = 1; i <= numExtraLeds; ++i )
            {
                // Child names are 1-based: ".LED1" through ".LEDn".
                m_extraLeds.Add( new TestPushSwitchFunction( name + ".LED" + i, regularity, regular, index ) );
            }
        }

        /// <summary>
        /// Setting the mode also sets it on every child, so the children follow the parent's mode.
        /// </summary>
        public override TileTestModeType TestMode
        {
            get
            {
                return base.TestMode;
            }

            set
            {
                base.TestMode = value;
                foreach ( TestPushSwitchFunction f in m_extraLeds )
                {
                    f.TestMode = value;
                }
            }
        }

        internal override void OrderPane()
        {
            // Reset before base setup so the next press starts at the first extra LED.
            m_indexOfLedBeingTested = 0;
            base.OrderPane();
            foreach ( TestPushSwitchFunction f in m_extraLeds )
            {
                f.OrderPane();
            }
        }

        /// <summary>
        /// Trace with 2 extra LEDs in ManualOnPoll. Index 0 turns the main LED off and lights LED1;
        /// index 1 lights LED2; index 2 turns the main LED white with the extras off; index 3 sets
        /// the main LED off (m_on false); then the index wraps to 0. In Display, indices 0 to n-1
        /// turn off that extra LED, index n turns the main LED off, and n+1 does nothing.
        /// </summary>
        protected override void HandleSwitchEvent(EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs evArgs)
        {
            switch (evArgs.SwitchValue)
            {
                case SwitchEventType.Push:
                    m_pressed = true;
                    switch ( TestMode )
                    {
                        case TileTestModeType.ManualOnPoll:
                            // True only on the main-LED step, so a later touch release restores
                            // that same state.
                            m_on = ( m_indexOfLedBeingTested == m_numExtraLeds );
                            if ( m_indexOfLedBeingTested < m_numExtraLeds )
                            {
                                ApplyOff();
                                for ( int i = 0; i < m_extraLeds.Count; ++i )
                                {
                                    m_extraLeds[i].RebuildBuilder( ( m_indexOfLedBeingTested == i ) );
                                }
                            }
                            else
                            {
                                ApplyWhiteOrOff( m_indexOfLedBeingTested == m_numExtraLeds );
                                foreach ( TestPushSwitchFunction f in m_extraLeds )
                                {
                                    f.RebuildBuilder( false );
                                }
                            }
                            break;

                        case TileTestModeType.Display:
                            if ( m_indexOfLedBeingTested < m_numExtraLeds )
                            {
                                m_extraLeds[m_indexOfLedBeingTested].RebuildBuilder(false);
                            }
                            else if ( m_indexOfLedBeingTested == m_numExtraLeds )
                            {
                                ApplyOff();
                            }
                            break;
                    }
                    // The increment happens before the comparison, giving n + 2 presses per cycle:
                    // index n + 1 becomes n + 2 and resets to 0.
                    if (++m_indexOfLedBeingTested > m_numExtraLeds + 1)
                        m_indexOfLedBeingTested = 0;
                    break;

                case SwitchEventType.Release:
                    m_pressed = false;
                    break;
            }
        }

        /// <summary>
        /// The soak colour goes to the main LED and then to each child.
        /// </summary>
        public override void UpdateSoakColour( LedColourType colour )
        {
            base.UpdateSoakColour( colour );
            foreach ( TestPushSwitchFunction f in m_extraLeds )
            {
                f.UpdateSoakColour( colour );
            }
        }
    }

    /// <summary>
    /// Tests a fader against its meters. Fader travel runs from 0 to the total meter segment count,
    /// so the position in segments sets how many meter LEDs light across the sections in order. A
    /// read-only percentage function shows the position. When touch sensing is present, touch gates
    /// whether meters and readout show anything.
    /// </summary>
    public class TestFaderAndMetersFunction : TileTestFunction
    {
        /// <summary>
        /// One output per meter section; input is only written to the console.
        /// </summary>
        protected class MeterTestFunction : AssignerFunction
        {
            public MeterTestFunction(string name, AssignerRegularity regularity, int regular, int index)
                : base(name, regularity, regular, index, DisplayAs.Fader, new IntValueEventArgs(0), InputValidity.Validating, OutputValidity.Validating, DisplayUnits.Integer, LedColourType.None, true)
            {
            }
            protected override void Input(ValueEventArgs e)
            {
                Console.WriteLine("MeterTestFunc {0} {1}",Id.Name, e);
            }
        }

        /// <summary>
        /// Global counter control that edits the shared SoakMoveCount and echoes the stored value
        /// back.
        /// </summary>
        protected class SoakModeFaderMoveCount : IntAssignerFunction
        {
            public SoakModeFaderMoveCount(string name, AssignerRegularity regularity, int regular, int index)
                : base(name, regularity, regular, index, DisplayAs.Counter, new IntValueEventArgs(SoakMoveCount), int.MinValue, int.MaxValue, InputValidity.Validating, OutputValidity.Validating)
            {
                
            }

            protected override void IntInput(IntValueEventArgs e)
            {
                SoakMoveCount = e.IntValue;
                SendToDisplays( new IntValueEventArgs( SoakMoveCount ) );
            }
        }

        /// <summary>
        /// Soak cycles through these fractions of full travel: empty, half, full, one third, two
        /// thirds.
        /// </summary>
        static readonly double[] NORMALISED_FADER_POSITIONS = { 0, 0.5, 1, 1 / 3.0, 2 / 3.0 };

        /// <summary>
        /// Keyed by meter section name; a repeated name would make Add throw in the constructor.
        /// </summary>
        readonly Dictionary<string, MeterTestFunction> m_meterFunctions = new Dictionary<string, MeterTestFunction>();
        readonly TestModeMeterCollection m_meterSections;
        readonly ReadonlyRealAssignerFunction m_displayPercentageFunction;
        protected readonly int m_numTotalSegments;
        readonly double m_travelMultiplier;
        readonly bool m_hasTouch;


        /// <summary>
        /// Default of 60 soak ticks per fader move; with TestMode's 2-second timer that is one move
        /// every 120 seconds.
        /// </summary>
        private static int soakMoveCount = 60;


        public static int SoakMoveCount
        {
            get { return soakMoveCount; }
            // Stores the magnitude, so setting -30 stores 30.
            set { soakMoveCount = Math.Abs( value ); }
        }

        public static void CreateSoakModeFaderMoveCountFunction()
        {
            new SoakModeFaderMoveCount("SoakModeFaderMoveCount", AssignerRegularity.NotModuleSpecific, 0, 0);
        }


        /// <summary>
        /// Segments to light. Compared with each new fader value so meters refresh only when the
        /// integer count changes, or in Display only when it drops.
        /// </summary>
        protected int m_ledsOn;
        /// <summary>
        /// Last percentage passed to BuildImage. In Display, only values below it are accepted.
        /// </summary>
        double m_faderPosition;
        /// <summary>
        /// Soak ticks since the last fader move.
        /// </summary>
        protected int m_soakCount;
        int m_faderPosIndex;
        /// <summary>
        /// Whether the fader counts as touched. While false, meters and the readout stay dark in
        /// ManualOnPoll and Display.
        /// </summary>
        protected bool m_touched;

        public TestFaderAndMetersFunction( string name, AssignerRegularity regularity, int regular, int index, TestModeMeterCollection meterSections=null, bool hasTouchSense=true )
            : base( name, regularity, regular, index, DisplayAs.FlagLabel, null )
        {
            // A null section collection becomes an empty one.
            m_meterSections = meterSections ?? new TestModeMeterCollection();
            m_hasTouch = hasTouchSense;

            foreach ( var controlInfo in MeterControlInfos )
            {
                MeterTestFunction meter = new MeterTestFunction(name + "." + controlInfo.Name, regularity, regular, index);
                m_meterFunctions.Add(controlInfo.Name, meter);
            }

            m_numTotalSegments = m_meterSections.TotalSegments;

            // Forced to at least 1 so the percentage division and travel multiplier never divide
            // by zero.
            if ( m_numTotalSegments == 0 )
                m_numTotalSegments = 1;

            // 25 divided by segment count, capped at 1; for example 50 segments gives 0.5, and 10
            // segments gives 2.5, capped to 1.
            m_travelMultiplier = Math.Min( 25.0 / m_numTotalSegments, 1 );
            m_displayPercentageFunction = new ReadonlyRealAssignerFunction(name + ".Percentage", regularity, regular, index, DisplayAs.Encoder, 0, 0, 100, new[] { "Test", "TestFaderPercent" });
        }

        IReadOnlyList<TestModeMeterCollection.MeterControlInfo> MeterControlInfos
        {
            get
            {
                return m_meterSections.MeterControlInfos;
            }
        }

        /// <summary>
        /// Acts only in ManualOnPoll and Display. A switch value is a touch event: in ManualOnPoll
        /// a Push marks touched and any other switch value clears it, then meters and readout
        /// refresh. A real value is the fader position in segments.
        /// </summary>
        protected override void Input( ValueEventArgs e )
        {
            if ( TestMode != TileTestModeType.ManualOnPoll && TestMode != TileTestModeType.Display )
            {
                return;
            }

            RealValueEventArgs faderValue = e as RealValueEventArgs;
            if ( faderValue == null )
            {
                SwitchValueEventArgs switchVal = e as SwitchValueEventArgs;
                if ( switchVal == null )
                {
                    return;
                }

                if ( TestMode == TileTestModeType.ManualOnPoll )
                {
                    m_touched = ( switchVal.SwitchValue == SwitchEventType.Push );
                }
                LightMeters();
                BuildImage();
                return;
            }

            int ledsLit = faderValue.RealValueAsInt;
            // Percentage of full travel; for example 15 of 60 segments gives 25.
            double fraction = 100 * faderValue.RealValue / m_numTotalSegments;
            switch (TestMode)
            {
                case TileTestModeType.ManualOnPoll:
                    if ( m_ledsOn != ledsLit )
                    {
                        m_ledsOn = ledsLit;
                        LightMeters();
                    }

                    // The base goes white only above 99 %, that is with the fader at the top.
                    SetBaseColour( (LedColourType)( fraction > 99 ? LedColourType.BrightWhite : LedColourType.Off ), true );
                    BuildImage( fraction );
                    break;

                case TileTestModeType.Display:
                    // In Display only downward moves are taken, so meters go out as the fader
                    // descends and rises are ignored.
                    if ( ledsLit < m_ledsOn )
                    {
                        m_ledsOn = ledsLit;
                        LightMeters();
                    }  

                    if ( fraction < m_faderPosition )
                    {
                        BuildImage( fraction );
                        // m_faderPosition was just set to this fraction, so this fires when a move
                        // reaches exactly 0 and completes the Display test.
                        if ( m_faderPosition == 0 )
                        {
                            SetInputValidity(InputValidity.On, true);
                            SetOutputValidity(OutputValidity.On, true);
                            m_displayPercentageFunction.SetBaseColour(LedColourType.Off, true);
                        }
                    }
                    break;
            }

            SendToDisplays(faderValue);
        }

        /// <summary>
        /// In ManualOnPoll and Display, while touched, m_ledsOn is spread over sections in order,
        /// each clamped to its size; for example sections of 8 and 12 with 10 lit give 8 and 2.
        /// When not touched, all meters read 0. In Soak, every meter is full except at the
        /// full-fader position, where all are dark.
        /// </summary>
        protected void LightMeters()
        {
            switch (TestMode)
            {
                case TileTestModeType.ManualOnPoll: /* fall through */
                case TileTestModeType.Display:
                    if ( m_touched )
                    {
                        int ledsToLight = m_ledsOn;
                        foreach ( var controlInfo in MeterControlInfos )
                        {
                            IntValueEventArgs e;
                            if ( ledsToLight >= controlInfo.NumSegments )
                            {
                                e = new IntValueEventArgs( controlInfo.NumSegments );
                            }
                            else if ( ledsToLight <= 0 )
                            {
                                e = new IntValueEventArgs(0);
                            }
                            else
                            {
                                e = new IntValueEventArgs(ledsToLight);
                            }
                            m_meterFunctions[controlInfo.Name].SendToDisplays(e);
                            ledsToLight -= controlInfo.NumSegments;
                        }
                    }
                    else
                    {
                        foreach (var controlInfo in MeterControlInfos)
                        {
                            IntValueEventArgs e = new IntValueEventArgs(0);
                            m_meterFunctions[controlInfo.Name].SendToDisplays(e);
                        }
                    }
                    break;

                case TileTestModeType.Soak:
                    // Fader taken to full.  Should not light meters
                    if ( NORMALISED_FADER_POSITIONS[m_faderPosIndex] == 1 )
                    {
                        foreach (var controlInfo in MeterControlInfos)
                        {
                            IntValueEventArgs e = new IntValueEventArgs(0);
                            m_meterFunctions[controlInfo.Name].SendToDisplays(e);
                        }
                    }
                    else
                    {
                        foreach (var controlInfo in MeterControlInfos)
                        {
                            IntValueEventArgs e = new IntValueEventArgs(controlInfo.NumSegments);
                            m_meterFunctions[controlInfo.Name].SendToDisplays(e);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the percentage if given. The readout shows it, lit white, only while touched;
        /// otherwise it shows 0 and is dark.
        /// </summary>
        void BuildImage( double? faderPositionPercentage = null )
        {
            if (faderPositionPercentage != null)
                m_faderPosition = faderPositionPercentage.Value;
            m_displayPercentageFunction.SendValue(m_touched ? m_faderPosition : 0);
            m_displayPercentageFunction.SetBaseColour(m_touched ? LedColourType.BrightWhite : LedColourType.Off, true);
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new RealPrepareEventArgs();
            }
            RealPrepareEventArgs prepareData = PrepareData as RealPrepareEventArgs;
            prepareData.TravelMin = prepareData.ScaledMin = 0;
            // One unit of travel per meter segment.
            prepareData.TravelMax = prepareData.ScaledMax = m_numTotalSegments;
            prepareData.TravelMultiplier = m_travelMultiplier;
            base.CollatePrepareData();
        }

        /// <summary>
        /// Sets every output white, then prepares the mode. ManualOnPoll starts with the base off
        /// at 0 and waits for touch. Soak starts at 0 with the readout at 100. Display starts fully
        /// lit at the top with the readout at 100.
        /// </summary>
        internal override void OrderPane()
        {
            OpenActivator(LedColourType.BrightWhite);
            SetInputValidity(InputValidity.Validating, true);
            SetOutputValidity(OutputValidity.Validating, true);
            if ( TestMode == TileTestModeType.ManualOnPoll )
            {
                SetBaseColour(LedColourType.Off,true);
            }
            switch (TestMode)
            {
                case TileTestModeType.ManualOnPoll: /* fall through */
                case TileTestModeType.Soak:
                    m_ledsOn = 0;
                    m_soakCount = 0;
                    m_faderPosIndex = 0;
                    // Without touch sensing, touched is always true, so meters respond without a
                    // touch. With it, only ManualOnPoll waits for a touch.
                    m_touched = m_hasTouch ? TestMode != TileTestModeType.ManualOnPoll : true;
                    LightMeters();
                    PrepareAgain();
                    SendToDisplays(new RealValueEventArgs(0));
                    break;
                case TileTestModeType.Display:
                    m_ledsOn = m_numTotalSegments;
                    m_touched = true;
                    LightMeters();
                    PrepareAgain();
                    SendToDisplays(new RealValueEventArgs(m_numTotalSegments));
                    break;
            }

            switch ( TestMode )
            {
                case TileTestModeType.ManualOnPoll:
                    BuildImage( 0 );
                    break;

                case TileTestModeType.Soak: /* fall through */
                case TileTestModeType.Display:
                    BuildImage( 100 );
                    break;
            }
        }

        /// <summary>
        /// Every SoakMoveCount ticks the fader moves to the next position; for example with 60
        /// segments, index 1 sends 30. All outputs then take the tick's colour.
        /// </summary>
        public override void UpdateSoakColour( LedColourType colour )
        {
            m_soakCount++;
            if ( m_soakCount >= SoakMoveCount )
            {
                // Pre-increment then modulo: index 4 becomes 5 % 5 = 0, back to empty.
                m_faderPosIndex = ( ++m_faderPosIndex ) % NORMALISED_FADER_POSITIONS.Length;
                SendToDisplays( new RealValueEventArgs( m_numTotalSegments * NORMALISED_FADER_POSITIONS[m_faderPosIndex] ) );
                LightMeters();
                m_soakCount = 0;
            }
            OpenActivator(colour);
        }

        /// <summary>
        /// Applies one colour to the fader, every meter output and the readout.
        /// </summary>
        void OpenActivator( LedColourType colour )
        {
            SetBaseColour( colour, true );
            foreach ( MeterTestFunction meterFunction in m_meterFunctions.Values )
            {
                meterFunction.SetBaseColour( colour, true );
            }
            m_displayPercentageFunction.SetBaseColour( colour, true );
        }
    }

    /// <summary>
    /// Holds the registered test functions and the current mode. The constructor creates the
    /// "TileTestModeMonitor" control, whose DisplayChanged events set the mode, and a soak timer
    /// that starts disabled.
    /// </summary>
    public class TestMode : Singleton<TestMode>
    {
        static readonly SeverityTraceSource m_trace = new SeverityTraceSource("TestMode");
        readonly List<TileTestFunction> m_funcList = new List<TileTestFunction>();
        TileTestModeType m_testMode;
        LedColourType m_soakColour = LedColourType.Green;
        readonly Timer m_soakCallback;


        #region construction

        public TestMode()
        {
            m_soakCallback = new Timer(SoakTimerCallback);
            // -1, -1 is Timeout.Infinite for both due time and period, so the timer stays idle
            // until BeginSoak.
            m_soakCallback.Change(-1, -1);
            EventAssignerControl control = new EventAssignerControl("TileTestModeMonitor", AssignerRegularity.NotModuleSpecific, 0, 0);
            control.DisplayChanged += BeginAction;
        }

        public void Init()
        {
        }

        #endregion construction

        /// <summary>
        /// Duplicates are ignored. A new function receives the current mode before being added, so
        /// it matches the others.
        /// </summary>
        public void AddFunction(TileTestFunction function)
        {
            PriroraAssert.Assert(function != null);
            if (!m_funcList.Contains(function))
            {
                function.TestMode = TestModeState;
                m_funcList.Add(function);
            }
        }

        /// <summary>
        /// Only TileTestModeType enum values change the mode; other values are ignored.
        /// </summary>
        void BeginAction(object sender, ValueEventArgs e)
        {
            EnumValueEventArgs<TileTestModeType> v = e as EnumValueEventArgs<TileTestModeType>;
            if (v != null)
            {
                TestModeState = v.EnumValue;
            }
        }

        /// <summary>
        /// The setter stores the value and tells the device manager whether any test mode is active
        /// (None disables it). It then pushes the mode to every function. Entering Soak resets the
        /// colour to Green, runs one tick at once so green shows straight away, and then starts the
        /// 2-second timer. Setting Soak again restarts this. Any other mode stops the timer.
        /// </summary>
        public TileTestModeType TestModeState
        {
            get
            {
                return m_testMode;
            }
            set
            {
                m_testMode = value;
                bool enableTestMode = (value != TileTestModeType.None);
                PriroraDeviceManager.Instance.EnableTestMode(enableTestMode);
                foreach (TileTestFunction f in m_funcList)
                {
                    f.TestMode = value;
                }

                if ( value == TileTestModeType.Soak )
                {
                    m_soakColour = LedColourType.Green;
                    SoakTimerCallback(null);
                    BeginSoak();
                }
                else
                {
                    EndSoak();
                }
            }
        }

        void BeginSoak()
        {
            m_soakCallback.Change( 2000, 2000 );
        }

        void EndSoak()
        {
            m_soakCallback.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
        }

        /// <summary>
        /// Also called directly by the mode setter. Each function receives the current colour,
        /// which then advances Green, Red, Amber, Green. Any other colour is left unchanged.
        /// Exceptions are logged and rethrown only when ProcessUtil says unhandled exceptions
        /// terminate the process; the debug name is always cleared.
        /// </summary>
        void SoakTimerCallback(object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SoakTimerCallback");
                foreach ( TileTestFunction f in m_funcList )
                {
                    f.UpdateSoakColour( m_soakColour );
                }
                switch ( m_soakColour )
                {
                    case LedColourType.Green: m_soakColour = LedColourType.Red; break;
                    case LedColourType.Red: m_soakColour = LedColourType.Amber; break;
                    case LedColourType.Amber: m_soakColour = LedColourType.Green; break;
                }
            }
            catch (Exception e)
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SoakTimerCallback failed with {0}", e);
                if ( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }

    /// <summary>
    /// Tests a push switch by lighting its key. m_soaking here holds whether the LED is on.
    /// </summary>
    public class TestPushSwitchFunction : TileTestFunction
    {
        bool m_soaking;

        public TestPushSwitchFunction( string name, AssignerRegularity regularity, int regular, int index )
            : base( name, regularity, regular, index, DisplayAs.SwitchUnlitKey, null )
        {
        }

        /// <summary>
        /// Display starts lit, waiting for the press that turns it off; every other mode starts
        /// unlit.
        /// </summary>
        internal override void OrderPane()
        {
            switch (TestMode)
            {
                case TileTestModeType.None: /* fall through */
                case TileTestModeType.ManualOnPoll: /* fall through */
                case TileTestModeType.Soak:
                    m_soaking = false;
                    break;
                case TileTestModeType.Display:
                    m_soaking = true;
                    break;
            }

            RebuildBuilder(m_soaking);
        }

        /// <summary>
        /// In ManualOnPoll, a Push toggles, Polled forces on and StoppedPolling forces off. The
        /// state is resent after any switch event, so a Release resends it unchanged. In Display, a
        /// Push or Polled turns the LED off. Non-switch input is ignored.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs swe = e as SwitchValueEventArgs;
            if (swe == null)
                return;

            switch (TestMode)
            {
                case TileTestModeType.ManualOnPoll:
                    switch (swe.SwitchValue)
                    {
                        case SwitchEventType.Push:
                            m_soaking = !m_soaking;
                            break;
                        case SwitchEventType.Polled:
                            m_soaking = true;
                            break;
                        case SwitchEventType.StoppedPolling:
                            m_soaking = false;
                            break;
                    }
                    RebuildBuilder(m_soaking);
                    break;

                case TileTestModeType.Display:
                    switch (swe.SwitchValue)
                    {
                        case SwitchEventType.Push: /* fall through */
                        case SwitchEventType.Polled:
                            RebuildBuilder(false);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the on or off LED arguments. The encoder-with-extra-LEDs test calls this directly,
        /// which leaves m_soaking unchanged, so a later toggle starts from this function's own
        /// state.
        /// </summary>
        virtual internal void RebuildBuilder(bool on)
        {
            SendToDisplays(on ? LedArgsOn : LedArgsOff);
        }
        
    }
}
