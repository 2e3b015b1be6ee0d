/*
 * Keeps a host-side copy of one de-noiser's settings on a single-input block; the base class gets
 * code 2406 and DENOISER_START_SLOT. Each setter stores its value under m_lock and sends it at
 * once. ResendMessages packs the full state, including all six band gains, into one code 2400
 * message. Check compares each cached value with a connection, using codes one above the setters'
 * send codes, and goes on only while every earlier check has passed. The constructor calls Init,
 * which resets the copy without sending anything.
 */
using System;
using System.Diagnostics;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Represents/controls a De-Noiser in the mix engine.
    /// </summary>
    public class DeNoiserProcess
        : MonoProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// The band count sizes m_gains and bounds SetGain. It also sets how many gains
        /// ResendMessages sends and Check compares.
        /// </summary>
        public const int NUM_BANDS = 6;
        public const double INIT_SAMPLE_RATE = 99999.0;


        #region Cached parameter values

        private double m_sampleRate;
        private bool m_inState;

        private bool m_longAtt;
        private bool m_longRel;
        private int m_range;
        private double m_threshold;
        /// <summary>
        /// One gain per band, indexed from 0 to NUM_BANDS - 1; all are 1.0 after Init.
        /// </summary>
        private double[] m_gains;

        #endregion

        public DeNoiserProcess( ISendsToConnections connections, int deNoiserNum )
            : base( connections, deNoiserNum, 2406, FixedRoutes.DENOISER_START_SLOT )
        {
            Init();
        }

        #region ProcessBlock Implementation

        public override void Init()
        {
            // m_inputRoute comes from the base class and is reset here together with this class's
            // own fields.
            m_inputRoute = FixedRoutes.SILENCE;

            m_sampleRate = INIT_SAMPLE_RATE;
            m_inState = false;
            m_longAtt = false;
            m_longRel = false;
            m_range = 0;
            m_threshold = 1.0;
            // Init allocates a new array each time, so calling Init again discards the earlier
            // gains.
            m_gains = new double[ NUM_BANDS ];

            for ( int i = 0; i < NUM_BANDS; ++i )
            {
                m_gains[ i ] = 1.0;
            }
        }


        public override void ResendMessages( ISendsToConnections connectionsForResend )
        {
            lock ( m_lock )
            {
                // The order of the Add calls sets the message layout: number, used, in-state,
                // input route, sample rate, range, the two long flags, threshold, then the six
                // gains from band 0 upward.
                TxMessage txMessage = TxMessage.Allocate( 2400, 128 );


                txMessage.AddInt( Num );
                txMessage.AddBool( m_used );

                txMessage.AddBool( m_inState );
                txMessage.AddInt( m_inputRoute );

                txMessage.AddDouble( m_sampleRate );

                txMessage.AddInt( m_range );

                txMessage.AddBool( m_longAtt );
                txMessage.AddBool( m_longRel );

                // Threshold and the gains are sent as doubles here, the same as in their
                // single-value messages.
                txMessage.AddDouble( m_threshold );

                for ( int i = 0; i < NUM_BANDS; ++i )
                {
                    txMessage.AddDouble( m_gains[ i ] );
                }

                connectionsForResend.SendMessage( txMessage, false );
            }
        }

        #endregion

        #region Public Interface

        // Button press to enable - i.e. inState is disabled by default.
        public bool InState
        {
            // Write-only; the cached value is read back only by ResendMessages and Check.
            set
            {
                lock ( m_lock )
                {
                    m_inState = value;
                    SendBoolMessage( 2404, m_inState );
                }
            }
        }

        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock ( m_lock )
                {
                    m_sampleRate = value;
                    SendDoubleMessage( 2408, m_sampleRate );
                }
            }
        }
        
        public bool LongAtt
        {
            set
            {
                lock ( m_lock )
                {
                    m_longAtt = value;
                    SendBoolMessage( 2416, m_longAtt );
                }
            }
        }

        public bool LongRel
        {
            set
            {
                lock ( m_lock )
                {
                    m_longRel = value;
                    SendBoolMessage( 2418, m_longRel );
                }
            }
        }

        public int Range
        {
            set
            {
                lock ( m_lock )
                {
                    m_range = value;
                    SendIntMessage( 2410, m_range );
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
                    SendDoubleMessage( 2412, m_threshold );
                }
            }
        }

        /// <summary>
        /// A band outside 0 to 5, such as 6 or -1, is traced as an error and is neither stored nor
        /// sent. A valid band sends its index and gain under code 2414.
        /// </summary>
        public void SetGain(int band, double gain )
        {
            lock ( m_lock )
            {
                if ( band >= 0 && band < NUM_BANDS )
                {
                    m_gains[ band ] = gain;
                    SendIntDoubleMessage( 2414, band, m_gains[ band ] );
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "SetGain: Invalid band index {0}", band );
                }
            }
        }

        #endregion

        /// <summary>
        /// Once one field fails, status &amp;&amp; skips every later check, including the gain
        /// loop.
        /// </summary>
        public override bool Check( Connection connection )
        {
            bool status = true;

            status = status && CheckBool( connection, 2403, "de-noiser used", m_used );
            status = status && CheckBool( connection, 2405, "de-noiser inState", m_inState );
            status = status && CheckInt( connection, 2407, "de-noiser input route", m_inputRoute );
            status = status && CheckDouble( connection, 2409, "de-noiser sample rate", m_sampleRate );
            status = status && CheckInt( connection, 2411, "de-noiser range", m_range );
            status = status && CheckBool( connection, 2417, "de-noiser long attack", m_longAtt );
            status = status && CheckBool( connection, 2419, "de-noiser long release", m_longRel );
            status = status && CheckDouble( connection, 2413, "de-noiser threshold", m_threshold );
            for ( int i = 0; i < NUM_BANDS; ++i )
            {
                // Each band is checked on its own with its index, so only the first failing band
                // gets reported.
                status = status && CheckSIntIntDouble( connection, 2415, "de-noiser gain", i, i, m_gains[ i ] );
            }

            return status;
        }
    }
}
