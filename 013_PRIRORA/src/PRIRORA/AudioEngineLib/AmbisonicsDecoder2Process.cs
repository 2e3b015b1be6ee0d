/*
 * Keeps the settings of one AMBISONICS_DECODER_2 block, which has twelve input legs and twelve
 * output legs, and sends a message for each change. Init runs from the constructor and resets
 * every field to its default without sending anything. Each property setter takes m_lock from the
 * base class, stores the value and sends one message with it, so a stored change and its message
 * happen together. ResendMessages packs the whole cached state into one message for the
 * connections it is given. Check compares each cached field, and each input leg's route, against a
 * connection and reports whether all of them match.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AmbisonicsDecoder2Process : ProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Sets both input and output counts, the number of route entries resent and checked, and
        /// the spacing between consecutive blocks' output slots in GetOutputSlot.
        /// </summary>
        public const int NumLegs = 12;

        private bool m_inState;
        private AmbisonicsComponentOrdering m_inputOrder;
        private AmbisonicsNormalisation m_inputNormalisation;
        /// <summary>
        /// Holds one route per input leg, indexed 0 to 11. The array is readonly, so it is never
        /// replaced; only Init and SetInputRoute write its entries.
        /// </summary>
        private readonly int[] m_inputRoutes = new int[NumLegs];
        private bool m_nfcEnable;
        private float m_nfcDistanceM;
        private AmbisonicsDecoderMode m_mode;
        private float m_dualBandCrossoverFreqHz;
        private float m_dualBandHfBalance;
        /// <summary>
        /// Init resets this field to the enum's zero value, which it keeps until
        /// MultiSpeakerFormat is set.
        /// </summary>
        private AmbisonicsDecoderMultiSpeakerFormat m_multiSpeakerFormat;
        /// <summary>
        /// Sent and checked as a raw uint. Init sets it to 1, and the setter accepts any value with
        /// no range check.
        /// </summary>
        private uint m_decodeOrder;

        public AmbisonicsDecoder2Process(ISendsToConnections connections, int blockNum) : base (connections, blockNum) 
        {
            // Init only assigns fields and sends no messages, so connections learn the starting
            // state through ResendMessages or later setters.
            Init();
        }

        public override int NumInputs { get { return NumLegs; } }
        public override int NumOutputs { get { return NumLegs; } }

        public override void Init()
        {
            m_inState = false;
            m_inputOrder = AmbisonicsComponentOrdering.AmbisonicChannelNumber;
            m_inputNormalisation = AmbisonicsNormalisation.SemiNormalised3D;
            for (int i = 0; i < NumLegs; ++i)
            {
                // Each leg starts routed to FixedRoutes.SILENCE rather than left at the array's
                // default of zero.
                m_inputRoutes[i] = FixedRoutes.SILENCE;
            }
            m_nfcEnable = true;
            m_nfcDistanceM = 2.0f;
            m_mode = AmbisonicsDecoderMode.Mode0NormalOps;
            m_dualBandCrossoverFreqHz = 700.0f;
            m_dualBandHfBalance = 1.0f;
            m_multiSpeakerFormat = default(AmbisonicsDecoderMultiSpeakerFormat);
            m_decodeOrder = 1;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            // The message is built and sent inside the lock, so a setter on another thread cannot
            // change a field between two Add calls and the message is one consistent snapshot.
            lock (m_lock)
            {
                // The order of the Add calls is the layout of this message: block number, used
                // flag, inState, NFC enable, the twelve routes, then the enum and uint settings,
                // and last the three floats. Inserting or reordering a call changes what is sent.
                var m = TxMessage.Allocate(AudioEngineMessages.AMBISONICS_DECODER_2_USED, 128);
                m.AddUInt((uint)Num);
                m.AddBool(m_used);
                m.AddBool(m_inState);
                m.AddBool(m_nfcEnable);
                for (int i = 0; i < NumLegs; ++i)
                {
                    // Routes are stored as int and written as uint. The unchecked cast keeps the
                    // bits, so a route of -1 goes out as 4294967295.
                    m.AddUInt((uint)m_inputRoutes[i]);
                }
                m.AddUInt((uint)m_inputOrder);
                m.AddUInt((uint)m_inputNormalisation);
                m.AddUInt(m_decodeOrder);
                m.AddUInt((uint)m_mode);
                m.AddUInt((uint)m_multiSpeakerFormat);
                m.AddFloat(m_nfcDistanceM);
                m.AddFloat(m_dualBandCrossoverFreqHz);
                m.AddFloat(m_dualBandHfBalance);
                // Sends to the connections passed in rather than through the Send helpers the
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
            // input must be 0 to 11; any other index throws IndexOutOfRangeException before
            // anything is sent. The route value itself is stored without any check.
            lock (m_lock)
            {
                m_inputRoutes[input] = route;
                // The message carries the leg index and the route read back from the array after
                // the write.
                SendIntIntMessage(AudioEngineMessages.AMBISONICS_DECODER_2_INPUT_ROUTE, input, m_inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                // Reads inside the lock, whereas the property getters below read their fields
                // without taking it.
                return m_inputRoutes[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Each block owns a run of twelve consecutive slots after
            // AMBISONICS_DECODER_2_START_SLOT. For block 2, output 5 gives start + 2*12 + 5 =
            // start + 29. output is not range checked, so 12 would land on the next block's first
            // slot.
            return FixedRoutes.AMBISONICS_DECODER_2_START_SLOT + Num * NumLegs + output;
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
                    // A message is sent on every assignment, even when the new value equals the
                    // stored one.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_DECODER_2_INSTATE, m_inState);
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
                    // The enum goes on the wire as its underlying value cast to uint, and the
                    // setter does not check that it is a defined member.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_2_INPUT_ORDER, (uint)m_inputOrder);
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
                    // Like InputOrder, the value is stored and sent without validation.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_2_INPUT_NORMALISATION, (uint)m_inputNormalisation);
                }
            }
        }

        /**********************************
        * DecOrder methods
        * *******************************/
        public uint DecodeOrder
        {
            get
            {
                return m_decodeOrder;
            }
            set
            {
                lock (m_lock)
                {
                    m_decodeOrder = value;
                    // Any uint is accepted and sent, including 0.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_2_DECODE_ORDER, m_decodeOrder);
                }
            }
        }


        /**********************************
        * nfcEnable methods
        * *******************************/
        public bool NfcEnable
        {
            get
            {
                return m_nfcEnable;
            }
            set
            {
                lock (m_lock)
                {
                    m_nfcEnable = value;
                    // Toggling this only stores and sends the flag; NfcDistanceM keeps its value
                    // either way.
                    SendBoolMessage(AudioEngineMessages.AMBISONICS_DECODER_2_NFC_ENABLE, m_nfcEnable);
                }
            }
        }

        /**********************************
        * nfcDistanceM methods
        * *******************************/
        public float NfcDistanceM
        {
            get
            {
                return m_nfcDistanceM;
            }
            set
            {
                lock (m_lock)
                {
                    m_nfcDistanceM = value;
                    // The float is sent as given. Zero, negative and NaN values are not rejected
                    // here. Init starts it at 2.0.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_DECODER_2_NFC_DISTANCE, m_nfcDistanceM);
                }
            }
        }

        /**********************************
        * decMode methods
        * *******************************/
        public AmbisonicsDecoderMode Mode
        {
            get
            {
                return m_mode;
            }
            set
            {
                lock (m_lock)
                {
                    m_mode = value;
                    // The mode is sent as its uint value. No other field is changed when it is
                    // set.
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_2_MODE, (uint)m_mode);
                }
            }
        }


        /**********************************
        * dualBandCrossoverFreqHz methods
        * *******************************/
        public float DualBandCrossoverFreqHz
        {
            get
            {
                return m_dualBandCrossoverFreqHz;
            }
            set
            {
                lock (m_lock)
                {
                    m_dualBandCrossoverFreqHz = value;
                    // Init starts this at 700. The setter applies no range or ordering rule
                    // against other fields.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_DECODER_2_DUALBAND_XOVER_FREQ, m_dualBandCrossoverFreqHz);
                }
            }
        }

        /**********************************
        * dualBandHfBalanceDb methods
        * *******************************/
        public float DualBandHfBalance
        {
            get
            {
                return m_dualBandHfBalance;
            }
            set
            {
                lock (m_lock)
                {
                    m_dualBandHfBalance = value;
                    // Init starts this at 1.0, and any float is stored and sent unchanged.
                    SendFloatMessage(AudioEngineMessages.AMBISONICS_DECODER_2_DUALBAND_HFBAL, m_dualBandHfBalance);
                }
            }
        }

        /**********************************
        * mSpkFormat methods
        * *******************************/
        public AmbisonicsDecoderMultiSpeakerFormat MultiSpeakerFormat
        {
            get
            {
                return m_multiSpeakerFormat;
            }
            set
            {
                lock (m_lock)
                {
                    m_multiSpeakerFormat = value;
                    SendUIntMessage(AudioEngineMessages.AMBISONICS_DECODER_2_MULTISPEAKER_FORMAT, (uint)m_multiSpeakerFormat);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Every result is combined with &=. Because &= on bool does not short-circuit, all
            // checks run and report even after one fails, and the method returns true only if all
            // of them pass.
            bool success = CheckBool(connection, 9103, "Ambisonics Decoder v2 used", m_used);
            success &= CheckBool(connection, 9105, "Ambisonics Decoder v2 inState", m_inState);
            success &= CheckUInt(connection, 9109, "Ambisonics Decoder v2 inputOrder", (uint)m_inputOrder);
            success &= CheckUInt(connection, 9111, "Ambisonics Decoder v2 inputNormalisation", (uint)m_inputNormalisation);
            for (int i = 0; i < NumLegs; ++i)
            {
                // There is one check per input leg. The leg index goes in twice, next to the
                // stored route, and the leg number is appended to the label.
                success &= CheckSIntIntInt(connection, 9107, "Ambisonics Decoder v2 inputRoute " + i, i, i, m_inputRoutes[i]);
            }
            success &= CheckUInt(connection, 9113, "Ambisonics Decoder v2 decodeOrder", m_decodeOrder);
            success &= CheckBool(connection, 9115, "Ambisonics Decoder v2 NFC enable", m_nfcEnable);
            success &= CheckFloat(connection, 9117, "Ambisonics Decoder v2 NFC distance", m_nfcDistanceM);
            success &= CheckUInt(connection, 9119, "Ambisonics Decoder v2 mode", (uint)m_mode);
            success &= CheckFloat(connection, 9121, "Ambisonics Decoder v2 dual-band xover freq", m_dualBandCrossoverFreqHz);
            success &= CheckFloat(connection, 9123, "Ambisonics Decoder v2 dual-band HF balance", m_dualBandHfBalance);
            // The format is compared as its uint value, the same form the setter and
            // ResendMessages send.
            success &= CheckUInt(connection, 9125, "Ambisonics Decoder v2 multi-speaker format", (uint)m_multiSpeakerFormat);
            return success;
        }
    }
}
