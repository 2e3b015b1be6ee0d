/*
 * Models one 24-channel DSP auto-gain block, caching per-channel input routes, in-state, mute and
 * pre-gain, plus block-wide in-state, sample rate, used channel count, post-gain, attack and
 * release. Each setter changes the cached value under m_lock and sends one change message.
 * ResendMessages sends the whole cached state in one message. Check runs the base-class checks
 * over the same values in a fixed order, stopping at the first failure. Each block owns 24
 * consecutive meters and 24 consecutive output slots, placed by its number.
 */
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
    public sealed class AutoGainProcess : MeteredProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {
        /// <summary>
        /// Sample rate used until ISampleRateAwareProcess.SampleRate is set.
        /// </summary>
        private const double DefaultSampleRate = 99999.0;

        /// <summary>
        /// Channel count per block. It sizes every per-channel array, the meter list and the output
        /// slot range.
        /// </summary>
        public const int MaxChannels = 24;

        /// <summary>
        /// Opcode for per-channel route changes, fixed at AUTO_GAIN_SET_INPUT_ROUTE by the
        /// constructor.
        /// </summary>
        private readonly int m_mesageOpcode;
        /// <summary>
        /// First output slot of all auto-gain blocks; each block's slots are offset from it.
        /// </summary>
        private readonly int m_route;


        /// <summary>
        /// Set to MaxChannels by Init. NumUsedChans replaces it without resizing the arrays or
        /// checking its range.
        /// </summary>
        private int m_numUsedChans;
        private bool m_inState;
        private double m_sampleRate;
        private readonly int[] m_inputRoute;
        private readonly bool[] m_chanInState;
        private readonly bool[] m_chanMute;
        private readonly float[] m_preGain;
        private float m_postGain;
        private float m_attackMs;
        private float m_releaseMs;

        /// <summary>
        /// The arrays are created before Init runs, so Init can fill them with defaults.
        /// </summary>
        public AutoGainProcess(ISendsToConnections connections, int autoGainNum)
            : base(connections, autoGainNum, CreateMeterIds(autoGainNum))
        {
            m_mesageOpcode = Ex.AUTO_GAIN_SET_INPUT_ROUTE;
            m_route = FixedRoutes.AUTO_GAIN_START_SLOT;

            m_inputRoute = new int[MaxChannels];

            m_chanInState = new bool[MaxChannels];
            m_chanMute = new bool[MaxChannels];
            m_preGain = new float[MaxChannels];

            Init();
        }

        /// <summary>
        /// Static because it runs inside the base-constructor call. Block n gets meter indices n*24
        /// to n*24+23, so block 1 gets 24 to 47.
        /// </summary>
        private static List<MeterID> CreateMeterIds(int _autoGainNum)
        {
            var meters = new List<MeterID>();
            int meterOffset = _autoGainNum * MaxChannels;
            for (int i = 0; i < MaxChannels; i++)
                meters.Add(new MeterID(DspStrings.DSP_PROC_AUTO_GAIN, meterOffset + i));

            return meters;
        }

        /// <summary>
        /// Resets the cache only and sends nothing: all channels in use, block and channels out,
        /// unmuted, 0 pre- and post-gain, attack 1 and release 250.
        /// </summary>
        public override void Init()
        {
            m_numUsedChans = MaxChannels;
            m_inState = false;
            m_sampleRate = DefaultSampleRate;

            for (int i = 0; i < m_inputRoute.Length; i++)
                m_inputRoute[i] = FixedRoutes.SILENCE;

            for (int i = 0; i < m_chanInState.Length; i++)
                m_chanInState[i] = false;

            for (int i = 0; i < m_chanMute.Length; i++)
                m_chanMute[i] = false;

            for (int i = 0; i < m_preGain.Length; i++)
                m_preGain[i] = 0f;

            m_postGain = 0f;
            m_attackMs = 1f;
            m_releaseMs = 250f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // With 24 channels the requested size is 14 + 96 + 24 + 24 + 96 + 16 = 270. This
                // matches 4 bytes per int or float, 1 per bool and 8 for the double: 14 covers
                // Num, the two flags and the sample rate, and 16 covers the four trailing values.
                TxMessage message = TxMessage.Allocate(Ex.AUTO_GAIN_PROCESSING_BLOCK, 14 + (m_inputRoute.Length * 4) + m_chanInState.Length + m_chanMute.Length + (m_preGain.Length * 4) + 16);
                // Order is Num, used flag, in-state, sample rate, then the four per-channel arrays
                // in full, then post-gain, used channel count, attack and release.
                message.AddInt(Num);
                message.AddBool(m_used);
                message.AddBool(m_inState);
                message.AddDouble(m_sampleRate);

                for (int i = 0; i < m_inputRoute.Length; i++)
                    message.AddInt(m_inputRoute[i]);

                for (int i = 0; i < m_chanInState.Length; i++)
                    message.AddBool(m_chanInState[i]);

                for (int i = 0; i < m_chanMute.Length; i++)
                    message.AddBool(m_chanMute[i]);

                for (int i = 0; i < m_preGain.Length; i++)
                    message.AddFloat(m_preGain[i]);

                message.AddFloat(m_postGain);
                message.AddInt(m_numUsedChans);
                message.AddFloat(m_attackMs);
                message.AddFloat(m_releaseMs);

                connectionsForResend.SendMessage(message, false);
            }
        }

        public override int NumInputs
        {
            get { return MaxChannels; }
        }

        public override int NumOutputs
        {
            get { return MaxChannels; }
        }

        /// <summary>
        /// input must be 0 to 23. Any other index throws IndexOutOfRangeException before a message
        /// is sent.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoute[input] = route;
                SendIntIntMessage(m_mesageOpcode, input, m_inputRoute[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            int route;

            lock (m_lock)
            {
                route = m_inputRoute[input];
            }

            return route;
        }

        /// <summary>
        /// Block 2, output 5 gives AUTO_GAIN_START_SLOT + 24 * 2 + 5, which is the start plus 53.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return m_route + (NumOutputs * Num) + output;
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(Ex.AUTO_GAIN_IN_STATE, m_inState);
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
                    SendDoubleMessage(Ex.AUTO_GAIN_SET_SAMPLE_RATE, m_sampleRate);
                }
            }
        }

        /// <summary>
        /// The value is cached and sent as is. The arrays stay at MaxChannels, and Check compares
        /// against this cached count.
        /// </summary>
        public int NumUsedChans
        {
            set
            {
                lock (m_lock)
                {
                    m_numUsedChans = value;
                    SendIntMessage(Ex.AUTO_GAIN_NUM_USED_CHANS, m_numUsedChans);
                }
            }
        }

        /// <summary>
        /// channel indexes the 24-element arrays, so it must be 0 to 23. The same holds for
        /// SetChannelMute and SetPreGain.
        /// </summary>
        public void SetChannelInState(int channel, bool state)
        {
            lock (m_lock)
            {
                m_chanInState[channel] = state;
                SendIntBoolMessage(Ex.AUTO_GAIN_SET_CHAN_INSTATE, channel, m_chanInState[channel]);
            }
        }

        public void SetChannelMute(int channel, bool state)
        {
            lock (m_lock)
            {
                m_chanMute[channel] = state;
                SendIntBoolMessage(Ex.AUTO_GAIN_SET_CHAN_MUTE, channel, m_chanMute[channel]);
            }
        }

        public void SetPreGain(int channel, float gain)
        {
            lock (m_lock)
            {
                m_preGain[channel] = gain;
                SendIntFloatMessage(Ex.AUTO_GAIN_SET_PRE_GAIN_DB, channel, m_preGain[channel]);
            }
        }

        public float PostGain
        {
            set
            {
                lock (m_lock)
                {
                    m_postGain = value;
                    SendFloatMessage(Ex.AUTO_GAIN_SET_POST_GAIN_DB, m_postGain);
                }
            }
        }

        public float AttackMs
        {
            set
            {
                lock (m_lock)
                {
                    m_attackMs = value;
                    SendFloatMessage(Ex.AUTO_GAIN_SET_ATTACK_MS, m_attackMs);
                }
            }
        }

        public float ReleaseMs
        {
            set
            {
                lock (m_lock)
                {
                    m_releaseMs = value;
                    SendFloatMessage(Ex.AUTO_GAIN_SET_RELEASE_MS, m_releaseMs);
                }
            }
        }


        /// <summary>
        /// Order is used flag, used channel count, in-state and sample rate, then all routes,
        /// in-states, mutes and pre-gains by channel, then post-gain, attack and release. The first
        /// check uses &amp;=, which behaves like the others here because success starts true.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool success = true;
            success &= CheckBool(connection, Ex.AUTO_GAIN_IS_USED, "Auto Gain used", m_used);
            success = success && CheckInt(connection, Ex.AUTO_GAIN_NUM_USED_CHANS_CHK, "Auto Gain numUsedChans", m_numUsedChans);
            success = success && CheckBool(connection, Ex.AUTO_GAIN_IN_STATE_CHK, "Auto Gain inState", m_inState);
            success = success && CheckDouble(connection, Ex.AUTO_GAIN_SET_SAMPLE_RATE_CHK, "Auto Gain sample rate", m_sampleRate);

            for (int i = 0; i < m_inputRoute.Length; i++)
                success = success && CheckSIntIntInt(connection, Ex.AUTO_GAIN_SET_INPUT_ROUTE_CHK, "Auto Gain input route", i, i, m_inputRoute[i]);

            for (int i = 0; i < m_chanInState.Length; i++)
                success = success && CheckSIntIntBool(connection, Ex.AUTO_GAIN_SET_CHAN_INSTATE_CHK, "Auto Gain channel inState", i, i, m_chanInState[i]);

            for (int i = 0; i < m_chanMute.Length; i++)
                success = success && CheckSIntIntBool(connection, Ex.AUTO_GAIN_SET_CHAN_MUTE_CHK, "Auto Gain channel mute", i, i, m_chanMute[i]);

            for (int i = 0; i < m_preGain.Length; i++)
                success = success && CheckSIntIntFloat(connection, Ex.AUTO_GAIN_SET_PRE_GAIN_DB_CHK, "Auto Gain pre gain", i, i, m_preGain[i]);

            success = success && CheckFloat(connection, Ex.AUTO_GAIN_SET_POST_GAIN_DB_CHK, "Auto Gain post gain", m_postGain);
            success = success && CheckFloat(connection, Ex.AUTO_GAIN_SET_ATTACK_MS_CHK, "Auto Gain attack", m_attackMs);
            success = success && CheckFloat(connection, Ex.AUTO_GAIN_SET_RELEASE_MS_CHK, "Auto Gain release", m_releaseMs);

            return success;
        }
    }
}
