/*
 * Holds a signal generator block's settings (in state, input route, function selection, gain and
 * tone frequency) and mirrors them to connections. Each setter stores its value under m_lock and
 * sends it with its own message ID. ResendMessages packs the full state, including the base
 * class's used flag, into one message, and Check queries each value back. Unlike the other blocks
 * shown, Check sends every query even after a mismatch.
 */
namespace PRIRORA.AudioEngineLib
{
    using PRIRORA.NetworkTypes;

    public class FunctionGeneratorProcess : MonoProcessBlock, IFunctionGeneratorProcess, IInOutProcess
    {
        #region Fields

        private bool m_inState;
        private GeneratorFunction m_functionType;
        private float m_gain;
        private uint m_variableToneFreqHz;
        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FunctionGeneratorProcess class.
        /// </summary>
        /// <param name="connections">Connections on which to send functionGen data messages.</param>
        public FunctionGeneratorProcess(ISendsToConnections connections, int funcGenNum)
            : base(connections, funcGenNum, 1114, FixedRoutes.GENERATOR_START_SLOT)
        {
            Init();
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Sealed because the constructor calls it, so no subclass override can run before that
        /// subclass is constructed. The defaults are in state true, function Off, gain 0 and
        /// frequency 1 Hz.
        /// </summary>
        public override sealed void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = true;
            m_functionType = GeneratorFunction.Off;
            m_gain = 0.0f;
            m_variableToneFreqHz = 1;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage txMsg = TxMessage.Allocate(1100, 128);

                // Number and route are sent as unsigned values, so a negative int would wrap, for
                // example -1 becomes 4294967295.
                txMsg.AddUInt((uint)Num);
                txMsg.AddBool(m_used);
                txMsg.AddBool(m_inState);
                txMsg.AddUInt((uint)m_inputRoute);
                // The enum goes out as its underlying number, so sender and receiver must agree on
                // the numbering of GeneratorFunction.
                txMsg.AddUInt((uint)m_functionType); // cast enum to int.
                txMsg.AddFloat(m_gain);
                txMsg.AddUInt(m_variableToneFreqHz);

                connectionsForResend.SendMessage(txMsg, false);
            }
        }

        #endregion //Methods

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
                    SendBoolMessage(1104, m_inState);
                }
            }
        }

        public GeneratorFunction FunctionType
        {
            get 
            {
                return m_functionType;
            }
            set
            {
                lock (m_lock)
                {
                    // Uses the same uint cast as ResendMessages and Check, so all three carry the
                    // same number.
                    m_functionType = value;
                    SendUIntMessage(1108, (uint)m_functionType);
                }
            }
        }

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
                    SendFloatMessage(1110, m_gain);
                }
            }
        }

        public uint VariableToneFreqHz
        {
            get
            {
                return m_variableToneFreqHz;
            }
            set
            {
                lock (m_lock)
                {
                    m_variableToneFreqHz = value;
                    SendUIntMessage(1112, m_variableToneFreqHz);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // The &= operator does not short-circuit, so all six queries are sent and each
            // mismatch is reported. The result is true only if every one matched.
            bool result = CheckBool(connection, 1103, "Generator used", Used);
            result &= CheckBool(connection, 1105, "Generator inState", m_inState);
            result &= CheckUInt(connection, 1115, "Generator input route", (uint)m_inputRoute);
            result &= CheckUInt(connection, 1109, "Generator function", (uint)m_functionType);
            result &= CheckFloat(connection, 1111, "Generator gain", m_gain);
            result &= CheckUInt(connection, 1113, "Generator tone frequency", m_variableToneFreqHz);
            return result;
        }
    }
}
