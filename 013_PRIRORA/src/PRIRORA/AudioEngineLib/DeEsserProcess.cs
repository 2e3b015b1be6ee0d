/*
 * Keeps a host-side copy of a de-esser's settings. Each setter stores its value under m_lock and
 * sends it at once with an even message code. ResendMessages packs the whole cached state into one
 * code 1500 message for the given connections. Check compares each cached value with a connection,
 * using the code one above each send code. Input 0 carries the main audio and input 1 an optional
 * external key. The side-chain route that is sent follows the key route only while UseExternalKey
 * is set; otherwise it is the main route. The constructor calls Init, which resets the copy
 * without sending anything.
 */
namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Represents/controls a De-Esser in the mix engine.
    /// </summary>
    public sealed class DeEsserProcess
        : MeteredProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// ResendMessages sends this sample rate and Check compares it until the
        /// ISampleRateAwareProcess setter supplies another value.
        /// </summary>
        public const double INIT_SAMPLE_RATE = 99999.0;

        #region Cached parameter values

        private bool m_inState;
        private int m_mainInputRoute;
        /// <summary>
        /// Route wired to input 1. It is kept even while the external key is off, so turning the
        /// key on picks it up again.
        /// </summary>
        private int m_sideChainInputRoute;

        private double m_sampleRate;
        private double m_filtFreqW0;
        private double m_threshold;
        private double m_ratio;

        private bool m_splitState;
        private bool m_bandpassState;
        /// <summary>
        /// Decides which route GetSideChainRoute reports. A change here has to be followed by
        /// SendSideChainRoute, as the UseExternalKey setter does.
        /// </summary>
        private bool m_useExternalKey;

        #endregion

        public DeEsserProcess( ISendsToConnections connections, int deesserNum )
            : base( connections, deesserNum, new MeterID( 8, deesserNum ) )
        {
            // Init only fills the fields and sends nothing; values reach the engine through the
            // setters or ResendMessages.
            Init();
        }

        #region ProcessBlock Implementation

        public override void Init()
        {
            m_inState = true;

            m_mainInputRoute = FixedRoutes.SILENCE;
            m_sideChainInputRoute = FixedRoutes.SILENCE;

            m_sampleRate = INIT_SAMPLE_RATE;
            m_filtFreqW0 = 1.0;
            m_threshold = 0.0;
            m_ratio = 0.0;

            m_splitState = false;
            m_bandpassState = false;
            m_useExternalKey = false;
        }


        public override void ResendMessages( ISendsToConnections connectionsForResend )
        {
            lock ( m_lock )
            {
                // The order of the Add calls sets the field layout of the full-state message:
                // number, main route, effective side-chain route, used, in-state, sample rate,
                // three float parameters, then the two flags.
                TxMessage txMessage = TxMessage.Allocate( 1500, 128 );


                txMessage.AddInt( Num );

                txMessage.AddInt( m_mainInputRoute );
                // The effective side-chain route is sent here, so the external-key flag itself
                // never appears in this message.
                txMessage.AddInt( GetSideChainRoute() );

                txMessage.AddBool( m_used );

                txMessage.AddBool( m_inState );

                txMessage.AddDouble( m_sampleRate );

                // The double fields are narrowed to float here, just as in their setters and in
                // Check.
                txMessage.AddFloat( ( float )m_filtFreqW0 );
                txMessage.AddFloat( ( float )m_threshold );
                txMessage.AddFloat( ( float )m_ratio );

                txMessage.AddBool( m_splitState );
                txMessage.AddBool( m_bandpassState );

                connectionsForResend.SendMessage( txMessage, false );
            }
        }

        public override int NumInputs
        { get { return 2; } }

        public override int NumOutputs
        { get { return 2; } }

        public override void SetInputRoute( int input, int route )
        {
            lock ( m_lock )
            {
                // Input 0 is the main signal and its route is always sent as index 0 of code 1506.
                // While no external key is used it also serves as the side-chain route, so index 1
                // is re-sent as well.
                if ( input == 0 )
                {
                    m_mainInputRoute = route;

                    SendIntIntMessage( 1506, 0, m_mainInputRoute );

                    if ( !m_useExternalKey )
                    {
                        SendSideChainRoute();
                    }
                }
                else if ( input == 1 )
                {
                    // The input 1 route is always stored but only sent while the external key is
                    // active. Input numbers other than 0 and 1 are ignored.
                    m_sideChainInputRoute = route;

                    if ( m_useExternalKey )
                    {
                        SendSideChainRoute();
                    }
                }
            }
        }

        public override int GetInputRoute( int input )
        {
            lock ( m_lock )
            {
                if ( input == 0 )
                {
                    return m_mainInputRoute;
                }
                else if ( input == 1 )
                {
                    return m_sideChainInputRoute;
                }

                // Any input other than 0 or 1 reports silence.
                return FixedRoutes.SILENCE;
            }
        }

        public override int GetOutputSlot( int output )
        {
            // Output 0 is the processed signal and any other output number maps to the side-chain
            // output. For example, Num 3 gives DEESSER_START_SLOT + 3 or DEESSER_SC_START_SLOT +
            // 3.
            return ( output == 0 ? FixedRoutes.DEESSER_START_SLOT : FixedRoutes.DEESSER_SC_START_SLOT ) + Num;
        }

        #endregion

        private void SendSideChainRoute()
        {
            // Setters call this while already holding m_lock. C# lock lets the same thread
            // re-enter it.
            lock ( m_lock )
            {
                SendIntIntMessage( 1506, 1, GetSideChainRoute() );
            }
        }

        /// <summary>
        /// Takes no lock of its own, so callers hold m_lock. For example, with main route 12 and
        /// key route 40 it returns 12 when the key is off and 40 when it is on.
        /// </summary>
        private int GetSideChainRoute()
        {
            if ( m_useExternalKey )
            {
                return m_sideChainInputRoute;
            }
            return m_mainInputRoute;
        }

        #region Public Interface

        /// <summary>
        /// Write-only, like the other settings here; the cached value is read back only by
        /// ResendMessages and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock ( m_lock )
                {
                    m_inState = value;
                    SendBoolMessage( 1504, m_inState );
                }
            }
        }
        /// <summary>
        /// An explicit interface member, so it can be set only through an ISampleRateAwareProcess
        /// reference. Unlike the other numeric settings it is sent as a double.
        /// </summary>
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock ( m_lock )
                {
                    m_sampleRate = value;
                    SendDoubleMessage( 1518, m_sampleRate );
                }
            }
        }

        /// <summary>
        /// Sent as a float with code 1508; Check labels it the filter's normalised angular
        /// frequency.
        /// </summary>
        public double FiltFreqW0
        {
            set
            {
                lock ( m_lock )
                {
                    m_filtFreqW0 = value;
                    SendFloatMessage( 1508, ( float )m_filtFreqW0 );
                }
            }
        }

        public double Threshold
        {
            set
            {
                lock ( m_lock )
                {
                    m_threshold = value;
                    SendFloatMessage( 1510, ( float )m_threshold );
                }
            }
        }

        public double Ratio
        {
            set
            {
                lock ( m_lock )
                {
                    m_ratio = value;
                    SendFloatMessage( 1512, ( float )m_ratio );
                }
            }
        }

        public bool SplitState
        {
            set
            {
                lock ( m_lock )
                {
                    m_splitState = value;
                    SendBoolMessage( 1514, m_splitState );
                }
            }
        }

        public bool BandpassState
        {
            set
            {
                lock ( m_lock )
                {
                    m_bandpassState = value;
                    SendBoolMessage( 1516, m_bandpassState );
                }
            }
        }

        /// <summary>
        /// Switching the key source sends neither input route itself, only the recomputed
        /// side-chain route at index 1.
        /// </summary>
        public bool UseExternalKey
        {
            set
            {
                lock ( m_lock )
                {
                    m_useExternalKey = value;
                    SendSideChainRoute();
                }
            }
        }
        #endregion

        /// <summary>
        /// Because of &amp;&amp;, checking stops at the first mismatch. The side-chain check
        /// compares the effective route, not m_sideChainInputRoute.
        /// </summary>
        public override bool Check( Connection connection )
        {
            return

            CheckSIntIntInt( connection, 1507, "De-Esser input route", 0, 0, m_mainInputRoute ) &&
            CheckSIntIntInt( connection, 1507, "De-Esser side-chain route", 1, 1, GetSideChainRoute() ) &&
            CheckBool( connection, 1503, "De-Esser used", m_used ) &&
            CheckBool( connection, 1505, "De-Esser inState", m_inState ) &&
            CheckDouble( connection, 1519, "De-Esser sample rate", m_sampleRate ) &&
            CheckFloat( connection, 1509, "De-Esser filt normalised angular freq", ( float )m_filtFreqW0 ) &&
            CheckFloat( connection, 1511, "De-Esser threshold", ( float )m_threshold ) &&
            CheckFloat( connection, 1513, "De-Esser ratio", ( float )m_ratio ) &&
            CheckBool( connection, 1515, "De-Esser split state", m_splitState ) &&
            CheckBool( connection, 1517, "De-Esser bandpass state", m_bandpassState );
        }
    }
}
