/*
 * AutoBpmProcess stores an auto BPM block's settings on the host and sends each change as a 69xx
 * message under m_lock. ResendMessages sends the full state as one 6900 message, and Check
 * compares it against a connection using codes one above each setter's code.
 * AutoBpmDataPushReceiver keeps a fixed-size float array. It overwrites that array from each 6929
 * message that comes from the active connection, then raises DataReceived so listeners can read
 * slots through GetValue.
 */
using System;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AutoBpmProcess: MeteredProcessBlock, IInOutProcess, IFormattableProcess
    {
        private int m_inputRoute;
        private uint m_readGroup;
        private uint m_writeGroup;
        private float m_hpfFreq;
        private float m_lpfFreq;
        private bool m_filtInState;
        private float m_sensitivity;
        private float m_smoothing;
        private double m_minPulseMs;
        private double m_maxPulseMs;
        private bool m_pause;
        private bool m_useFreqDomain;

        /// <summary>
        /// The meter ID pairs 25 with the block number. Init then supplies every default, since no
        /// field is initialised at its declaration.
        /// </summary>
        public AutoBpmProcess(ISendsToConnections connections, int blockNum)
            : base(connections, blockNum, new MeterID(25, blockNum))
        {
            Init();
        }

        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            // Read and write group both default to the block's own number, so block 3 starts
            // reading and writing group 3.
            m_writeGroup = (uint) Num;
            m_readGroup = (uint) Num;
            m_hpfFreq = 50.0f;
            m_lpfFreq = 20000.0f;
            m_filtInState = false;
            m_pause = false;
            m_sensitivity = 0.5f;
            m_smoothing = 0.5f;
            m_minPulseMs = 120.0;
            m_maxPulseMs = 2000.0;
            m_useFreqDomain = false;
        }

        /// <summary>
        /// Layout order: number, used, input route (as uint), read group, write group, the two
        /// filter frequencies, filter switch, sensitivity, smoothing, pause, frequency-domain
        /// switch, then the two pulse limits as doubles.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(6900, 128);
                msg.AddUInt((uint) Num);
                msg.AddBool(m_used);
                msg.AddUInt((uint) m_inputRoute);
                msg.AddUInt(m_readGroup);
                msg.AddUInt(m_writeGroup);
                msg.AddFloat(m_hpfFreq);
                msg.AddFloat(m_lpfFreq);
                msg.AddBool(m_filtInState);
                msg.AddFloat(m_sensitivity);
                msg.AddFloat(m_smoothing);
                msg.AddBool(m_pause);
                msg.AddBool(m_useFreqDomain);
                msg.AddDouble(m_minPulseMs);
                msg.AddDouble(m_maxPulseMs);
                connectionsForResend.SendMessage(msg, false);
            } // lock
        }

        public override int NumInputs
        {
            get { return 1; }
        }

        public override int NumOutputs
        {
            get { return 2; }
        }

        /// <summary>
        /// The input index is ignored because the block has one input. Any index replaces the
        /// single route and sends it as a signed int under 6904.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoute = route;
                SendIntMessage(6904, m_inputRoute);
            } // lock
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return m_inputRoute;
            } // lock
        }

        /// <summary>
        /// Output 1 maps to the solo slot range and every other index maps to the main range, each
        /// offset by Num. With Num 3, output 1 gives AUTO_BPM_SOLO_START_SLOT + 3 and output 0
        /// gives AUTO_BPM_START_SLOT + 3.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return (output != 1 ? FixedRoutes.AUTO_BPM_START_SLOT : FixedRoutes.AUTO_BPM_SOLO_START_SLOT) + Num;
        }

        /// <summary>
        /// Setting this has no effect: no field is stored and no message is sent.
        /// </summary>
        public bool InState
        {
            set { }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_writeGroup = value;
                    SendUIntMessage(6906, m_writeGroup);
                } // lock
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_readGroup = value;
                    SendUIntMessage(6908, m_readGroup);
                } // lock
            }
        }

        public float HpfFreq
        {
            set
            {
                lock (m_lock)
                {
                    m_hpfFreq = value;
                    SendFloatMessage(6910, m_hpfFreq);
                } // lock
            }
        } // HpfFreq

        public float LpfFreq
        {
            set 
            {
                lock (m_lock)
                {
                    m_lpfFreq = value;
                    SendFloatMessage(6912, m_lpfFreq);
                } // lock
            }
        } // LpfFreq

        public bool FiltInState
        {
            set 
            {
                lock (m_lock)
                {
                    m_filtInState = value;
                    SendBoolMessage(6914, m_filtInState);
                } // lock
            }
        } // FiltInState

        public float Sensitivity
        {
            set
            {
                lock (m_lock)
                {
                    m_sensitivity = value;
                    SendFloatMessage(6916, m_sensitivity);
                } // lock
            }
        } // Sensitivity

        public float Smoothing
        {
            set
            {
                lock (m_lock)
                {
                    m_smoothing = value;
                    SendFloatMessage(6918, m_smoothing);
                } // lock
            }
        } // Smoothing

        public double MinPulseMs
        {
            set
            {
                lock (m_lock)
                {
                    m_minPulseMs = value;
                    SendDoubleMessage(6920, m_minPulseMs);
                } // lock
            }
        }

        public double MaxPulseMs
        {
            set
            {
                lock (m_lock)
                {
                    m_maxPulseMs = value;
                    SendDoubleMessage(6922, m_maxPulseMs);
                } // lock
            }
        }

        public bool Pause
        {
            set
            {
                lock (m_lock)
                {
                    m_pause = value;
                    SendBoolMessage(6924, m_pause);
                } // lock
            }
        }

        public bool UseFreqDomain
        {
            set
            {
                lock (m_lock)
                {
                    m_useFreqDomain = value;
                    SendBoolMessage(6926, m_useFreqDomain);
                } // lock
            }
        }

        /// <summary>
        /// The time is sent straight away and not stored, so neither ResendMessages nor Check
        /// includes injected pulses.
        /// </summary>
        public void InjectPulseTime(double timeMs)
        {
            lock (m_lock)
            {
                SendDoubleMessage(6928, timeMs);
            } // lock
        }

        /// <summary>
        /// Each call sits to the left of "&amp;&amp; ok", so every comparison runs even after a
        /// mismatch; the result is false if any one of them fails.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool ok = CheckUInt(connection, 6905, "Auto BPM InputRoute", (uint)m_inputRoute);
            ok = CheckBool(connection, 6903, "Auto BPM Used", m_used) && ok;
            ok = CheckUInt(connection, 6909, "Auto BPM ReadGroup", m_readGroup) && ok;
            ok = CheckUInt(connection, 6907, "Auto BPM WriteGroup", m_writeGroup) && ok;
            ok = CheckFloat(connection, 6911, "Auto BPM HpfFreq", m_hpfFreq) && ok;
            ok = CheckFloat(connection, 6913, "Auto BPM LpfFreq", m_lpfFreq) && ok;
            ok = CheckBool(connection, 6915, "Auto BPM FiltInState", m_filtInState) && ok;
            ok = CheckFloat(connection, 6917, "Auto BPM Sensitivity", m_sensitivity) && ok;
            ok = CheckFloat(connection, 6919, "Auto BPM Smoothing", m_smoothing) && ok;
            ok = CheckDouble(connection, 6921, "Auto BPM MinPulseMs", m_minPulseMs) && ok;
            ok = CheckDouble(connection, 6923, "Auto BPM MaxPulseMs", m_maxPulseMs) && ok;
            ok = CheckBool(connection, 6925, "Auto BPM Pause", m_pause) && ok;
            ok = CheckBool(connection, 6927, "Auto BPM UseFreqDomain", m_useFreqDomain) && ok;
            return ok;
        } // Check
    } // AutoBpm

    public class AutoBpmDataPushReceiver
    {
        private readonly DspConnections m_connections;
        /// <summary>
        /// Sized once in the constructor; its length caps how many pushed values are kept.
        /// </summary>
        private readonly float[] m_values;

        public event System.Action<AutoBpmDataPushReceiver> DataReceived;

        /// <summary>
        /// Registers OnDataMessage for code 6929 as soon as the receiver exists. A size of 0 gives
        /// an array that stores nothing, while the event still fires.
        /// </summary>
        public AutoBpmDataPushReceiver(DspConnections dspConnections, int size)
        {
            m_values = new float[size];
            m_connections = dspConnections;
            m_connections.RegisterHandler(6929, OnDataMessage);
        }

        public int NumSlots
        {
            get
            {
                return
                    m_values == null
                        ? 0
                        : m_values.Length;
            }
        }

        /// <summary>
        /// Messages from any source other than the active connection are dropped without being
        /// read. The loop reads the smaller of the sent count and the array length. With 10 values
        /// sent and 8 slots, 8 are read and the last 2 stay unread. With 3 sent, slots 3 to 7 keep
        /// their earlier values.
        /// </summary>
        private void OnDataMessage(RxMessage message)
        {
            if (m_connections.MessageSourceIsActiveConnection(message.ResolveMenuItem))
            {
                uint slotCount = message.ReadUInt();

                for (int slot = 0; slot < slotCount && slot < m_values.Length; ++slot)
                {
                    m_values[slot] = message.ReadFloat();
                }

                // Copying the event to a local first means that a listener removed on another
                // thread between the null check and the call cannot cause a null reference.
                System.Action<AutoBpmDataPushReceiver> handler = DataReceived;
                if (handler != null) handler(this);
            }
        }

        /// <summary>
        /// There is no range check here; a slot outside 0 to NumSlots - 1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float GetValue(int slot)
        {
            return m_values[slot];
        }
    }
}
