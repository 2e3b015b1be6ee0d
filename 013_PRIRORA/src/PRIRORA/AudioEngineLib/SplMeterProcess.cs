/*
 * Mirrors one SPL meter block on the DSP and registers two meters with the base, types 12 and 13
 * at this block's number. Each setter stores its value under the block lock and sends it with an
 * even message code. Check reads each value back with the next odd code and stops at the first
 * mismatch. ResendMessages sends the full state as message 4100 in a fixed field order. Init only
 * resets fields and sends nothing, so the DSP sees those values once they are resent or set again.
 */
namespace PRIRORA.AudioEngineLib
{
    public class SplMeterProcess : MeteredProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// Sample rate held until the ISampleRateAwareProcess setter supplies one. It is resent and
        /// checked like any other value.
        /// </summary>
        public const double INIT_SAMPLE_RATE = 99999.0;

        private int m_inputRoute;
        private bool m_inState;
        private double m_sampleRate;
        private int m_tWeight;
        private int m_fWeight;
        private int m_calibMode;
        private bool m_autoCalib;
        private float m_autoCalibLevel;
        private float m_micSensitivity;
        private float m_sensitivityCalibGain;

        private readonly int m_setInputRouteCode;
        private readonly int m_outputStartSlot;

        public SplMeterProcess(ISendsToConnections connections, int splNum)
            : base(connections, splNum, new System.Collections.Generic.List<MeterID>{new MeterID(12, splNum), new MeterID(13, splNum)})
        {
            m_setInputRouteCode = 4106;
            m_outputStartSlot = FixedRoutes.SPL_METER_START_SLOT;
            Init();
        }

        /// <summary>
        /// Called from the constructor. Sealing it keeps a subclass override from running before
        /// that subclass's constructor body.
        /// </summary>
        public sealed override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_sampleRate = SplMeterProcess.INIT_SAMPLE_RATE;
            m_tWeight = 0;
            m_fWeight = 0;
            m_calibMode = 0;
            m_autoCalib = false;
            m_autoCalibLevel = 1.0f;
            m_micSensitivity = 1.0f;
            m_sensitivityCalibGain = 1.0f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // The sample rate is the only double in this message; all other numbers are ints,
                // flags or floats, in the order below.
                var txMessage = TxMessage.Allocate(4100, 128);
                txMessage.AddInt(Num);
                txMessage.AddBool(m_used);
                txMessage.AddInt(m_inputRoute);
                txMessage.AddBool(m_inState);
                txMessage.AddDouble(m_sampleRate);
                txMessage.AddInt(m_tWeight);
                txMessage.AddInt(m_fWeight);
                txMessage.AddInt(m_calibMode);
                txMessage.AddBool(m_autoCalib);
                txMessage.AddFloat(m_autoCalibLevel);
                txMessage.AddFloat(m_micSensitivity);
                txMessage.AddFloat(m_sensitivityCalibGain);
                connectionsForResend.SendMessage(txMessage);
            }
        }

        public override int NumInputs => 1;

        public override int NumOutputs => 1;

        /// <summary>
        /// The input number is ignored, since the block has a single input.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoute = route;
                SendIntMessage(m_setInputRouteCode, m_inputRoute);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return m_inputRoute;
            }
        }

        /// <summary>
        /// Example: block 3 uses SPL_METER_START_SLOT + 3, whatever output number is asked for.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return m_outputStartSlot + Num;
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(4104, m_inState);
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it can be set only through an
        /// ISampleRateAwareProcess reference.
        /// </summary>
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(4118, m_sampleRate);
                }
            }
        }

        public int TWeight
        {
            set
            {
                lock (m_lock)
                {
                    m_tWeight = value;
                    SendIntMessage(4108, m_tWeight);
                }
            }
        }

        public int FWeight
        {
            set
            {
                lock (m_lock)
                {
                    m_fWeight = value;
                    SendIntMessage(4110, m_fWeight);
                }
            }
        }

        public int CalibMode
        {
            set
            {
                lock (m_lock)
                {
                    m_calibMode = value;
                    SendIntMessage(4112, m_calibMode);
                }
            }
        }

        public bool AutoCalib
        {
            set
            {
                lock (m_lock)
                {
                    m_autoCalib = value;
                    SendBoolMessage(4114, m_autoCalib);
                }
            }
        }

        public float AutoCalibLevel
        {
            set
            {
                lock (m_lock)
                {
                    m_autoCalibLevel = value;
                    SendFloatMessage(4116, m_autoCalibLevel);
                }
            }
        }

        public float MicSensitivity
        {
            set
            {
                lock (m_lock)
                {
                    m_micSensitivity = value;
                    SendFloatMessage(4120, m_micSensitivity);
                }
            }
        }

        public float SensitivityCalibGain
        {
            set
            {
                lock (m_lock)
                {
                    m_sensitivityCalibGain = value;
                    SendFloatMessage(4122, m_sensitivityCalibGain);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // 1 == 1 is always true; it only lets every real check begin with &&.
            return 1 == 1
                   && CheckBool(connection, 4103, "SPL Meter used", m_used)
                   && CheckInt(connection, 4107, "SPL Meter input route", m_inputRoute)
                   && CheckBool(connection, 4105, "SPL Meter inState", m_inState)
                   && CheckDouble(connection, 4119, "SPL Meter sample rate", m_sampleRate)
                   && CheckInt(connection, 4109, "SPL Meter tWeight", m_tWeight)
                   && CheckInt(connection, 4111, "SPL Meter fWeight", m_fWeight)
                   && CheckInt(connection, 4113, "SPL Meter calibMode", m_calibMode)
                   && CheckBool(connection, 4115, "SPL Meter autoCalib", m_autoCalib)
                   && CheckFloat(connection, 4117, "SPL Meter autoCalibLevel", m_autoCalibLevel)
                   && CheckFloat(connection, 4121, "SPL Meter micSensitivity", m_micSensitivity)
                   && CheckFloat(connection, 4123, "SPL Meter sensitivityCalibGain", m_sensitivityCalibGain);
        }
    }
}
