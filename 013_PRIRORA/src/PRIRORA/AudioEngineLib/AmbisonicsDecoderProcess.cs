/*
 * Keeps the settings of one AMBISONICS_DECODER block and sends each change as a message. Besides
 * the twelve input routes and the input ordering and normalisation, it holds a roll, pitch and yaw
 * rotation and a choice of output target, with settings for both multi-speaker and binaural
 * output. The constructor runs Init, which sets defaults without sending. Every setter stores its
 * value and sends a message inside m_lock. ResendMessages writes the full state as one message,
 * and Check compares each field against a connection.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AmbisonicsDecoderProcess : ProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Twelve legs in and out. The value is also the per-block stride used to compute output
        /// slots.
        /// </summary>
        public const int NumLegs = 12;

        private bool m_inState;
        private AmbisonicsComponentOrdering m_inputOrder;
        private AmbisonicsNormalisation m_inputNormalisation;
        /// <summary>
        /// Roll, pitch and yaw are plain floats. Init sets all three to 0, and no wrapping or range
        /// limit is applied anywhere in this class.
        /// </summary>
        private float m_roll;
        private float m_pitch;
        private float m_yaw;
        /// <summary>
        /// One route per input leg, indexed 0 to 11. Only Init and SetInputRoute write to it.
        /// </summary>
        private readonly int[] m_inputRoutes = new int[NumLegs];
        /// <summary>
        /// The output target is stored independently of the multi-speaker and binaural fields
        /// below. Those fields can be set and are always resent whichever target is chosen.
        /// </summary>
        private AmbisonicsDecoderOutputTarget m_outputTarget;
        private AmbisonicsMultiSpeakerDecoderType m_multiSpeakerDecoderType;
        private AmbisonicsBinauralVirtualSpeakerArray m_binauralVirtualSpeakerArray;
        private AmbisonicsBinauralHrtfData m_binauralHrtfData;
        private AmbisonicsRegularArrayShelfFreq m_binauralShelfFreq;

        public AmbisonicsDecoderProcess(ISendsToConnections connections, int blockNum) : base (connections, blockNum) 
        {
            // A fresh block starts from the values in Init. Nothing is sent until a setter or
            // ResendMessages is called.
            Init();
        }

        public override int NumInputs { get { return NumLegs; } }
        public override int NumOutputs { get { return NumLegs; } }

        public override void Init()
        {
            m_inState = false;
            m_inputOrder = AmbisonicsComponentOrdering.AmbisonicChannelNumber;
            m_inputNormalisation = AmbisonicsNormalisation.SemiNormalised3D;
            m_roll = 0.0f;
            m_pitch = 0.0f;
            m_yaw = 0.0f;
            for (int x = 0; x < NumLegs; ++x)
            {
                // Every leg starts on FixedRoutes.SILENCE, so no input is connected until
                // SetInputRoute is called.
                m_inputRoutes[x] = FixedRoutes.SILENCE;
            }
            // The default target is multi-speaker with the Panner decoder type. The binaural
            // defaults below are set anyway, so switching target later finds defined values.
            m_outputTarget = AmbisonicsDecoderOutputTarget.MultiSpeaker;
            m_multiSpeakerDecoderType = AmbisonicsMultiSpeakerDecoderType.Panner;
            m_binauralVirtualSpeakerArray = AmbisonicsBinauralVirtualSpeakerArray.Diode8SpeakerIrregular;
            // Init sets the shelf frequency before the HRTF data. Order does not matter here
            // because these are plain assignments.
            m_binauralShelfFreq = AmbisonicsRegularArrayShelfFreq.Centre400Hz;
            m_binauralHrtfData = AmbisonicsBinauralHrtfData.DiodeRelaxed;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            // The snapshot is built and sent under the lock, so no setter can change a field
            // partway through.
            lock (m_lock)
            {
                // The Add calls below fix the message layout: block number, used flag, inState,
                // roll, pitch, yaw, ordering, normalisation, twelve routes, then the five
                // output-side enums.
                var m = TxMessage.Allocate(AudioEngineMessages.AMBISONICS_DECODER_USED, 128);
                m.AddUInt((uint)Num);
                m.AddBool(m_used);
                m.AddBool(m_inState);
                m.AddFloat(m_roll);
                m.AddFloat(m_pitch);
                m.AddFloat(m_yaw);
                m.AddUInt((uint)m_inputOrder);
                m.AddUInt((uint)m_inputNormalisation);
                for (int x = 0; x < NumLegs; ++x)
                {
                    // Each int route is written as uint through an unchecked cast, so -1 becomes
                    // 4294967295 on the wire.
                    m.AddUInt((uint)m_inputRoutes[x]);
                }
                m.AddUInt((uint)m_outputTarget);
                m.AddUInt((uint)m_multiSpeakerDecoderType);
                m.AddUInt((uint)m_binauralVirtualSpeakerArray);
                // The shelf frequency is written before the HRTF data here, although Check tests
                // them in the opposite order. The two orders are independent.
                m.AddUInt((uint)m_binauralShelfFreq);
                m.AddUInt((uint)m_binauralHrtfData);
                // Goes to the connections passed as a parameter, not through the Send helpers the
                // setters use.
                connectionsForResend.SendMessage(m);
            }
        }


        /**********************************
        * SetInputRoute / GetInputRoute methods
        * Overrides ProcessBlock SetInputRoute / GetInputRoute
        * ********************************/
        public override void SetInputRoute(int input, int route)
        {
            // input must be 0 to 11, or the array access throws IndexOutOfRangeException before
            // any message is sent.
            lock (m_lock)
            {
                m_inputRoutes[input] = route;
                // The message pairs the leg index with the route just stored.
                SendIntIntMessage(AudioEngineMessages.AMBISONICS_DECODER_INPUT_ROUTE, input, m_inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                // Unlike the property getters, which read without locking, this read takes the
                // lock.
                return m_inputRoutes[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Slots come in runs of twelve per block after AMBISONICS_DECODER_START_SLOT. Block 0,
            // output 11 is start + 11, and block 1, output 0 is start + 12, so blocks sit back to
            // back. output is not range checked.
            return FixedRoutes.AMBISONICS_DECODER_START_SLOT + Num * NumLegs + output;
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
                    // Sent on every assignment, including when the value does not change.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_DECODER_INSTATE, m_inState);
                }
            }
        }

        /**********************************
        * InputOrder methods
        * *******************************/
        public AmbisonicsComponentOrdering InputOrder
        {
            get
            {
                return m_inputOrder;
            }
            set
            {
                lock (m_lock)
                {
                    m_inputOrder = value;
                    // The ordering enum is cast to uint for the message, and undefined enum values
                    // are not rejected.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_INPUT_ORDER, (uint)m_inputOrder);
                }
            }
        }

        /**********************************
        * InputNorm methods
        * *******************************/
        public AmbisonicsNormalisation InputNormalisation
        {
            get
            {
                return m_inputNormalisation;
            }
            set
            {
                lock (m_lock)
                {
                    m_inputNormalisation = value;
                    // Stored and sent unchanged. The decoder's ordering and normalisation are set
                    // separately and never checked against each other here.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_INPUT_NORMALISATION, (uint)m_inputNormalisation);
                }
            }
        }


        /**********************************
        * roll methods
        * *******************************/
        public float Roll
        {
            get
            {
                return m_roll;
            }
            set
            {
                lock (m_lock)
                {
                    m_roll = value;
                    // The angle is sent exactly as given. A value such as 400 is not reduced to a
                    // smaller equivalent.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_DECODER_ROLL, m_roll);
                }
            }
        }

        /**********************************
        * pitch methods
        * *******************************/
        public float Pitch
        {
            get
            {
                return m_pitch;
            }
            set
            {
                lock (m_lock)
                {
                    m_pitch = value;
                    // Sent unchanged, like Roll. Setting one axis sends one message and leaves the
                    // other two as they are.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_DECODER_PITCH, m_pitch);
                }
            }
        }

        /**********************************
        * yaw methods
        * *******************************/
        public float Yaw
        {
            get
            {
                return m_yaw;
            }
            set
            {
                lock (m_lock)
                {
                    m_yaw = value;
                    // Sent unchanged. Setting all three axes takes three separate locked calls and
                    // sends three messages.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_DECODER_YAW, m_yaw);
                }
            }
        }


        /**********************************
        * outputTarget methods
        * *******************************/
        public AmbisonicsDecoderOutputTarget OutputTarget
        {
            get
            {
                return m_outputTarget;
            }
            set
            {
                lock (m_lock)
                {
                    m_outputTarget = value;
                    // Changing the target sends only this value. The multi-speaker and binaural
                    // settings keep their stored values.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_OUTPUT_TARGET, (uint)m_outputTarget);
                }
            }
        }

        /**********************************
        * multiSpkType methods
        * *******************************/
        public AmbisonicsMultiSpeakerDecoderType MultiSpeakerDecoderType
        {
            get
            {
                return m_multiSpeakerDecoderType;
            }
            set
            {
                lock (m_lock)
                {
                    m_multiSpeakerDecoderType = value;
                    // The decoder type can be set whichever output target is chosen.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_MULTISPEAKER_DECODER_TYPE, (uint)m_multiSpeakerDecoderType);
                }
            }
        }

        /**********************************
        * binVirtSpkArray methods
        * *******************************/
        public AmbisonicsBinauralVirtualSpeakerArray BinauralVirtualSpeakerArray
        {
            get
            {
                return m_binauralVirtualSpeakerArray;
            }
            set
            {
                lock (m_lock)
                {
                    m_binauralVirtualSpeakerArray = value;
                    // Like the other binaural settings, this is stored and sent whether or not
                    // OutputTarget is binaural.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_BINAURAL_VIRTUAL_SPEAKER_ARRAY, (uint)m_binauralVirtualSpeakerArray);
                }
            }
        }

        /**********************************
        * binHrtfData methods
        * *******************************/
        public AmbisonicsBinauralHrtfData BinauralHrtfData
        {
            get
            {
                return m_binauralHrtfData;
            }
            set
            {
                lock (m_lock)
                {
                    m_binauralHrtfData = value;
                    // Cast to uint for the message, the same form ResendMessages and Check use.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_BINAURAL_HRTF_DATA, (uint)m_binauralHrtfData);
                }
            }
        }

        /**********************************
        * binShelfFreq methods
        * *******************************/
        public AmbisonicsRegularArrayShelfFreq BinauralShelfFreq
        {
            get
            {
                return m_binauralShelfFreq;
            }
            set
            {
                lock (m_lock)
                {
                    m_binauralShelfFreq = value;
                    // The value is stored and sent regardless of the current target. Its type is
                    // the same shelf-frequency enum used elsewhere for regular arrays.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_BINAURAL_SHELF_FREQ, (uint)m_binauralShelfFreq);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Every result is folded in with &=, which does not short-circuit. All checks run and
            // report, and the result is true only if each one passes.
            bool success = CheckBool(connection, 9003, "Ambisonics Decoder used", m_used);
            success &= CheckBool(connection, 9005, "Ambisonics Decoder inState", m_inState);
            success &= CheckUInt(connection, 9009, "Ambisonics Decoder inputOrder", (uint)m_inputOrder);
            success &= CheckUInt(connection, 9011, "Ambisonics Decoder inputNormalisation", (uint)m_inputNormalisation);
            for (int i = 0; i < NumLegs; ++i)
            {
                // One check per leg, with the leg number appended to the label and the leg index
                // passed twice next to the stored route.
                success &= CheckSIntIntInt(connection, 9007, "Ambisonics Decoder inputRoute " + i, i, i, m_inputRoutes[i]);
            }
            success &= CheckFloat(connection, 9013, "Ambisonics Decoder roll", m_roll);
            success &= CheckFloat(connection, 9015, "Ambisonics Decoder pitch", m_pitch);
            success &= CheckFloat(connection, 9017, "Ambisonics Decoder yaw", m_yaw);
            success &= CheckUInt(connection, 9019, "Ambisonics Decoder outputTarget", (uint)m_outputTarget);
            success &= CheckUInt(connection, 9021, "Ambisonics Decoder multiSpeakerDecoder", (uint)m_multiSpeakerDecoderType);
            success &= CheckUInt(connection, 9023, "Ambisonics Decoder binVirtSpkArray", (uint)m_binauralVirtualSpeakerArray);
            success &= CheckUInt(connection, 9025, "Ambisonics Decoder binHrtfData", (uint)m_binauralHrtfData);
            // The shelf frequency is the last comparison, after the HRTF data.
            success &= CheckUInt(connection, 9027, "Ambisonics Decoder binShelfFreq", (uint)m_binauralShelfFreq);
            return success;
        }
    }
}
