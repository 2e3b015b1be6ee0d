/*
 * Models a loudness meter block with six legs, each with an input route and a format gain, plus
 * two relative thresholds that default to -10 and -20. Setters store values and send them to the
 * engine under the shared lock. ResendMessages rebuilds everything as one set-all message and,
 * while the meter is running, also sends a start trigger. The running flag is changed only through
 * the explicit ISettableRunningState.JoinEmulator setter, which raises IsRunningChanged on a real
 * change. Each instance owns one meter ID per MeteredValue and a single graph ID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AudioEngine;
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib
{
    public sealed class LoudnessMeterProcess
        : MeteredProcessBlock, IInOutProcess, ISettableRunningState, IGraphableProcessBlock
    {
        public const int NumLegs = 6;
        /// <summary>
        /// This counts the enum's names, so adding a MeteredValue member shifts every instance's
        /// meter range. With the nine current members, instance 2 starts at index 18.
        /// </summary>
        private static readonly int NumMeteredValues = Enum.GetNames(
                typeof(MeteredValue)).Length;
        private const int numGraphValues = 120;
        private const int meterObjectType = 36;
        private const int graphObjectType = 37;

        public enum MeteredValue
        {
            MomentaryPower = 0,
            ShortTermPower = 1,
            PeakMomentaryPower = 2,
            PeakShortTermPower = 3,
            IntegratedPower = 4,
            LoudnessRange = 5,
            LoudnessRangeMin = 6,
            LoudnessRangeMax = 7,
            RunningSamples = 8,
        }

        public const float HistogramMeterNoValue = -1.0f;

        private IReadOnlyList<MeterGraphID> meterGraphIDList;

        private float liRelativeThreshold;
        private float lraRelativeThreshold;
        private readonly int[] inputRoutes = new int[NumLegs];
        private readonly float[] formatGains = new float[NumLegs];
        private bool isRunning;

        public LoudnessMeterProcess(ISendsToConnections connections, int blockNum)
            : base(connections, blockNum, CreateMeterIds(blockNum))
        {
            // One graph ID per instance, built from graph object type 37, the block number and the
            // 120-value count.
            this.MeterGraphIDList = new[] { new MeterGraphID(
                graphObjectType, blockNum, numGraphValues, 0) };
            Init();
        }

        private static List<MeterID> CreateMeterIds(int num)
        {
            // Range(num * 9, 9) gives block 1 the meter indices 9 to 17 in MeteredValue order.
            // ToMeterIndex therefore returns a value's position in this list.
            return Enumerable
                .Range(
                    num * NumMeteredValues,
                    NumMeteredValues)
                .Select(idx => new MeterID(
                    meterObjectType, idx))
                .ToList();
        }

        public IReadOnlyList<MeterGraphID> MeterGraphIDList
        {
            get { return meterGraphIDList; }
            private set { meterGraphIDList = value; }
        }

        #region Setup functions

        public override int NumInputs { get { return NumLegs; } }
        public override int NumOutputs { get { return NumLegs; } }

        public override void Init()
        {
            for (int i = 0; i < NumLegs; i++)
            {
                this.inputRoutes[i] = FixedRoutes.SILENCE;
                this.formatGains[i] = 0.0f;
            }
            // Init does not touch isRunning, so resetting the settings leaves a running meter
            // marked as running.
            this.liRelativeThreshold = -10;
            this.lraRelativeThreshold = -20;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (this.m_lock)
            {
                TxMessage msg = TxMessage.Allocate((int)NET_TX_RX_CODE.DSP_LM_SET_ALL,
                    TxMessage.METER_MSG_BODY_SIZE);
                msg.AddUInt((uint)this.Num);
                msg.AddBool(this.m_used);
                msg.AddIntArray(this.inputRoutes);
                msg.AddFloatArray(this.formatGains);
                msg.AddFloat(this.liRelativeThreshold);
                msg.AddFloat(this.lraRelativeThreshold);
                connectionsForResend.SendMessage(msg, false);
            }
            // The trigger is sent outside the lock and after the set-all message, so the settings
            // go out before the start command.
            if (IsRunning)
            {
                Trigger(LoudnessMeterProcess.DspTrigger.Start);
            }
        }

        public override void SetInputRoute(int input, int route)
        {
            lock (this.m_lock)
            {
                this.inputRoutes[input] = route;
                this.SendIntIntMessage((int)NET_TX_RX_CODE.DSP_LM_SET_INPUT_ROUTE,
                    input, this.inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (this.m_lock)
            {
                return this.inputRoutes[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Six slots per instance, so output 3 of block 2 is start slot + 12 + 3 = + 15.
            return FixedRoutes.LOUDNESS_METER_START_SLOT + NumLegs * Num + output;
        }

        /// <summary>
        /// Always reports true and ignores writes, so callers using IInOutProcess cannot switch
        /// this block out.
        /// </summary>
        public bool InState { get { return true; } set { } }

        #endregion

        public float LiRelativeThreshold
        {
            get => this.liRelativeThreshold;
            set
            {
                lock (this.m_lock)
                {
                    this.liRelativeThreshold = value;
                    SendFloatMessage(
                        (int)NET_TX_RX_CODE.DSP_LM_SET_LI_REL_THRESH,
                        this.liRelativeThreshold);
                }
            }
        }

        public float LraRelativeThreshold
        {
            get => this.lraRelativeThreshold;
            set
            {
                lock (this.m_lock)
                {
                    this.lraRelativeThreshold = value;
                    SendFloatMessage(
                        (int)NET_TX_RX_CODE.DSP_LM_SET_LRA_REL_THRESH,
                        this.lraRelativeThreshold);
                }
            }
        }

        /// <summary>
        /// The first six entries are copied instead of keeping the caller's array. A shorter array
        /// throws before anything is sent, and extra entries are ignored.
        /// </summary>
        public void SetFormatGains(float[] formatGains)
        {
            lock (this.m_lock)
            {
                for (var i = 0; i < NumLegs; ++i)
                {
                    this.formatGains[i] = formatGains[i];
                }
                SendFloatArrayMessage(
                    (int)NET_TX_RX_CODE.DSP_LM_SET_FORMAT_GAIN,
                    this.formatGains);
            }
        }

        /// <summary>
        /// No local state records the trigger, so after a reconnect only IsRunning decides whether
        /// ResendMessages sends Start again.
        /// </summary>
        public void Trigger(DspTrigger trigger)
        {
            SendMessage(trigger.ToMessageCode());
        }

        bool ISettableRunningState.JoinEmulator
        {
            set
            {
                // Only a real change fires the event. The handler is copied to a local first, so
                // an unsubscribe on another thread between the null check and the call cannot
                // cause a null reference.
                if (this.isRunning != value)
                {
                    this.isRunning = value;
                    var handler = this.IsRunningChanged;
                    if(handler != null)
                    {
                        handler();
                    }
                }
            }
        }

        public event Action IsRunningChanged;

        public bool IsRunning => this.isRunning;

        public override bool Check(Connection connection)
        {
            // Compares the used flag, each leg's route and format gain, and both thresholds. The
            // running state is not read back.
            var state = CheckBool(connection, (int)NET_RX_CODE.DSP_LM,
                "Loudness Meter used", m_used);
            for (var i = 0; i < NumLegs; i++)
            {
                state &= CheckSIntIntInt(connection,
                    (int)NET_RX_CODE.DSP_LM_INPUT_ROUTE,
                    "Loudness Meter inputRoute " + i,
                    i, i, this.inputRoutes[i]);
                state &= CheckSIntIntFloat(connection,
                    (int)NET_RX_CODE.DSP_LM_OUTPUT_GAIN,
                    "Loudness Meter formatGain " + i,
                    i, i, this.formatGains[i]);
            }
            state &= CheckFloat(connection, (int)NET_RX_CODE.DSP_LM_LI_REL_THRESH,
                "Loudness Meter LI rel thresh", this.liRelativeThreshold);
            state &= CheckFloat(connection, (int)NET_RX_CODE.DSP_LM_LRA_REL_THRESH,
                "Loudness Meter LRA rel thresh", this.lraRelativeThreshold);
            return state;
        }

        public enum DspTrigger
        {
            Start,
            Stop,
            Reset
        }
    }

    public static class LoudnessMeterExtensions
    {
        /// <summary>
        /// Returns the enum's value, which is the meter's position in the list CreateMeterIds
        /// builds.
        /// </summary>
        public static int ToMeterIndex(this LoudnessMeterProcess.MeteredValue meteredValue)
        {
            return (int)meteredValue;
        }

        internal static int ToMessageCode(this LoudnessMeterProcess.DspTrigger trigger)
        {
            // Start and Stop have their own codes. Reset, and any value outside the enum, falls to
            // the default and sends the reset code.
            switch (trigger)
            {
                case LoudnessMeterProcess.DspTrigger.Stop:
                    return (int)NET_TX_RX_CODE.DSP_LM_STOP;
                case LoudnessMeterProcess.DspTrigger.Start:
                    return (int)NET_TX_RX_CODE.DSP_LM_START;
                default:
                    return (int)NET_TX_RX_CODE.DSP_LM_RESET;
            }
        }
    }
}
