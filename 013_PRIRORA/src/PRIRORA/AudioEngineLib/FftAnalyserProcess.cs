/*
 * Controls one FFT analyser from the host: a graphable block with one input and one output,
 * registered with a MeterGraphID sized for NUM_FFT_VALS values. The setters store the in-state,
 * offset and speed under m_lock and send each one at once; the input route goes out with
 * m_inputRouteMsgCode. ResendMessages sends the full state as one code 3700 message. Check
 * compares the same fields with a connection and stops at the first mismatch. Unlike the other
 * blocks here, these properties also have getters that return the cached values.
 */
namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Represents/controls an FFT Analyser in the mix engine.
    /// </summary>
    public sealed class FftAnalyserProcess
        : GraphableProcessBlock, IInOutProcess
    {
        
        // The number of FFT bars we're generating.

        #region Constants

        public const int NUM_FFT_VALS = 320;
        #endregion


        /// <summary>
        /// Set once in the constructor to 3706 and FFT_ANALYSER_START_SLOT. SetInputRoute and
        /// GetOutputSlot read them.
        /// </summary>
        private readonly int m_inputRouteMsgCode;
        private readonly int m_outputStartSlot;


        #region Cached parameter values

        private int m_analyserInputRoute;
        private bool m_inState;
        private float m_offset;
        private int m_speed;

        #endregion

        public FftAnalyserProcess( ISendsToConnections connections, int fftAnalyserNum )
            : base( connections, fftAnalyserNum, new MeterGraphID( 11, fftAnalyserNum, NUM_FFT_VALS ) )
        {
            m_inputRouteMsgCode = 3706;
            m_outputStartSlot = FixedRoutes.FFT_ANALYSER_START_SLOT;

            Init();
        }

        #region ProcessBlock Implementation

        public override void Init()
        {
            m_analyserInputRoute =
            FixedRoutes.SILENCE;
            m_inState = false;
            m_offset = 1.0f;
            m_speed = 0;
        }

        public override void ResendMessages( ISendsToConnections connectionsForResend )
        {
            lock ( m_lock )
            {
                // The layout is number, used, in-state, input route, offset, speed. Check verifies
                // the same fields using codes one above each send code.
                TxMessage txMessage = TxMessage.Allocate( 3700, 128 );


                txMessage.AddInt( Num );
                txMessage.AddBool( m_used );

                txMessage.AddBool( m_inState );
                txMessage.AddInt( m_analyserInputRoute );
                txMessage.AddFloat( m_offset );
                txMessage.AddInt( m_speed );

                connectionsForResend.SendMessage( txMessage, false );
            }
        }



        public override int NumInputs
        { get { return 1; } }

        public override int NumOutputs
        { get { return 1; } }

        /// <summary>
        /// The input argument is ignored, so any index sets the analyser's single route, which is
        /// sent at once.
        /// </summary>
        public override void SetInputRoute( int input, int route )
        {
            lock ( m_lock )
            {
                m_analyserInputRoute = route;

                SendIntMessage( m_inputRouteMsgCode, m_analyserInputRoute );
            }
        }

        /// <summary>
        /// Returns the one route whatever index is asked for.
        /// </summary>
        public override int GetInputRoute( int input )
        {
            lock ( m_lock )
            {
                return m_analyserInputRoute;
            }
        }

        public override int GetOutputSlot( int output )
        {
            // There is one output per analyser, at Num past the start slot; for example, Num 2
            // gives FFT_ANALYSER_START_SLOT + 2.
            return m_outputStartSlot + Num;
        }

        #endregion

        #region Public Interface

        // Button press to enable - i.e. inState is disabled by default.
        public bool InState
        {
            // The getters read the cached field without taking m_lock, whereas the setters take
            // it.
            get
            {
                return m_inState;
            }
            set
            {
                lock ( m_lock )
                {
                    m_inState = value;
                    SendBoolMessage( 3704, m_inState );
                }
            }
        }

        public float Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                lock ( m_lock )
                {
                    m_offset = value;
                    SendFloatMessage( 3708, m_offset );
                }
            }
        }

        public int Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                lock ( m_lock )
                {
                    m_speed = value;
                    SendIntMessage( 3710, m_speed );
                }
            }
        }
        #endregion

        public override bool Check( Connection connection )
        {

            return
            CheckBool( connection, 3703, "FFT Analyser used", m_used ) &&
            CheckInt( connection, 3707, "FFT Analyser input route", m_analyserInputRoute ) &&
            CheckBool( connection, 3705, "FFT Analyser inState", m_inState ) &&
            CheckFloat( connection, 3709, "FFT Offset", m_offset ) &&
            CheckInt( connection, 3711, "FFT Speed", m_speed );
        }
    }
}
