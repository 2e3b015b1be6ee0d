/*
 * Keeps the settings of one FFT overlay block and sends each change as a message. It derives from
 * GraphableProcessBlock and is given a graph ID of NumFftOverlayValues points for its overlay
 * number. It stores two input routes and an ID, which can be set together in one message through
 * SetInputAndId or one route at a time through SetInputRoute. Offset, speed and inState setters
 * store and send under m_lock. ResendMessages sends the full state, and Check verifies part of it
 * against a connection.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class FftOverlayProcess : GraphableProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Two stored routes: index 0 is set from SetInputAndId's left argument and index 1 from
        /// its right.
        /// </summary>
        public const int NumLegs = 2;
        /// <summary>
        /// The number of values in this block's graph, passed to the MeterGraphID in the
        /// constructor.
        /// </summary>
        public const int NumFftOverlayValues = 640;

        private bool m_inState;
        private float m_offset;
        private int m_id;
        private int m_speed;

        private readonly int[] m_inputRoutes = new int[NumLegs];

        public FftOverlayProcess(ISendsToConnections connections, int fftAnalyserOverlayNum) : 
            base(connections, fftAnalyserOverlayNum, new MeterGraphID(MeteringType.FftOverlayGraphProcess, fftAnalyserOverlayNum, NumFftOverlayValues)) 
        {
            Init();
        }

        public override void Init()
        {
            for (int x = 0; x < NumLegs; ++x)
            {
                m_inputRoutes[x] = FixedRoutes.SILENCE;
            }
            m_inState = false;
            // Offset starts at 1.0, while speed and the ID start at 0.
            m_offset = 1.0f;
            m_speed = 0;
            m_id = 0;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Layout: block number as a signed int, inState, the two routes as uint, offset,
                // speed, ID. Unlike the decoder and encoder blocks, no used flag is sent.
                var m = TxMessage.Allocate(AudioEngineMessages.FFT_OVERLAY_USED, 128);
                m.AddInt(Num);
                m.AddBool(m_inState);
                for (int x = 0; x < NumLegs; ++x)
                {
                    m.AddUInt((uint)m_inputRoutes[x]);
                }
                m.AddFloat(m_offset);
                m.AddInt(m_speed);
                m.AddInt(m_id);
                connectionsForResend.SendMessage(m);
            }
        }

        /// <summary>
        /// NumInputs and NumOutputs both report 1, although two routes are stored.
        /// </summary>
        public override int NumInputs { get { return 1; } }
        public override int NumOutputs { get { return 1; } }

        public void SetInputAndId(int id, int left, int right)
        {
            lock (m_lock)
            {
                // Both routes and the ID are written in one locked step, so no other locked call
                // sees a half-updated pair.
                m_inputRoutes[0] = left;
                m_inputRoutes[1] = right;
                m_id = id;

                // One combined message carries the ID and both routes. No per-route
                // FFT_OVERLAY_INPUT_ROUTE messages are sent on this path.
                var m = TxMessage.Allocate(AudioEngineMessages.FFT_ANALYSER_SET_INPUT_IDS_AND_ADMIN, 128);
                m.AddInt(Num);
                m.AddInt(id);
                m.AddInt(left);
                m.AddInt(right);
                // Sent through m_connections directly instead of a Send helper, because the
                // message carries four values.
                m_connections.SendMessage(m);
            }
        }

        /**********************************
        * SetInputRoute / GetInputRoute methods
        * Overrides ProcessBlock SetInputRoute / GetInputRoute
        * ********************************/
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                // input must be 0 or 1. Any other index throws IndexOutOfRangeException before
                // anything is sent.
                m_inputRoutes[input] = route;
                SendIntIntMessage(AudioEngineMessages.FFT_OVERLAY_INPUT_ROUTE, input, m_inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return m_inputRoutes[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Every output maps to FixedRoutes.SILENCE, so this block offers no output slot to
            // route from.
            return FixedRoutes.SILENCE;
        }


        /**********************************
        * inState methods
        * *******************************/
        public bool InState
        {
            get
            {
                return m_inState;
            }
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(AudioEngineMessages.FFT_OVERLAY_INSTATE, m_inState);
                }
            }
        }

        /**********************************
        * offset methods
        * *******************************/
        public float Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                lock (m_lock)
                {
                    m_offset = value;
                    // Any float is stored and sent unchanged.
                    SendFloatMessage(AudioEngineMessages.FFT_OVERLAY_OFFSET, m_offset);
                }
            }
        }

        /**********************************
        * speed methods
        * *******************************/
        public int Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                lock (m_lock)
                {
                    m_speed = value;
                    // Sent as an int with no range check.
                    SendIntMessage(AudioEngineMessages.FFT_OVERLAY_SPEED, m_speed);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // The checks are chained with success && check, which short-circuits. After the first
            // failure, the remaining checks are not run. The ID is not among the values checked.
            bool success = CheckFloat(connection, 9706, "FFT Overlay Offset", m_offset);
            for (int x = 0; x < NumLegs; ++x)
            {
                // Both legs use the same label and check number, with the leg index passed twice
                // beside the stored route.
                success = success && CheckSIntIntInt(connection, 4209, "FFT Overlay  input route", x, x, m_inputRoutes[x]);
            }
            success = success && CheckBool(connection, 9702, "FFT Overlay  inState", m_inState);
            return success && CheckInt(connection, 9708, "FFT Overlay Speed", m_speed);
        }
    }
}
