/*
 * Configures one two-input Lissajous phase scope with a zoom setting. The constructor hands the
 * base class this scope's meter IDs, its start slot and nine message codes. It builds signal and
 * peak-hold meter IDs for both legs and a graph ID sized for 160 point pairs. It then routes both
 * inputs to silence and calls Init. ResendMessages sends the full state in one message, and Check
 * compares it item by item with the device side.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
    public class LissajousPhaseScopeProcess : PhaseScopeProcess
    {
        /// <summary>
        /// GraphDataBlockSize doubles this to 320 values, two per graph point.
        /// </summary>
        public const int NumGraphPointsPerTx = 160;
        public const int GraphDataBlockSize = 2 * NumGraphPointsPerTx;

        public LissajousPhaseScopeProcess(ISendsToConnections connections, int lissScopeNum)
            : base(connections, lissScopeNum, CreateMeterIDs(lissScopeNum), 
                   2, FixedRoutes.LISSAJOUS_PHASE_SCOPE_START_SLOT,
                   4708, 4706, 4704, 4710, 4712, 4722, 4714, 4720, 4716)
        {
            // Inputs are fixed at two here. The loops in ResendMessages and Check run to NumInputs
            // from the base class, which was also given 2.
            m_inputRoute     = new int [2];
            m_phaseInvert = new bool[2];

            m_sigPeakMeterIDs = new List<SignalAndPeakMeterIDs>();
            for (int leg = 0; leg < 2; ++leg)
            {
                // With two legs per scope and two meters per leg, scope 1, leg 1 gives 2 × (1 × 2
                // + 1) = 6, so the signal meter is 6 and peak hold is 7.
                int index = (2 * ((lissScopeNum * 2) + leg));

                m_sigPeakMeterIDs.Add(new SignalAndPeakMeterIDs
                {
                    SignalMeterID   = new MeterID(17, index),
                    PeakHoldMeterID = new MeterID(17, index + 1)
                });
            }

            // The single graph ID carries the 320-value block size.
            m_meterGraphIDs = new List<MeterGraphID>
            {
                new MeterGraphID(20, lissScopeNum, GraphDataBlockSize, 0), 
            };

            // Routes and inversions are reset here rather than in Init, so a later call to Init
            // leaves the current routing and inversion untouched.
            for (int i = 0; i < m_inputRoute.Count(); ++i)
            {
                m_inputRoute[i]  = FixedRoutes.SILENCE;
                m_phaseInvert[i] = false;
            }

            Init();
        }

        private static List<MeterID> CreateMeterIDs(int scopeNum)
        {
            return new List<MeterID>
            {
                new MeterID(19, scopeNum),
                new MeterID(18, scopeNum)
            };
        }

        /// <summary>
        /// Resets the metering settings and zoom, with zoom starting at 1.
        /// </summary>
        public sealed override void Init()
        {
            m_inState     = false;
            m_sampleRate  = INIT_SAMPLE_RATE;
            m_meterType   = 0;
            m_peakHoldTime = 0f;
            m_leqTime     = 1f;
            m_zoom        = 1f;
        }

        /// <summary>
        /// The field order is the layout of message 4700, and zoom is appended last, after the
        /// per-input inversion flags. Everything is read under m_lock.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage lShowSendMessage = TxMessage.Allocate(4700, 128);

                lShowSendMessage.AddInt(Num);
                lShowSendMessage.AddBool(m_used);

                for (int i = 0; i < NumInputs; ++i)
                {
                    lShowSendMessage.AddInt(m_inputRoute[i]);
                }

                lShowSendMessage.AddBool(m_inState);
                lShowSendMessage.AddDouble(m_sampleRate);
                lShowSendMessage.AddUInt(m_meterType);
                lShowSendMessage.AddFloat(m_peakHoldTime);
                lShowSendMessage.AddFloat(m_leqTime);

                for (int i = 0; i < NumInputs; ++i)
                {
                    lShowSendMessage.AddBool(m_phaseInvert[i]);
                }

                lShowSendMessage.AddFloat(m_zoom);

                connectionsForResend.SendMessage(lShowSendMessage, false);
            }
        }

        /// <summary>
        /// Write-only: the stored zoom is read only by ResendMessages and Check.
        /// </summary>
        public float Zoom
        {
            set
            {
                lock (m_lock)
                {
                    m_zoom = value;
                    SendFloatMessage(4718, m_zoom);
                }
            }
        }

        /// <summary>
        /// The checks are joined by &amp;&amp;, so the first mismatch skips every remaining check,
        /// including zoom. Zoom is checked with 4719, one above the 4718 used to set it.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool result;

            result = CheckBool(connection,                4703,
                               "Lissajous phase Scope used", m_used);

            for (int input = 0; input < NumInputs; ++input)
            {
                result = result && CheckSIntIntInt(connection,
                                                   4709,
                                                   "Lissajous phase scope input route", 
                                                   input, input, m_inputRoute[input]);

                result = result && CheckSIntIntBool(connection,
                                                    4717,
                                                    "Lissajous phase scope phase invert",
                                                    input,
                                                    input,
                                                    m_phaseInvert[input]);
            }

            result = result && CheckBool(connection, 4707,
                                         "Lissajous phase Scope in state", m_inState);

            result = result && CheckDouble(connection, 4705,
                                               "Lissajous phase scope sample rate", m_sampleRate);

            result = result && CheckUInt(connection, 4711,
                                      "Lissajous phase scope meter type", m_meterType);

            result = result && CheckFloat(connection, 4713,
                                        "Lissajous phase scope peak hold time", m_peakHoldTime);

            result = result && CheckFloat(connection, 4715,
                                          "Lissajous phase scope leq time", m_leqTime);

            result = result && CheckFloat(connection, 4719,
                                          "Lissajous phase scope zoom", m_zoom);

            return result;
        }
    }

}
