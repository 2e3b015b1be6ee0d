/*
 * Mirrors one reverb's settings to the connections. Each setter stores its value and sends it
 * under a fixed code while holding m_lock. ResendMessages writes the whole state in one message,
 * and Check queries each value with the code one above its set code. The seven level and filter
 * settings are stored as double but are sent and compared as float.
 */
using System.Diagnostics;

namespace PRIRORA.AudioEngineLib
{
    public sealed class ReverbProcess : MonoProcessBlock, IInOutProcess,  IFormattableProcess
    {
        bool m_inState;
        double m_roomSize;
        double m_dampLevel;
        double m_dryWet;
        double m_inputGain;
        double m_outputGain;
        double m_hpFFreqW0;
        double m_lpFFreqW0;
        int m_preDelay;
        uint m_uiWriteGroup;
        uint m_uiReadGroup;
        uint m_formatIndex;

        /// <summary>
        /// Passes 1406, its set-input-route code, to the base. Init runs after the base
        /// constructor, so Num is already set when the groups copy it.
        /// </summary>
        public ReverbProcess(ISendsToConnections connections, int reverbNum)
            :
            base(connections, reverbNum, 1406, FixedRoutes.REVERB_START_SLOT)
        {
            Init();
        }

        /// <summary>
        /// Unlike the other effects here, the reverb starts in state. Room size and damping start
        /// at 50, the filter values at 1, and both groups equal Num, so reverb 3 reads and writes
        /// group 3. Nothing is sent.
        /// </summary>
        public override void Init()
        {
            m_inState = true;
            m_inputRoute = FixedRoutes.SILENCE;
            m_roomSize = 50;
            m_dampLevel = 50;
            m_dryWet = 0;
            m_inputGain = 0;
            m_outputGain = 0;
            m_hpFFreqW0 = 1;
            m_lpFFreqW0 = 1;
            m_preDelay = 0;
            m_uiWriteGroup = (uint) Num;
            m_uiReadGroup = (uint) Num;
            m_formatIndex = 0;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Every double is cast to float here, so a resend carries the same values the
                // individual setters sent.
                TxMessage msg = TxMessage.Allocate(1400, 128);
                msg.AddInt(Num);
                msg.AddInt(m_inputRoute);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddFloat((float) m_roomSize);
                msg.AddFloat((float) m_dampLevel);
                msg.AddFloat((float) m_dryWet);
                msg.AddFloat((float) m_inputGain);
                msg.AddFloat((float) m_outputGain);
                msg.AddFloat((float) m_hpFFreqW0);
                msg.AddFloat((float) m_lpFFreqW0);
                msg.AddInt(m_preDelay);
                msg.AddUInt(m_uiWriteGroup);
                msg.AddUInt(m_uiReadGroup);
                msg.AddUInt(m_formatIndex);
                connectionsForResend.SendMessage(msg, overridePublished: false);
            }
        }

        /// <summary>
        /// Store and send happen under one lock, so concurrent setter calls are serialized and the
        /// last stored value is the last one sent.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(1404, m_inState);
                }
            }
        }

        public double RoomSize
        {
            set
            {
                lock (m_lock)
                {
                    m_roomSize = value;
                    // The cast happens only when sending; m_roomSize keeps full precision, and
                    // Check applies the same cast so the comparison matches.
                    SendFloatMessage(1408, (float) m_roomSize);
                }
            }
        }

        public double DampLevel
        {
            set
            {
                lock (m_lock)
                {
                    m_dampLevel = value;
                    SendFloatMessage(1410, (float) m_dampLevel);
                }
            }
        }

        public double DryWet
        {
            set
            {
                lock (m_lock)
                {
                    m_dryWet = value;
                    SendFloatMessage(1412, (float) m_dryWet);
                }
            }
        }

        public double InputGain
        {
            set
            {
                lock (m_lock)
                {
                    m_inputGain = value;
                    SendFloatMessage(1424, (float) m_inputGain);
                }
            }
        }

        public double OutputGain
        {
            set
            {
                lock (m_lock)
                {
                    m_outputGain = value;
                    SendFloatMessage(1426, (float) m_outputGain);
                }
            }
        }

        public double HPFFreqW0
        {
            set
            {
                lock (m_lock)
                {
                    m_hpFFreqW0 = value;
                    SendFloatMessage(1414, (float) m_hpFFreqW0);
                }
            }
        }

        public double LPFFreqW0
        {
            set
            {
                lock (m_lock)
                {
                    m_lpFFreqW0 = value;
                    SendFloatMessage(1416, (float) m_lpFFreqW0);
                }
            }
        }

        public int PreDelay
        {
            set
            {
                lock (m_lock)
                {
                    m_preDelay = value;
                    // The only signed integer setting; it is sent and checked as int, not float.
                    SendIntMessage(1418, m_preDelay);
                }
            }
        }

        /// <summary>
        /// Write and read groups are set independently, so a reverb can write one group and read
        /// another.
        /// </summary>
        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_uiWriteGroup = value;
                    SendUIntMessage(1420, m_uiWriteGroup);
                }
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_uiReadGroup = value;
                    SendUIntMessage(1422, m_uiReadGroup);
                }
            }
        }

        public uint FormatIndex
        {
            set
            {
                lock (m_lock)
                {
                    m_formatIndex = value;
                    SendUIntMessage(1428, m_formatIndex);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Each result is combined as check && res, so every query still runs after a failure,
            // and res ends false if any failed.
            bool res = CheckInt(connection, 1407, "reverb input route", m_inputRoute);
            res = CheckBool(connection, 1403, "reverb m_used", m_used) && res;
            res = CheckBool(connection, 1405, "reverb inState", m_inState) && res;
            res = CheckFloat(connection, 1409, "reverb m_roomSize", (float) m_roomSize) && res;
            res = CheckFloat(connection, 1411, "reverb m_dampLevel", (float) m_dampLevel) && res;
            res = CheckFloat(connection, 1413, "reverb m_dryWet", (float) m_dryWet) && res;
            res = CheckFloat(connection, 1425, "reverb m_inputGain", (float) m_inputGain) && res;
            res = CheckFloat(connection, 1427, "reverb m_outputGain", (float) m_outputGain) && res;
            res = CheckFloat(connection, 1415, "reverb m_HPFFreqW0", (float) m_hpFFreqW0) && res;
            res = CheckFloat(connection, 1417, "reverb m_LPFFreqW0", (float) m_lpFFreqW0) && res;
            res = CheckInt(connection, 1419, "reverb m_preDelay", m_preDelay) && res;
            res = CheckUInt(connection, 1421, "reverb m_writeGroup", m_uiWriteGroup) && res;
            res = CheckUInt(connection, 1423, "reverb m_readGroup", m_uiReadGroup) && res;
            res = CheckUInt(connection, 1429, "reverb m_formatIndex", m_formatIndex) && res;
            Debug.Assert(res);
            return res;
        }
    }
}
