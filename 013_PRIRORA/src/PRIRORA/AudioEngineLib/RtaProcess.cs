/*
 * Models one real-time analyser: a single input route, in-state, band count, speed, peak mode and
 * sample rate, each sent under a fixed code while holding m_lock and checked with the code one
 * above. Unlike the other effects here, which hand their route code to a base class, it keeps its
 * own route field and route code. It hands the base a list of 32 meter IDs reserved for this
 * instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class RtaProcess : MeteredProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// Band count at Init and the stride between instances' meter ranges.
        /// </summary>
        public const int MAX_BANDS = 32;
        public const double INIT_SAMPLE_RATE = 99999;

        readonly int MTRX_SET_RTA_INPUT_ROUTE;
        readonly int MTRX_RETURN_RTA_DATA;

        int m_inputRoute;

        bool m_inState;
        int m_numBands;
        int m_speed;

        bool m_peakMode;

        double m_sampleRate;

        /// <summary>
        /// FreeNetwork is static because it runs as a base-constructor argument, before this
        /// instance exists.
        /// </summary>
        public RtaProcess(ISendsToConnections connections, int rtaNum)
            : base(connections, rtaNum, FreeNetwork(rtaNum))
        {
            MTRX_SET_RTA_INPUT_ROUTE = 3606;
            MTRX_RETURN_RTA_DATA = 0;
            Init();
            PriroraAssert.Assert(false, "RTAs are an aborted work in progress and not supported by the DSP, no sample store slot etc.");
        } 

        /// <summary>
        /// Reserves MAX_BANDS consecutive meter numbers per instance starting at rtaNum × 32, so
        /// RTA 2 gets 64 to 95 and ranges do not overlap. Every ID uses the same first argument,
        /// 10.
        /// </summary>
        static List<MeterID> FreeNetwork(int rtaNum)
        {
            List<MeterID> freeNetwork = new List<MeterID>();
            int meter = rtaNum * MAX_BANDS;
            for (int f = 0; f < MAX_BANDS; f++)
            {
                freeNetwork.Add(new MeterID(10, meter + f));
            }
            return freeNetwork;
        }

        public override void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            m_inState = false;
            m_numBands = MAX_BANDS;
            m_speed = 0;
            m_peakMode = false;
            m_sampleRate = INIT_SAMPLE_RATE;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(3600, 128);
                msg.AddInt(Num);
                msg.AddBool(m_used);
                msg.AddBool(m_inState);
                msg.AddInt(m_inputRoute);
                msg.AddInt(m_numBands);
                msg.AddInt(m_speed);
                msg.AddBool(m_peakMode);
                msg.AddDouble(m_sampleRate);
                connectionsForResend.SendMessage(msg, overridePublished: false);
            }
        }

        public override int NumInputs { get { return 1; } }

        public override int NumOutputs { get { return 1; } }

        /// <summary>
        /// The input index is ignored: an RTA has one route, and the route message carries no
        /// index.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoute = route;
                SendIntMessage(MTRX_SET_RTA_INPUT_ROUTE, m_inputRoute);
            }
        }

        public override int GetInputRoute(int input)
        {
            int inputRoute;
            // Read under m_lock, so a concurrent SetInputRoute lands either wholly before or
            // wholly after this read.
            lock (m_lock)
                inputRoute = m_inputRoute;
            return inputRoute;
        }

        /// <summary>
        /// Ignores output and returns MTRX_RETURN_RTA_DATA + Num, which with the constructor's 0 is
        /// just Num.
        /// </summary>
        public override int GetOutputSlot(int output)
        { 
            return MTRX_RETURN_RTA_DATA + Num;
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(3604, m_inState);
                }
            }
        }

        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(3614, m_sampleRate);
                }
            }
        }

        /// <summary>
        /// Stored and sent as given; nothing here limits it to MAX_BANDS.
        /// </summary>
        public int NumBands
        {
            set
            {
                lock (m_lock)
                {
                    m_numBands = value;
                    SendIntMessage(3608, m_numBands);
                }
            }
        }

        public int Speed
        {
            set
            {
                lock (m_lock)
                {
                    m_speed = value;
                    SendIntMessage(3612, m_speed);
                }
            }
        }

        public bool PeakMode
        {
            set
            {
                lock (m_lock)
                {
                    m_peakMode = value;
                    SendBoolMessage(3610, m_peakMode);
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failing query; Debug.Assert flags it in debug
        /// builds.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool res = true;
            res = res && CheckBool(connection, 3603, "RTA used", m_used);
            res = res && CheckInt(connection, 3607, "RTA input route", m_inputRoute);
            res = res && CheckBool(connection, 3605, "RTA inState", m_inState);
            res = res && CheckInt(connection, 3609, "RTA num bands", m_numBands);
            res = res && CheckInt(connection, 3613, "RTA speed", m_speed);
            res = res && CheckBool(connection, 3611, "RTA peak mode", m_peakMode);
            res = res && CheckDouble(connection, 3615, "RTA sample rate", m_sampleRate);
            Debug.Assert(res);
            return res;
        }
    }
}
