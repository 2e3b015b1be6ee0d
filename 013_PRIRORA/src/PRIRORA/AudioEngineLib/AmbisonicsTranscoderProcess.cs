/*
 * Keeps the settings of one AMBISONICS_TRANSCODER block, which has twelve input legs and twelve
 * output legs. The settings are microphone and soundfield settings, a choice of input and output
 * format, and front and rear widths. Unlike the other blocks here, it derives from
 * MeteredProcessBlock and gives the base class sixteen meter IDs per block, computed from the
 * block number. Routes are held as uint rather than int and cast at the SetInputRoute and
 * GetInputRoute boundary. As elsewhere, Init sets defaults without sending, each setter stores and
 * sends its value under m_lock, ResendMessages sends the full state in one message, and Check
 * compares every field against a connection.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AmbisonicsTranscoderProcess : MeteredProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Twelve legs in and out. The value also sets the per-block spacing of output slots.
        /// </summary>
        public const int NumLegs = 12;
        public const int NumUsedInputLegs = 4;

        /// <summary>
        /// Four input and twelve output meters per block, so each block takes 16 consecutive meter
        /// IDs.
        /// </summary>
        public const int NumInputMetersPerBlock = 4;
        public const int NumOutputMetersPerBlock = 12;
        /// <summary>
        /// Within a block's sixteen meters, the input meters start at position 0 and the twelve
        /// output meters at position 4, directly after the four input ones.
        /// </summary>
        public const int InputMetersStartIndex = 0;
        public const int OutputMetersStartIndex = 4;

        private bool m_inState;
        private bool m_micInvert;
        private bool m_micEndfire;
        private bool m_inPhase;
        private bool m_enableCentre;
        private AmbisonicsTranscoderInputFormat m_inputFormat;
        /// <summary>
        /// Routes are stored as uint, and SILENCE and incoming routes are converted with unchecked
        /// casts. A route of -1 is stored as 4294967295 and comes back as -1 from GetInputRoute.
        /// </summary>
        private readonly uint[] m_inputRoutes = new uint[12];
        private float m_micRotationDegs;
        private float m_frontRearZoom;
        private float m_frontSoundfieldTiltDegs;
        private float m_rearSoundfieldTiltDegs;
        private float m_hfBalanceDb;
        private AmbisonicsDecoderSpeakerPairWidth m_frontWidth;
        private AmbisonicsDecoderSpeakerPairWidth m_rearWidth;
        /// <summary>
        /// Uses the same multi-speaker format enum as the decoder's MultiSpeakerFormat, with
        /// Cube8SpeakerCentred as its Init value.
        /// </summary>
        private AmbisonicsDecoderMultiSpeakerFormat m_outputFormat;
        
		/// <summary>
		/// The meter IDs are computed in the base-constructor call, before this object is
		/// initialised, which is why CreateMeterIds is static.
		/// </summary>
		public AmbisonicsTranscoderProcess(ISendsToConnections connections, int blockNum) : base (connections, blockNum, CreateMeterIds(blockNum)) 
        {
            Init();
        }

        public override int NumInputs { get { return NumLegs; } }
        public override int NumOutputs { get { return NumLegs; } }

        private static List<MeterID> CreateMeterIds(int blockNum)
        {
            // IDs form a run of 16 starting at blockNum * 16. Block 0 gets 0 to 15 and block 1
            // gets 16 to 31, so blocks never overlap. The range is exclusive of the start of the
            // next block.
            return Enumerable.Range(blockNum * (NumInputMetersPerBlock + NumOutputMetersPerBlock), NumInputMetersPerBlock + NumOutputMetersPerBlock)
                .Select(i => new MeterID(MeteringType.AmbisonicsTranscoderProcess, i)).ToList();
        }

        public override void Init()
        {
            for (int x = 0; x < NumLegs; ++x)
            {
                // SILENCE is cast to uint to fit the array. GetInputRoute casts it back, so
                // callers still see the int value.
                m_inputRoutes[x] = (uint)FixedRoutes.SILENCE;
            }
            m_inState = false;
            m_micInvert = false;
            m_micEndfire = false;
            m_inPhase = false;
            // Centre output is the only flag that starts true. The mic, phase and inState flags
            // start false.
            m_enableCentre = true;
            m_inputFormat = AmbisonicsTranscoderInputFormat.AFormatSfieldSps200;
            m_frontWidth = AmbisonicsDecoderSpeakerPairWidth.Degrees90;
            m_rearWidth = AmbisonicsDecoderSpeakerPairWidth.Degrees90;
            // Both widths start at the 90-degree setting, and all five floats start at 0.
            m_outputFormat = AmbisonicsDecoderMultiSpeakerFormat.Cube8SpeakerCentred;
            m_micRotationDegs = 0.0f;
            m_frontRearZoom = 0.0f;
            m_frontSoundfieldTiltDegs = 0.0f;
            m_rearSoundfieldTiltDegs = 0.0f;
            m_hfBalanceDb = 0.0f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            // Built and sent inside the lock, so the message is one consistent snapshot of all
            // fields.
            lock (m_lock)
            {
                // Layout: block number, used flag, the five booleans, the route array, the four
                // enums, then the five floats. The order of Add calls defines the message.
                var m = TxMessage.Allocate(AudioEngineMessages.AMBISONICS_TRANSCODER_USED, 128);
                m.AddUInt((uint)Num);
                m.AddBool(m_used);
                m.AddBool(m_inState);
                m.AddBool(m_micInvert);
                m.AddBool(m_micEndfire);
                m.AddBool(m_inPhase);
                m.AddBool(m_enableCentre);
                // All twelve routes are written in one call from the uint array, with no per-route
                // cast.
                m.AddUIntArray(m_inputRoutes);
                m.AddUInt((uint)m_inputFormat);
                m.AddUInt((uint)m_frontWidth);
                m.AddUInt((uint)m_rearWidth);
                m.AddUInt((uint)m_outputFormat);
                m.AddFloat(m_micRotationDegs);
                m.AddFloat(m_frontRearZoom);
                m.AddFloat(m_frontSoundfieldTiltDegs);
                m.AddFloat(m_rearSoundfieldTiltDegs);
                m.AddFloat(m_hfBalanceDb);
                // Sent to the connections passed in, not through the Send helpers the setters use.
                connectionsForResend.SendMessage(m);
            }
        }


        /**********************************
        * SetInputRoute / GetInputRoute methods
        * Overrides ProcessBlock SetInputRoute / GetInputRoute
        * ********************************/
        public override void SetInputRoute(int input, int route)
        {
            // input outside 0 to 11 throws IndexOutOfRangeException before anything changes. The
            // route is stored through an unchecked cast to uint.
            lock (m_lock)
            {
                m_inputRoutes[input] = (uint)route;
                // Uses the int/uint form of the message because the stored route is a uint.
                SendIntUIntMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_INPUT_ROUTE, input, m_inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                // The cast back to int restores any route stored from a negative value.
                return (int)m_inputRoutes[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Each block owns twelve consecutive slots after AMBISONICS_TRANSCODER_START_SLOT.
            // Block 1, output 4 gives start + 12 + 4 = start + 16. output is not range checked.
            return FixedRoutes.AMBISONICS_TRANSCODER_START_SLOT + Num * NumLegs + output;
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
                    // The setters here send value directly. It is the same value just stored, so
                    // the message matches the field.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_INSTATE, value);
                }
            }
        }

        /**********************************
        * micInvertchecked methods
        * *******************************/
        public bool MicInvert
        {
            get
            {
                return m_micInvert;
            }
            set
            {
                lock (m_lock)
                {
                    m_micInvert = value;
                    // Each flag setter sends one message per assignment, even when the flag does
                    // not change.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_MIC_INVERT, value);
                }
            }
        }

        /**********************************
        * micEnd methods
        * *******************************/
        public bool MicEndfire
        {
            get
            {
                return m_micEndfire;
            }
            set
            {
                lock (m_lock)
                {
                    m_micEndfire = value;
                    // Stored and sent independently of MicInvert. No combination of the flags is
                    // rejected here.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_MIC_ENDFIRE, value);
                }
            }
        }

        /**********************************
        * inPhase methods
        * *******************************/
        public bool InPhase
        {
            get
            {
                return m_inPhase;
            }
            set
            {
                lock (m_lock)
                {
                    m_inPhase = value;
                    // Like the other flags, this is a single boolean message.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_IN_PHASE, value);
                }
            }
        }


        /**********************************
        * enableCentre methods
        * *******************************/
        public bool EnableCentre
        {
            get
            {
                return m_enableCentre;
            }
            set
            {
                lock (m_lock)
                {
                    m_enableCentre = value;
                    // Init starts this flag at true, unlike the other flags.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_ENABLE_CENTRE, value);
                }
            }
        }


        /**********************************
        * inputFormat methods
        * *******************************/
        public AmbisonicsTranscoderInputFormat InputFormat
        {
            get
            {
                return m_inputFormat;
            }
            set
            {
                lock (m_lock)
                {
                    m_inputFormat = value;
                    // The enum is sent as its uint value, and undefined values are not rejected.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_INPUT_FORMAT, (uint)value);
                }
            }
        }

        /**********************************
        * frontWidth methods
        * *******************************/
        public AmbisonicsDecoderSpeakerPairWidth FrontWidth
        {
            get
            {
                return m_frontWidth;
            }
            set
            {
                lock (m_lock)
                {
                    m_frontWidth = value;
                    // Front and rear widths share one enum type but are set and sent separately.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_FRONT_WIDTH, (uint)value);
                }
            }
        }

        /**********************************
        * rearWidth methods
        * *******************************/
        public AmbisonicsDecoderSpeakerPairWidth RearWidth
        {
            get
            {
                return m_rearWidth;
            }
            set
            {
                lock (m_lock)
                {
                    m_rearWidth = value;
                    // Stored without reference to FrontWidth.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_REAR_WIDTH, (uint)value);
                }
            }
        }

        /**********************************
        * mSpkFormat methods
        * *******************************/
        public AmbisonicsDecoderMultiSpeakerFormat OutputFormat
        {
            get
            {
                return m_outputFormat;
            }
            set
            {
                lock (m_lock)
                {
                    m_outputFormat = value;
                    // The format is cast to uint, the same form ResendMessages and Check use.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_OUTPUT_FORMAT, (uint)value);
                }
            }
        }

        /**********************************
        * micRot methods
        * *******************************/
        public float MicRotationDegs
        {
            get
            {
                return m_micRotationDegs;
            }
            set
            {
                lock (m_lock)
                {
                    m_micRotationDegs = value;
                    // The degrees value is sent as given, without wrapping. 370 stays 370.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_MIC_ROTATION, value);
                }
            }
        }

        /**********************************
        * frontRearZoom methods
        * *******************************/
        public float FrontRearZoom
        {
            get
            {
                return m_frontRearZoom;
            }
            set
            {
                lock (m_lock)
                {
                    m_frontRearZoom = value;
                    // Any float is stored and sent. Init starts it at 0.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_FRONT_REAR_ZOOM, value);
                }
            }
        }

        /**********************************
        * frontSfieldTilt methods
        * *******************************/
        public float FrontSoundfieldTiltDegs
        {
            get
            {
                return m_frontSoundfieldTiltDegs;
            }
            set
            {
                lock (m_lock)
                {
                    m_frontSoundfieldTiltDegs = value;
                    // Sent as given. Front and rear tilt are independent settings.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_FRONT_SOUNDFIELD_TILT, value);
                }
            }
        }

        /**********************************
        * rearSfieldTilt methods
        * *******************************/
        public float RearSoundfieldTiltDegs
        {
            get
            {
                return m_rearSoundfieldTiltDegs;
            }
            set
            {
                lock (m_lock)
                {
                    m_rearSoundfieldTiltDegs = value;
                    // Sent as given, separately from the front tilt.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_REAR_SOUNDFIELD_TILT, value);
                }
            }
        }

        /**********************************
        * hfBalanceDb methods
        * *******************************/
        public float HfBalanceDb
        {
            get
            {
                return m_hfBalanceDb;
            }
            set
            {
                lock (m_lock)
                {
                    m_hfBalanceDb = value;
                    // Any float is accepted and sent unchanged. Init starts it at 0.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_TRANSCODER_HF_BALANCE, value);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Each later result is written as check && success. The check runs first, so none is
            // skipped after a failure, and success stays false once any check fails.
            bool success = CheckBool(connection, 9303, "Ambi Transcoder used", m_used);
            for (int i = 0; i < NumLegs; ++i)
            {
                // One check per leg. The stored uint route is cast back to int to match the int
                // form used by SetInputRoute.
                success = CheckSIntIntInt(connection, 9307, "Ambi Transcoder inputRoute" + i, i, i, (int)m_inputRoutes[i]) && success;
            }
            
            success = CheckBool(connection, 9305, "Ambi Transcoder inState", m_inState) && success;
            success = CheckBool(connection, 9311, "Ambi Transcoder micInvert", m_micInvert) && success;
            success = CheckBool(connection, 9313, "Ambi Transcoder micEndfire", m_micEndfire) && success;
            success = CheckBool(connection, 9323, "Ambi Transcoder inPhase", m_inPhase) && success;
            success = CheckBool(connection, 9331, "Ambi Transcoder enableCentre", m_enableCentre) && success;
            success = CheckUInt(connection, 9309, "Ambi Transcoder inputFormat", (uint)m_inputFormat) && success;
            success = CheckUInt(connection, 9327, "Ambi Transcoder frontWidth", (uint)m_frontWidth) && success;
            success = CheckUInt(connection, 9329, "Ambi Transcoder rearWidth", (uint)m_rearWidth) && success;
            success = CheckUInt(connection, 9333, "Ambi Transcoder outputFormat", (uint)m_outputFormat) && success;
            success = CheckFloat(connection, 9315, "Ambi Transcoder micRotationDegs", m_micRotationDegs) && success;
            success = CheckFloat(connection, 9317, "Ambi Transcoder frontRearZoom", m_frontRearZoom) && success;
            success = CheckFloat(connection, 9319, "Ambi Transcoder frontSfieldTiltDegs", m_frontSoundfieldTiltDegs) && success;
            success = CheckFloat(connection, 9321, "Ambi Transcoder rearSfieldTiltDegs", m_rearSoundfieldTiltDegs) && success;
            // The last check is returned directly, folded into the running result the same way.
            return CheckFloat(connection, 9325, "Ambi Transcoder hfBalanceDb", m_hfBalanceDb) && success;
        }
    }
}
