/*
 * Configures one three-input phase scope. The constructor passes the base class this scope's meter
 * IDs, its start slot and nine message codes. It then builds per-leg signal and peak-hold meter
 * IDs and a single graph ID before calling Init. State is changed through SetPhaseLegs and
 * inherited members. ResendMessages pushes it out in one snapshot, and Check compares it item by
 * item with the device side.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
    public class JellyfishPhaseScopeProcess : PhaseScopeProcess
    {
        /// <summary>
        /// Sizes m_inputRoute, m_phaseInvert and every per-input loop. SetPhaseLegs also accepts
        /// only leg indices from 0 to MaxNumInputs - 1.
        /// </summary>
        public const int MaxNumInputs = 3;
        /// <summary>
        /// Holds the two input legs compared by the scope, which Init sets to 0 and 1.
        /// </summary>
        private readonly int[] m_phaseLegs = new int[2];

        public JellyfishPhaseScopeProcess(ISendsToConnections connections, int jellyScopeNum)
            : base(connections, jellyScopeNum, CreateMeterIDs(jellyScopeNum), 
                MaxNumInputs, FixedRoutes.JELLYFISH_PHASE_SCOPE_START_SLOT,
                4808, 4806, 4804, 4810, 4812, 4822, 4814, 4820, 4816)
        {
            m_inputRoute = new int[MaxNumInputs];
            m_phaseInvert = new bool[MaxNumInputs];

            m_sigPeakMeterIDs = new List<SignalAndPeakMeterIDs>();
            // Each leg gets two consecutive meter indices, signal then peak hold, with three legs
            // per scope.
            for (int leg = 0; leg < MaxNumInputs; ++leg)
            {
                // Example: scope 1, leg 2 gives 2 × (1 × 3 + 2) = 10, so the signal meter is 10
                // and peak hold is 11. Scope 0 uses indices 0 to 5, and scope 1 starts at 6.
                int index = (2 * ((jellyScopeNum * MaxNumInputs) + leg));

                m_sigPeakMeterIDs.Add(new SignalAndPeakMeterIDs
                {
                    SignalMeterID = new MeterID(21, index),
                    PeakHoldMeterID = new MeterID(21, index + 1)
                });
            }

            m_meterGraphIDs = new List<MeterGraphID>
            {
                new MeterGraphID(24, jellyScopeNum, 3, 0)
            };

            // Init must run after the arrays exist because it fills them. It is sealed, so no
            // subclass can change what this constructor call does.
            Init();
        }

        private static List<MeterID> CreateMeterIDs(int scopeNum)
        {
            return new List<MeterID>
            {
                new MeterID(23, scopeNum),
                new MeterID(22, scopeNum)
            };
        }

        public sealed override void Init()
        {
            // Every input starts routed to silence and not inverted.
            for (int i = 0; i < m_inputRoute.Count(); ++i)
            {
                m_inputRoute[i] = FixedRoutes.SILENCE;
                m_phaseInvert[i] = false;
            }

            m_inState = false;
            m_sampleRate = INIT_SAMPLE_RATE;
            m_meterType = 0;
            m_peakHoldTime = 0f;
            m_leqTime = 1f;

            m_phaseLegs[0] = 0;
            m_phaseLegs[1] = 1;
        }

        /// <summary>
        /// The field order is the layout of message 4800, so it must stay in step with whatever
        /// decodes it. All fields are read under m_lock, so the snapshot cannot interleave with
        /// SetPhaseLegs.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage jShowSendMessage = TxMessage.Allocate(4800, 128);

                jShowSendMessage.AddInt(Num);
                jShowSendMessage.AddBool(m_used);

                for (int i = 0; i < MaxNumInputs; ++i)
                {
                    jShowSendMessage.AddInt(m_inputRoute[i]);
                }

                jShowSendMessage.AddBool(m_inState);
                jShowSendMessage.AddDouble(m_sampleRate);
                jShowSendMessage.AddUInt(m_meterType);
                jShowSendMessage.AddFloat(m_peakHoldTime);
                jShowSendMessage.AddFloat(m_leqTime);

                for (int i = 0; i < MaxNumInputs; ++i)
                {
                    jShowSendMessage.AddBool(m_phaseInvert[i]);
                }

                jShowSendMessage.AddInt(m_phaseLegs[0]);
                jShowSendMessage.AddInt(m_phaseLegs[1]);

                connectionsForResend.SendMessage(jShowSendMessage, false);
            }
        }

        public void SetPhaseLegs(int leg0, int leg1)
        {
            // Out-of-range legs make the call return without storing or sending anything. Equal
            // legs, such as (1, 1), are accepted.
            if (leg0 < 0 || leg0 >= MaxNumInputs || leg1 < 0 || leg1 >= MaxNumInputs)
            {
                return;
            }

            lock (m_lock)
            {
                m_phaseLegs[0] = leg0;
                m_phaseLegs[1] = leg1;
                // Both legs go out in one message, so the pair is never sent half updated.
                SendIntArrayMessage(4818, m_phaseLegs);
            }
        }

        /// <summary>
        /// The checks run in a fixed order joined by &amp;&amp;, so the first mismatch stops every
        /// later check from being issued. Each check code is one above the code that sets the
        /// value, as with 4818 for SetPhaseLegs and 4819 here.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool result;

            result = CheckBool(connection,                4803,
                               "Jellyfish Phase Scope used", m_used);

            // Route and inversion are checked per input, using the input number as both integer
            // arguments.
            for (int input = 0; input < MaxNumInputs; ++input)
            {
                result = result && CheckSIntIntInt(connection,  4809,
                                     "Jellyfish Phase Scope input route", input, input,
                                     m_inputRoute[input]);

                result = result && CheckSIntIntBool(connection, 4817,
                                     "Jellyfish phase scope phase invert", input, input,
                                     m_phaseInvert[input]);
            }

            result = result && CheckBool(connection,   4807,
                                         "Jellyfish Phase Scope in state", m_inState);

            result = result && CheckDouble(connection, 4805,
                                               "Jellyfish Phase Scope sample rate", m_sampleRate);

            result = result && CheckUInt(connection, 4811,
                                      "Jellyfish Phase Scope meter type", m_meterType);

            result = result && CheckFloat(connection, 4813,
                                        "Jellyfish Phase Scope peak hold time", m_peakHoldTime);

            result = result && CheckFloat(connection, 4815,
                                          "Jellyfish Phase Scope leq time", m_leqTime);

            result = result && CheckIntArray(connection, 4819,
                                            "Jellyfish Phase Scope phase legs", m_phaseLegs);

            return result;
        }
    }

}
