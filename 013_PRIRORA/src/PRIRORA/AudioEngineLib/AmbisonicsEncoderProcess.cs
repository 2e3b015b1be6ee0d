/*
 * Keeps the settings of one AMBISONICS_ENCODER block and sends each change as a message. The
 * settings are twelve input routes, an azimuth, elevation and gain, and the normalisation and
 * component ordering of its output. The constructor runs Init for defaults. Every setter then
 * stores and sends its value while holding m_lock. ResendMessages sends the whole state as one
 * message, and Check verifies it field by field against a connection.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AmbisonicsEncoderProcess : ProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Twelve legs in and out. The value also sets how far apart consecutive blocks' output
        /// slots are.
        /// </summary>
        public const int NumLegs = 12;

        private bool m_inState;
        private float m_azimuth;
        private float m_elevation;
        private float m_gain;
        private AmbisonicsNormalisation m_normalisation;
        private AmbisonicsComponentOrdering m_outputOrder;
        /// <summary>
        /// One route per input leg, indexed 0 to 11, written only by Init and SetInputRoute.
        /// </summary>
        private readonly int[] m_inputRoutes = new int[NumLegs];

        public AmbisonicsEncoderProcess(ISendsToConnections connections, int blockNum) : base(connections, blockNum) 
        {
            // Init assigns defaults without sending, so connections see them only after
            // ResendMessages or a setter.
            Init();
        }

        public override void Init()
        {
            for (int x = 0; x < NumLegs; ++x)
            {
                // Every leg starts on FixedRoutes.SILENCE rather than the array default of zero.
                m_inputRoutes[x] = FixedRoutes.SILENCE;
            }
            m_inState = false;
            m_azimuth = 0.0f;
            m_elevation = 0.0f;
            // Gain starts at 1.0, while azimuth and elevation start at 0.
            m_gain = 1.0f;
            m_outputOrder = AmbisonicsComponentOrdering.AmbisonicChannelNumber;
            m_normalisation = AmbisonicsNormalisation.SemiNormalised3D;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Layout, in order: block number, used flag, inState, the twelve routes,
                // normalisation, output ordering, then azimuth, elevation and gain. Changing the
                // call order changes the message.
                var m = TxMessage.Allocate(AudioEngineMessages.AMBISONICS_ENCODER_USED, 128);
                m.AddUInt((uint)Num);
                m.AddBool(m_used);
                m.AddBool(m_inState);
                for (int x = 0; x < NumLegs; ++x)
                {
                    // Routes are stored as int and sent through an unchecked uint cast, so -1 goes
                    // out as 4294967295.
                    m.AddUInt((uint)m_inputRoutes[x]);
                }
                m.AddUInt((uint)m_normalisation);
                m.AddUInt((uint)m_outputOrder);
                m.AddFloat(m_azimuth);
                m.AddFloat(m_elevation);
                m.AddFloat(m_gain);
                // Sent to the connections passed in, inside the lock, so the snapshot cannot
                // change while it is built.
                connectionsForResend.SendMessage(m);
            }
        }


        /**********************************
        * SetInputRoute / GetInputRoute methods
        * Overrides ProcessBlock SetInputRoute / GetInputRoute
        * ********************************/
        public override void SetInputRoute(int input, int route)
        {
            // input outside 0 to 11 throws IndexOutOfRangeException before anything is sent. The
            // route value is not validated.
            lock (m_lock)
            {
                m_inputRoutes[input] = route;
                SendIntIntMessage(AudioEngineMessages.AMBISONICS_ENCODER_INPUT_ROUTE, input, m_inputRoutes[input]);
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
            // Each block owns twelve consecutive slots after AMBISONICS_ENCODER_START_SLOT. Block
            // 3, output 2 gives start + 3*12 + 2 = start + 38. output is not range checked.
            return FixedRoutes.AMBISONICS_ENCODER_START_SLOT + Num * NumLegs + output;
        }


        /**********************************
        * Abstract implementations
        * *******************************/
        public override int NumOutputs { get { return NumLegs; } }
        public override int NumInputs { get { return NumLegs; } }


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
                    // A message goes out on every assignment, even an unchanged one.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_ENCODER_INSTATE, m_inState);
                }
            }
        }

        /**********************************
        * azimuth methods
        * *******************************/
        public float Azimuth
        {
            get
            {
                return m_azimuth;
            }
            set
            {
                lock (m_lock)
                {
                    m_azimuth = value;
                    // The angle is sent as given, with no wrapping or clamping.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_ENCODER_AZIMUTH, m_azimuth);
                }
            }
        }

        /**********************************
        * elevation methods
        * *******************************/
        public float Elevation
        {
            get
            {
                return m_elevation;
            }
            set
            {
                lock (m_lock)
                {
                    m_elevation = value;
                    // Sent as given. Setting azimuth and elevation together takes two calls and
                    // two messages.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_ENCODER_ELEVATION, m_elevation);
                }
            }
        }

        /**********************************
        * gain methods
        * *******************************/
        public float Gain
        {
            get
            {
                return m_gain;
            }
            set
            {
                lock (m_lock)
                {
                    m_gain = value;
                    // Any float is accepted, including 0 and negative values.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_ENCODER_GAIN, m_gain);
                }
            }
        }


        /**********************************
        * normalisation methods
        * *******************************/
        public AmbisonicsNormalisation Normalisation
        {
            get
            {
                return m_normalisation;
            }
            set
            {
                lock (m_lock)
                {
                    m_normalisation = value;
                    // The enum is cast to uint for the message, and undefined values are not
                    // rejected.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_ENCODER_NORMALISATION, (uint)m_normalisation);
                }
            }
        }

        /**********************************
        * ordering methods
        * *******************************/
        public AmbisonicsComponentOrdering OutputOrder
        {
            get
            {
                return m_outputOrder;
            }
            set
            {
                lock (m_lock)
                {
                    m_outputOrder = value;
                    // Stored and sent like Normalisation, with no check that the two settings
                    // agree.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_ENCODER_OUTPUT_ORDER, (uint)m_outputOrder);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // &= does not short-circuit on bool, so every check runs even after one fails. The
            // method returns true only if all pass.
            bool success = CheckBool(connection, 8903, "Ambisonics Encoder used", m_used);
            success &= CheckBool(connection, 8905, "Ambisonics Encoder inState", m_inState);
            for (int i = 0; i < NumLegs; ++i)
            {
                // One check per leg, with the leg number appended to the label and the index
                // passed twice beside the stored route.
                success &= CheckSIntIntInt(connection, 8907, "Ambisonics Encoder inputRoute " + i, i, i, m_inputRoutes[i]);
            }
            success &= CheckFloat(connection, 8909, "Ambisonics Encoder azimuth", m_azimuth);
            success &= CheckFloat(connection, 8911, "Ambisonics Encoder elevation", m_elevation);
            success &= CheckFloat(connection, 8913, "Ambisonics Encoder gain", m_gain);
            success &= CheckUInt(connection, 8915, "Ambisonics Encoder normalisation", (uint)m_normalisation);
            success &= CheckUInt(connection, 8917, "Ambisonics Encoder outputOrder", (uint)m_outputOrder);
            return success;
        }
    }
}
