/*
 * Drives one three-band compressor with a main input and a sidechain key input. Every setter
 * stores its value and sends it with its own message code inside m_lock. ResendMessages sends the
 * whole state in one message, and Check compares each item with the device side. The key route the
 * device receives is derived rather than stored: GetSidechainSourceRoute picks the external route
 * when UseExternalKey is set and the main route otherwise. SetInputRoute, UseExternalKey,
 * ResendMessages and Check all go through it, so they always agree.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public sealed class MultiBandCompProcess : MeteredProcessBlock, IInOutProcess, IFormattableProcess
    {
        /// <summary>
        /// The band list is filled before Init runs because Init resets each band.
        /// </summary>
        public MultiBandCompProcess(ISendsToConnections connections, int compNum)
            : base(connections, compNum, CreateMeterIDs(compNum))
        {
            for (int i = 0; i < NumBands; ++i)
            {
                m_bandsList.Add(new MultiBandCompBand());
            }

            // Message 4406 carries both routes, told apart by an input index of 0 for main audio
            // and 1 for the sidechain.
            m_setInputRoutingMsgCode = 4406;
            m_mainOutputStartSlot = FixedRoutes.MULTI_BAND_COMP_START_SLOT;
            m_sidechainOutputStartSlot = FixedRoutes.MULTI_BAND_COMP_SC_START_SLOT;

            Init();
        }

        /// <summary>
        /// Uses meter type 15 with three indices per compressor, so compressor 2 gets indices 6, 7
        /// and 8.
        /// </summary>
        private static List<MeterID> CreateMeterIDs(int compNum)
        {
            List<MeterID> meterIds = new List<MeterID>();

            int startIndex = compNum * NumBands;

            for (int i = 0; i < NumBands; ++i)
            {
                meterIds.Add(new MeterID(15, startIndex + i));
            }

            return meterIds;
        }

        public override void Init()
        {
            // Both inputs start silent, the key follows the main audio, and the read and write
            // groups equal this compressor's number.
            m_audioRoute = FixedRoutes.SILENCE;
            m_sidechainRoute = FixedRoutes.SILENCE;
            m_readGroup = (uint)Num;
            m_writeGroup = (uint)Num;
            m_inState = false;
            m_lowFreq = 0.1f;
            m_highFreq = 0.4f;
            // -1 means no band is soloed, the same value SetSoloSource uses for BYPASS.
            m_scListenBand = -1;
            m_useExternalKey = false;

            for (int i = 0; i < NumBands; ++i)
            {
                m_bandsList[i].Reset();
            }
        }

        /// <summary>
        /// The field order is the layout of message 4400: header values first, then eight floats
        /// per band for bands 0 to 2. The derived key route is sent instead of m_sidechainRoute, so
        /// a stored external route reaches the device only while the external key is in use.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage cunaSendMessage = TxMessage.Allocate(4400, 130);

                cunaSendMessage.AddInt(Num);
                cunaSendMessage.AddBool(m_used);
                cunaSendMessage.AddBool(m_inState);
                cunaSendMessage.AddInt(m_audioRoute);
                cunaSendMessage.AddInt(GetSidechainSourceRoute());
                cunaSendMessage.AddUInt(m_readGroup);
                cunaSendMessage.AddUInt(m_writeGroup);
                cunaSendMessage.AddFloat(m_lowFreq);
                cunaSendMessage.AddFloat(m_highFreq);
                cunaSendMessage.AddInt(m_scListenBand);

                for (int i = 0; i < NumBands; ++i)
                {
                    cunaSendMessage.AddFloat(m_bandsList[i].DeployFunction);
                    cunaSendMessage.AddFloat(m_bandsList[i].ListDeployment);
                    cunaSendMessage.AddFloat(m_bandsList[i].TestNode);
                    cunaSendMessage.AddFloat(m_bandsList[i].UpdateReference);
                    cunaSendMessage.AddFloat(m_bandsList[i].CopyOptions);
                    cunaSendMessage.AddFloat(m_bandsList[i].InsertEditor);
                    cunaSendMessage.AddFloat(m_bandsList[i].DisposeSymbol);
                    cunaSendMessage.AddFloat(m_bandsList[i].ExitEmulator);
                }

                connectionsForResend.SendMessage(cunaSendMessage, false);
            }
        }

        public override int NumInputs => 2;

        public override int NumOutputs => 2;

        /// <summary>
        /// Input 0 sets the main route and, while the key follows it, resends the sidechain as well
        /// so both stay equal. Input 1 only stores the external route and sends it only if the
        /// external key is in use. Any other input number is ignored.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                if (input == 0)
                {
                    m_audioRoute = route;
                    SendIntIntMessage(m_setInputRoutingMsgCode, 0, m_audioRoute);
                    if (!m_useExternalKey)
                    {
                        SendSidechainRoute();
                    }
                }
                else if (input == 1)
                {
                    m_sidechainRoute = route;
                    // While the key follows the main input, the new route is kept and takes effect
                    // once UseExternalKey becomes true.
                    if (m_useExternalKey)
                    {
                        SendSidechainRoute();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored routes, so input 1 gives m_sidechainRoute even while the main route
        /// is the effective key. Any other input gives silence.
        /// </summary>
        public override int GetInputRoute(int input)
        {
            int rl = FixedRoutes.SILENCE;
            lock (m_lock)
            {
                if (input == 0)
                {
                    rl = m_audioRoute;
                }
                else if (input == 1)
                {
                    rl = m_sidechainRoute;
                }
            }
            return rl;
        }

        /// <summary>
        /// Any output other than 0 maps to the sidechain slot range. For Num 2, output 0 gives
        /// MULTI_BAND_COMP_START_SLOT + 2.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return (output == 0 ? m_mainOutputStartSlot : m_sidechainOutputStartSlot) + Num;
        }

        private int GetSidechainSourceRoute()
        {
            return m_useExternalKey ? m_sidechainRoute : m_audioRoute;
        }

        /// <summary>
        /// Takes m_lock again even when the caller already holds it. Monitor locks are reentrant on
        /// the same thread, so this does not block.
        /// </summary>
        private void SendSidechainRoute()
        {
            lock (m_lock)
            {
                SendIntIntMessage(m_setInputRoutingMsgCode, 1, GetSidechainSourceRoute());
            }
        }

        /// <summary>
        /// Write-only, like the other scalar settings here; the stored value is read only by
        /// ResendMessages and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(4404, m_inState);
                }
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_readGroup = value;
                    SendUIntMessage(4428, m_readGroup);
                }
            }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_writeGroup = value;
                    SendUIntMessage(4430, m_writeGroup);
                }
            }
        }

        /// <summary>
        /// The band split points start at 0.1 and 0.4, and no range or ordering between them is
        /// enforced when they are set.
        /// </summary>
        public float LowFreq
        {
            set
            {
                lock (m_lock)
                {
                    m_lowFreq = value;
                    SendFloatMessage(4408, m_lowFreq);
                }
            }
        }

        public float HighFreq
        {
            set
            {
                lock (m_lock)
                {
                    m_highFreq = value;
                    SendFloatMessage(4410, m_highFreq);
                }
            }
        }

        /// <summary>
        /// Maps each solo choice to a band index through ScListenBand, which sends message 4432. A
        /// value not listed leaves the band and the device unchanged.
        /// </summary>
        public void SetSoloSource(MultiBandCompSoloSource soloSource)
        {
            switch (soloSource)
            {
                case MultiBandCompSoloSource.BYPASS:
                    ScListenBand = -1;
                    break;
                case MultiBandCompSoloSource.LOW:
                    ScListenBand = 0;
                    break;
                case MultiBandCompSoloSource.MID:
                    ScListenBand = 1;
                    break;
                case MultiBandCompSoloSource.HIGH:
                    ScListenBand = 2;
                    break;

                default:
                    break;
            }
        }

        public int ScListenBand
        {
            set
            {
                lock (m_lock)
                {
                    m_scListenBand = value;
                    SendIntMessage(4432, m_scListenBand);
                }
            }
        }

        /// <summary>
        /// Changing the key source resends the sidechain route right away, so the device switches
        /// between the main and external routes without another routing call.
        /// </summary>
        public bool UseExternalKey
        {
            set
            {
                lock (m_lock)
                {
                    m_useExternalKey = value;
                    SendSidechainRoute();
                }
            }
        }

        /// <summary>
        /// band must be 0 to 2, because any other index makes the List indexer throw before
        /// anything is stored or sent. The same holds for every per-band setter below.
        /// </summary>
        public void SetThreshold(int band, float threshold)
        {
            lock (m_lock)
            {
                // The threshold is kept in the band's DeployFunction field, which ResendMessages
                // and Check read under that name.
                m_bandsList[band].DeployFunction = threshold;
                SendIntFloatMessage(4412, band, m_bandsList[band].DeployFunction);
            }
        }

        public void SetRatio(int band, float ratio)
        {
            lock (m_lock)
            {
                m_bandsList[band].ListDeployment = ratio;
                SendIntFloatMessage(4414, band, m_bandsList[band].ListDeployment);
            }
        }

        public void SetAttack(int band, float attack)
        {
            lock (m_lock)
            {
                m_bandsList[band].TestNode = attack;
                SendIntFloatMessage(4416, band, m_bandsList[band].TestNode);
            }
        }

        public void SetRelease(int band, float release)
        {
            lock (m_lock)
            {
                m_bandsList[band].UpdateReference = release;
                SendIntFloatMessage(4418, band, m_bandsList[band].UpdateReference);
            }
        }

        public void SetKnee1(int band, float knee1)
        {
            lock (m_lock)
            {
                m_bandsList[band].CopyOptions = knee1;
                SendIntFloatMessage(4420, band, m_bandsList[band].CopyOptions);
            }
        }

        public void SetKnee2(int band, float knee2)
        {
            lock (m_lock)
            {
                m_bandsList[band].InsertEditor = knee2;
                SendIntFloatMessage(4422, band, m_bandsList[band].InsertEditor);
            }
        }

        public void SetMaxGR(int band, float maxGR)
        {
            lock (m_lock)
            {
                m_bandsList[band].DisposeSymbol = maxGR;
                SendIntFloatMessage(4424, band, m_bandsList[band].DisposeSymbol);
            }
        }

        public void SetMakeUp(int band, float makeUp)
        {
            lock (m_lock)
            {
                m_bandsList[band].ExitEmulator = makeUp;
                SendIntFloatMessage(4426, band, m_bandsList[band].ExitEmulator);
            }
        }

        /// <summary>
        /// The checks are joined by &amp;&amp;, so after the first mismatch the rest are skipped
        /// and false is returned. Each check code is one above its set code, as with 4404 and 4405.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool result = true;

            result = result && CheckBool(connection, 4403,
                                       "Multi-Band Comp used", m_used);

            result = result && CheckBool(connection, 4405,
                                         "Multi-Band Comp inState", m_inState);

            result = result && CheckSIntIntInt(connection, 4407, "Multi-Band Comp main input route", 0, 0, m_audioRoute);
            // Compares the derived key route, the same value that SendSidechainRoute sends.
            result = result && CheckSIntIntInt(connection, 4407, "Multi-Band Comp sidechain input route", 1, 1, GetSidechainSourceRoute());

            result = result && CheckUInt(connection, 4429, "Multi-Band Comp read group", m_readGroup);

            result = result && CheckUInt(connection, 4431, "Multi-Band Comp write group", m_writeGroup);

            result = result && CheckFloat(connection, 4409, "Multi-Band Comp low freq", m_lowFreq);

            result = result && CheckFloat(connection, 4411, "Multi-Band Comp high freq", m_highFreq);
            result = result && CheckInt(connection, 4433, "Multi-Band Comp sc listen band", m_scListenBand);

            // Per-band checks use the band number as both integer arguments and the set code plus
            // one, from 4413 to 4427.
            for (var band = 0; band < NumBands; ++band)
            {
                result = result && CheckSIntIntFloat(connection, 4413, "Multi-Band Comp threshold", band, band, m_bandsList[band].DeployFunction);

                result = result && CheckSIntIntFloat(connection, 4415, "Multi-Band Comp ratio", band, band, m_bandsList[band].ListDeployment);

                result = result && CheckSIntIntFloat(connection, 4417, "Multi-Band Comp attack", band, band, m_bandsList[band].TestNode);

                result = result && CheckSIntIntFloat(connection, 4419, "Multi-Band Comp release", band, band, m_bandsList[band].UpdateReference);

                result = result && CheckSIntIntFloat(connection, 4421, "Multi-Band Comp knee1", band, band, m_bandsList[band].CopyOptions);

                result = result && CheckSIntIntFloat(connection, 4423, "Multi-Band Comp knee2", band, band, m_bandsList[band].InsertEditor);

                result = result && CheckSIntIntFloat(connection, 4425, "Multi-Band Comp maxGR", band, band, m_bandsList[band].DisposeSymbol);

                result = result && CheckSIntIntFloat(connection, 4427, "Multi-Band Comp make-up", band, band, m_bandsList[band].ExitEmulator);
            }

            return result;
        }

        /// <summary>
        /// Sizes the band list, the meter IDs and every per-band loop, and so also how many floats
        /// ResendMessages writes.
        /// </summary>
        public const int NumBands = 3;

        /// <summary>
        /// Filled once in the constructor and afterward only reset, so band indices stay stable.
        /// </summary>
        private readonly List<MultiBandCompBand> m_bandsList = new List<MultiBandCompBand>();

        /// <summary>
        /// Set once in the constructor: the routing message code, and the start slots that
        /// GetOutputSlot adds to Num.
        /// </summary>
        private readonly int m_setInputRoutingMsgCode;
        private readonly int m_mainOutputStartSlot;
        private readonly int m_sidechainOutputStartSlot;

        /// <summary>
        /// The external key route, which is sent only while m_useExternalKey is true.
        /// </summary>
        private int m_sidechainRoute;
        private int m_audioRoute;
        private uint m_readGroup;
        private uint m_writeGroup;
        private bool m_inState;
        private float m_lowFreq;
        private float m_highFreq;
        private int m_scListenBand;
        private bool m_useExternalKey;
    }

}
