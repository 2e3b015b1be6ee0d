/*
 * Holds the settings of one Generator+ mono block and sends each change as a coded message under
 * m_lock. The function type is never sent as itself: Version collapses it to one of three
 * DriveVersion values. ResendToneFrequency derives the tone frequency message from the type and
 * variableToneFreqHz, and caches the sent value for Check. ResendMessages sends the whole state in
 * one fixed-order message, and Check compares each reply with the stored fields.
 */
using System;
using FGFunc = PRIRORA.NetworkTypes.GeneratorFunction;

namespace PRIRORA.AudioEngineLib
{
    public class FunctionGeneratorPlusProcess : MonoProcessBlock, IFunctionGeneratorProcess, IInOutProcess
    {
        /// <summary>
        /// Sent as its uint value: Drive3 is 0, Drive4 is 1 and Drive5 is 2.
        /// </summary>
        enum DriveVersion { Drive3, Drive4, Drive5 }

        /// <summary>
        /// Message codes; the Reply codes and RouteInput are what Check expects back for each
        /// setting.
        /// </summary>
        static class Fun
        {
            public const int ResendMessages = 7700;
            public const int Used = 7703;
            public const int InState = 7704;
            public const int InStateReply = 7705;
            public const int SetInputRoute = 7706;
            public const int RouteInput = 7707;
            public const int Gain = 7708;
            public const int GainReply = 7709;
            public const int SetFunctionType = 7710;
            public const int FunctionTypeReply = 7711;
            public const int OutputToneHz = 7712;
            public const int OutputToneHzReply = 7713;
            public const int BandPassCentreHz = 7714;
            public const int BandPassCentreHzReply = 7715;
            public const int BandPassWidthOct = 7716;
            public const int BandPassWidthOctReply = 7717;
            public const int BandPassInState = 7718;
            public const int BandPassInStateReply = 7719;
        }

        /// <summary>
        /// Last tone frequency sent by ResendToneFrequency; Check compares the output-tone reply
        /// with it. Init does not set it.
        /// </summary>
        uint toneFreqHz;
        bool inState;
        FGFunc functionType;
        float gain;
        /// <summary>
        /// Frequency used only when the type is VariableTone; Init starts it at 1.
        /// </summary>
        uint variableToneFreqHz;
        float bandPassCentreFreqHz;
        float bandPassWidthOct;
        bool bandPassInState;

        public FunctionGeneratorPlusProcess(ISendsToConnections connections, int funcGenNum)
            : base(connections, funcGenNum, Fun.SetInputRoute, FixedRoutes.GENERATOR_PLUS_START_SLOT)
        {
            Init();
        }

        /// <summary>
        /// Tone and VariableTone map to Drive5, Silence maps to Drive3 and every other type maps to
        /// Drive4, so two types that share a version look the same to Check.
        /// </summary>
        DriveVersion Version(FGFunc type)
        {
            switch (type)
            {
                case FGFunc.Tone:
                case FGFunc.VariableTone:
                    return DriveVersion.Drive5;

                case FGFunc.Silence:
                    return DriveVersion.Drive3;

                default:
                    return DriveVersion.Drive4;
            }
        }

        /// <summary>
        /// Sealed because the constructor calls it. It assigns defaults only: no lock, no messages,
        /// and toneFreqHz is left as it was.
        /// </summary>
        public sealed override void Init()
        {
            inState = false;
            m_inputRoute = FixedRoutes.SILENCE; 
            gain = 0.0f;
            functionType = FGFunc.Tone;
            variableToneFreqHz = 1;
            bandPassCentreFreqHz = 1000.0f;
            bandPassWidthOct = 2.0f;
            bandPassInState = false;
        }

