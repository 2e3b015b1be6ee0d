/*
 * Holds the state of one BLITS generator block with six inputs and six outputs, and turns each
 * setting change into a message sent to the connections under m_lock. The fields keep the last
 * values sent. ResendMessages packs all of them into one message, and Check compares each reply
 * from a connection with them. Init restores the defaults without sending anything, so that state
 * reaches the connections only through later setters or a resend. The JoinEmulator flag stands
 * apart from the rest: it takes no lock and only raises IsRunningChanged when it flips.
 */
using System;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public class BlitsGeneratorProcess : MeteredProcessBlock, IInOutProcess, ISettableRunningState
    {
        /// <summary>
        /// Output legs in the order Left = 0 to RightSurround = 5, six in all to match FormatSize;
        /// NoLeg is -1, the same value Init stores for an unmapped component.
        /// </summary>
        public enum DspLeg
        {
            NoLeg = -1,
            Left = 0,
            Right,
            Centre,
            Lfe,
            LeftSurround,
            RightSurround
        }

        /// <summary>
        /// Message codes for this block; several settings have a request code and a reply code one
        /// higher that Check reads back, e.g. Gain 7808 and GainReply 7809.
        /// </summary>
        static class Fun
        {
            public const int ResendMessages = 7800;
            public const int Used = 7803;
            public const int InState = 7804;
            public const int InStateReply = 7805;
            public const int SetInputRoute = 7806;
            public const int InputRoute = 7807;
            public const int Gain = 7808;
            public const int GainReply = 7809;
            public const int Generate51 = 7810;
            public const int Generate51Reply = 7811;
            public const int GenerateStereo = 7812;
            public const int GenerateStereoReply = 7813;
            public const int GeneratePhaseCheck = 7814;
            public const int GeneratePhaseCheckReply = 7815;
            public const int Loop = 7816;
            public const int LoopReply = 7817;
            public const int TriggerStart = 7818;
            public const int TriggerStop = 7819;
            public const int TriggerReset = 7820;
            public const int FormatComponentToDspLeg = 7822;
        }

        /// <summary>
        /// Count of format components; it sizes the route and leg arrays and is returned as both
        /// NumInputs and NumOutputs.
        /// </summary>
        public const int FormatSize = 6;

        /// <summary>
        /// Running flag written through ISettableRunningState.JoinEmulator and read by IsRunning;
        /// it is not guarded by m_lock.
        /// </summary>
        bool join;
        public event Action IsRunningChanged;
        bool inState;
        /// <summary>
        /// Per format component, the DspLeg value stored as an int, with -1 meaning no leg.
        /// </summary>
        readonly int[] formatComponentToDspLeg = new int[FormatSize];
        /// <summary>
        /// Input route per input slot; Init starts every slot at FixedRoutes.SILENCE.
        /// </summary>
        readonly int[] variableRoute = new int[FormatSize];
        float gain;
        bool funcGenerate51;
        bool funcGenerateStereo;
        bool funcGeneratePhaseCheck;
        bool funcLoop;

        public BlitsGeneratorProcess(ISendsToConnections connections, int blockNum)
            : base(connections, blockNum, new MeterID(MeterPageBlockName.BlitsGenerator, blockNum))
        {
            Init();
        }

        public override int NumInputs => FormatSize;

        public override int NumOutputs => FormatSize;

        /// <summary>
        /// Sealed so the call in the constructor can't reach an override in a subclass. It only
        /// assigns fields: no lock is taken and no message is sent.
        /// </summary>
        public sealed override void Init()
        {
            inState = false;
            for (int inputNum = 0; inputNum < FormatSize; ++inputNum)
            {
                variableRoute[inputNum] = FixedRoutes.SILENCE;
                formatComponentToDspLeg[inputNum] = -1; // no leg
            }

            gain = 1.0f;
            funcGenerate51 = false;
            funcGenerateStereo = false;
            funcGeneratePhaseCheck = false;
            funcLoop = false;
        }

        /// <summary>
        /// Packs the whole state into one message in a fixed order: block number, used, inState,
        /// six routes, gain, the four generate/loop flags, then six legs. The receiver must read
        /// the fields in this same order, so any new field has to be added at the matching place on
        /// both sides. The lock keeps a setter from changing a value while the message is being
        /// built.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock(m_lock)
            {
                TxMessage message = TxMessage.Allocate(Fun.ResendMessages);
                message.AddUInt((uint) Num);
                message.AddBool(m_used);
                message.AddBool(inState);
                for (int dstSlot = 0; dstSlot < FormatSize; ++dstSlot)
                {
                    message.AddUInt((uint)variableRoute[dstSlot]);
                }
                message.AddFloat(gain);
                message.AddBool(funcGenerate51);
                message.AddBool(funcGenerateStereo);
                message.AddBool(funcGeneratePhaseCheck);
                message.AddBool(funcLoop);
                for (int legNum = 0; legNum < FormatSize; ++legNum)
                {
                    message.AddInt(formatComponentToDspLeg[legNum]); 
                }
                connectionsForResend.SendMessage(message);
            }
        }

        /// <summary>
        /// No range check here: an input outside 0 to 5 throws IndexOutOfRangeException before
        /// anything is stored or sent.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                variableRoute[input] = route;
                SendIntIntMessage(Fun.SetInputRoute, input, variableRoute[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            int route;
            lock (m_lock)
            {
                route = variableRoute[input];
            }

            return route;
        }

        /// <summary>
        /// Each block owns six consecutive output slots after BLITS_GENERATOR_START_SLOT; e.g. Num
        /// 2 and output 3 give start + 6 * 2 + 3 = start + 15.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return FixedRoutes.BLITS_GENERATOR_START_SLOT + FormatSize * Num + output;
        }

        bool ISettableRunningState.JoinEmulator
        {
            set
            {
                // The event fires only when the value actually changes, so setting the same value
                // twice raises it once.
                if (join != value)
                {
                    join = value;
                    IsRunningChanged?.Invoke();
                }
            }
        }

        public bool IsRunning => join;

        /// <summary>
        /// Write-only: the stored value is read back only by ResendMessages and Check.
        /// </summary>
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(Fun.InState, inState);
                }
            }
        }

        public float Gain
        {
            get
            {
                return gain;
            }
            set
            {
                lock (m_lock)
                {
                    gain = value;
                    SendFloatMessage(Fun.Gain, gain);
                }
            }
        }

        public bool Generate51
        {
            get
            {
                return funcGenerate51;
            }
            set
            {
                lock (m_lock)
                {
                    funcGenerate51 = value;
                    SendBoolMessage(Fun.Generate51, funcGenerate51);
                }
            }
        }

        public bool GenerateStereo
        {
            get
            {
                return funcGenerateStereo;
            }
            set
            {
                lock (m_lock)
                {
                    funcGenerateStereo = value;
                    SendBoolMessage(Fun.GenerateStereo, funcGenerateStereo);
                }
            }
        }

        public bool GeneratePhaseCheck
        {
            get
            {
                return funcGeneratePhaseCheck;
            }
            set
            {
                lock (m_lock)
                {
                    funcGeneratePhaseCheck = value;
                    SendBoolMessage(Fun.GeneratePhaseCheck, funcGeneratePhaseCheck);
                }
            }
        }

        public bool Loop
        {
            get
            {
                return funcLoop;
            }
            set
            {
                lock (m_lock)
                {
                    // Captured before the assignment so that a trigger follows only a
                    // false-to-true change. Setting true while already true resends the Loop
                    // message without triggering, and setting false sends no TriggerStop.
                    bool loopChanged = funcLoop != value;

                    funcLoop = value;
                    SendBoolMessage(Fun.Loop, funcLoop); 

                    if (loopChanged && funcLoop)
                    {
                        TriggerStart();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the first six entries as ints (NoLeg gives -1, Left to RightSurround give 0 to 5)
        /// and then sends the whole array. An array shorter than six throws partway, leaving the
        /// earlier entries copied and nothing sent; any extra entries are ignored.
        /// </summary>
        public void SetFormatComponentToDspLeg(DspLeg[] formatComponentToDspLeg)
        {
            lock (m_lock)
            {
                for (int legNum = 0; legNum < FormatSize; ++legNum)
                {
                    this.formatComponentToDspLeg[legNum] = (int)formatComponentToDspLeg[legNum];
                }

                SendIntArrayMessage(Fun.FormatComponentToDspLeg, this.formatComponentToDspLeg);
            }
        }

        /// <summary>
        /// The trigger methods send a bare code, keep no state and take no lock, so neither Check
        /// nor ResendMessages covers them.
        /// </summary>
        public void TriggerStart()
        {
            SendMessage(Fun.TriggerStart);
        }

        public void TriggerStop()
        {
            SendMessage(Fun.TriggerStop);
        }

        public void TriggerReset()
        {
            SendMessage(Fun.TriggerReset);
        }

        /// <summary>
        /// Each CheckX call sits to the left of &amp;&amp; so it runs for every item even after an
        /// earlier one has returned false; the result is true only when all of them returned true.
        /// The leg mapping is not checked.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool used = CheckBool(connection, Fun.Used, "BLITS Gen used", m_used);
            used = CheckBool(connection, Fun.InStateReply, "BLITS Gen inState", inState) && used;
           
            for (int inputNum = 0; inputNum < FormatSize; ++inputNum)
            {
                used = CheckSIntIntInt(connection, Fun.InputRoute, "BLITS Gen inputRoute " + inputNum,
                    inputNum, inputNum, variableRoute[inputNum]) && used;
            }

            used = CheckFloat(connection, Fun.GainReply, "BLITS Gen gain", gain) && used;
            used = CheckBool(connection, Fun.Generate51Reply, "BLITS Gen generate51", funcGenerate51) && used;
            used = CheckBool(connection, Fun.GenerateStereoReply, "BLITS Gen generateStereo", funcGenerateStereo) && used;
            used = CheckBool(connection, Fun.GeneratePhaseCheckReply, "BLITS Gen generatePhaseCheck", funcGeneratePhaseCheck) && used;
            used = CheckBool(connection, Fun.LoopReply, "BLITS Gen loop", funcLoop) && used;

            return used;
        }
    }
}