        /// <summary>
        /// The field order is fixed and must match the receiver: number, used, inState, input
        /// route, version, gain, variable frequency, band-pass centre, band-pass width and
        /// band-pass inState. The version is sent rather than the function type, and the derived
        /// tone frequency is not included.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock(m_lock)
            {
                TxMessage message = TxMessage.Allocate(Fun.ResendMessages);
                message.AddUInt((uint)Num);
                message.AddBool(m_used);
                message.AddBool(inState);
                message.AddUInt((uint) m_inputRoute);
                message.AddUInt((uint)Version(functionType));
                message.AddFloat(gain);
                message.AddUInt(variableToneFreqHz);
                message.AddFloat(bandPassCentreFreqHz);
                message.AddFloat(bandPassWidthOct);
                message.AddBool(bandPassInState);
                connectionsForResend.SendMessage(message);
            }
        }

        /// <summary>
        /// Does nothing for non-tone types, which leaves toneFreqHz at its last value. Tone always
        /// sends 1000, and VariableTone sends variableToneFreqHz, e.g. 440 gives 440.
        /// </summary>
        void ResendToneFrequency()
        {
            if (functionType == FGFunc.Tone || functionType == FGFunc.VariableTone)
            {
                toneFreqHz = functionType == FGFunc.Tone ? 1000 : variableToneFreqHz;
                SendUIntMessage(Fun.OutputToneHz, toneFreqHz);
            }
        }

        public bool InState
        {
            get
            {
                return inState;
            }
            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(Fun.InState, inState);
                }
            }
        }

        public FGFunc FunctionType
        {
            get
            {
                return functionType;
            }
            set
            {
                lock (m_lock)
                {
                    // The tone frequency goes out before the function type message, and both are
                    // sent under the same lock.
                    functionType = value;
                    ResendToneFrequency();
                    SendUIntMessage(Fun.SetFunctionType, (uint) Version(functionType));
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

        public uint VariableToneFreqHz
        {
            get
            {
                return variableToneFreqHz;
            }
            set
            {
                lock (m_lock)
                {
                    // Never sent on its own: with type Tone this resends 1000, with a non-tone
                    // type nothing is sent, and the value reaches the connections only once
                    // VariableTone is chosen or on a resend.
                    variableToneFreqHz = value;
                    ResendToneFrequency();
                }
            }
        }

        public float BandPassCentreFreqHz
        {
            get
            {
                return bandPassCentreFreqHz;
            }
            set
            {
                lock (m_lock)
                {
                    bandPassCentreFreqHz = value;
                    SendFloatMessage(Fun.BandPassCentreHz, bandPassCentreFreqHz);
                }
            }
        }

        public float BandPassWidthOct
        {
            get
            {
                return bandPassWidthOct;
            }
            set
            {
                lock (m_lock)
                {
                    bandPassWidthOct = value;
                    SendFloatMessage(Fun.BandPassWidthOct, bandPassWidthOct);
                }
            }
        }

        public bool BandPassInState
        {
            get
            {
                return bandPassInState;
            }
            set
            {
                lock (m_lock)
                {
                    bandPassInState = value;
                    SendBoolMessage(Fun.BandPassInState, bandPassInState);
                }
            }
        }

        /// <summary>
        /// Each check sits to the left of &amp;&amp; so all of them run even after a failure; the
        /// tone check uses the cached toneFreqHz, not variableToneFreqHz.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool used = CheckBool(connection, Fun.Used, "Generator+ used", Used);
            used = CheckBool(connection, Fun.InStateReply, "Generator+ inState", inState) && used;
            used = CheckUInt(connection, Fun.RouteInput, "Generator+ input route", (uint) m_inputRoute) && used;
            used = CheckUInt(connection, Fun.FunctionTypeReply, "Generator+ function type", (uint)Version(functionType)) && used;
            used = CheckFloat(connection, Fun.GainReply, "Generator+ gain", gain) && used;
            used = CheckUInt(connection, Fun.OutputToneHzReply, "Generator+ actual tone frequency", toneFreqHz) && used;
            used = CheckFloat(connection, Fun.BandPassCentreHzReply, "Generator+ band pass centre freq", bandPassCentreFreqHz) && used;
            used = CheckFloat(connection, Fun.BandPassWidthOctReply, "Generator+ band pass width", bandPassWidthOct) && used;
            used = CheckBool(connection, Fun.BandPassInStateReply, "Generator+ band pass inState", bandPassInState) && used;
            return used;
        }
    }
}
