/*
 * Models a down-mixer process block: eight input routes and, for each of two legs, an input-sum
 * gain array and an output-sum gain array. Every change is mirrored to the engine as a message.
 * Setters store the value and send one field, ResendMessages rebuilds the whole state as one
 * set-all message, and Check compares the gains read back over a connection. Output slots are
 * computed from a fixed start slot with four slots per instance: main outputs at offset 0 and solo
 * outputs at offset 2. Each instance gets two meter IDs, one per leg.
 */
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.AudioEngineLib
{
    public sealed class DownMixerProcess
        : MeteredProcessBlock
    {
        public const int NumProcessBlockIORoutes = 8;
        public const int NumDspInputRoutes = 8;
        private const int soloOutputOffset = 2;
        public const int NumDspSoloOutputs = 2;
        /// <summary>
        /// Four slots per instance: for instance 1, the main outputs are start slot + 4 and + 5 and
        /// the solo outputs are + 6 and + 7.
        /// </summary>
        private const int slotsPerInstance = 4;
        private const int mainOutputOffset = 0;

        public const int NumLegs = 2;
        public const int NumInputSumGains = 6;
        public const int NumOutputSumGains = 2;

        private const int meterObjectType = 35;

        private readonly int[] inputRoutes = new int[DownMixerProcess.NumDspInputRoutes];
        /// <summary>
        /// The outer array always has NumLegs entries. Init and the gain setters replace the inner
        /// arrays rather than writing into them.
        /// </summary>
        private readonly float[][] inputSumGains = new[]
        {
            new float[DownMixerProcess.NumInputSumGains],
            new float[DownMixerProcess.NumInputSumGains]
        };
        private readonly float[][] outputSumGains = new[]
        {
            new float[DownMixerProcess.NumOutputSumGains],
            new float[DownMixerProcess.NumOutputSumGains]
        };

        private const int metersPerInstance = 2;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DownMixerProcess");

        /// <summary>
        /// Constructs a <see cref="PRIRORA.AudioEngineLib.DownMixerProcess"/>.
        /// </summary>
        /// <param name="connections">An instance
        /// that can be used for communication with the engine (audio digital signal processor).</param>
        /// <param name="dmixNum">This instance's ID number.</param>
        public DownMixerProcess(ISendsToConnections connections, int dmixNum)
            : base(connections, dmixNum, CreateMeterIds(dmixNum))
        {
            this.Init();
        }

        private static List<MeterID> CreateMeterIds(int num)
        {
            var res = new List<MeterID>();
            // Meter indices run on consecutively from one instance to the next, so instance 3 gets
            // meters 6 and 7 of object type 35.
            var metersStartIndex = num * DownMixerProcess.metersPerInstance; // 2 meters per instance
            // create a list of paired L, R meter IDs for the iops meters in the following combinations
            // 0: Out L/R
            for (int i = 0; i < DownMixerProcess.NumLegs; i++)
                res.Add(new MeterID(meterObjectType,
                    metersStartIndex + i));
            return res;
        }

        /// <summary>
        /// Initialises this <see cref="PRIRORA.AudioEngineLib.DownMixerProcess"/>.
        /// </summary>
        public override void Init()
        {
            // Every route is set back to silence and each leg gets fresh zero-filled gain arrays,
            // which drops any array a caller passed to the setters.
            for (int i = 0; i < this.inputRoutes.Length; i++)
                this.inputRoutes[i] = FixedRoutes.SILENCE;
            for (int i = 0; i < DownMixerProcess.NumLegs; i++)
            {
                this.inputSumGains[i] = new float[DownMixerProcess.NumInputSumGains];
                this.outputSumGains[i] = new float[DownMixerProcess.NumOutputSumGains];
            }
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (this.m_lock)
            {
                // The body holds number, used flag and the eight routes. After those, for leg 0,
                // come its input gains and then its output gains, followed by the same for leg 1.
                // With the default sizes that is 16 floats, but the counts follow the current
                // array lengths.
                var msg = TxMessage.Allocate((int)NET_TX_RX_CODE.DSP_DMIX_SET_ALL,
                    TxMessage.METER_MSG_BODY_SIZE);
                msg.AddUInt((uint)this.Num);
                msg.AddBool(this.m_used);
                foreach (var r in this.inputRoutes)
                    msg.AddUInt((uint)r);
                for (var l = 0; l < DownMixerProcess.NumLegs; ++l)
                {
                    foreach (var f in this.inputSumGains[l])
                        msg.AddFloat(f);
                    foreach (var f in this.outputSumGains[l])
                        msg.AddFloat(f);
                }
                connectionsForResend.SendMessage(msg, false);
            }
        }

        public override void SetInputRoute(int input, int route)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0,
                "{0} : SetInputRoute - input {1}, route {2}", this.Num, input, route);
            lock (this.m_lock)
            {
                // input is used directly as the array index, so a value outside 0 to 7 throws
                // before any message is sent.
                this.inputRoutes[input] = route;
                this.SendIntIntMessage((int)NET_TX_RX_CODE.DSP_DMIX_SET_DMIX_INPUT_ROUTE,
                    input, this.inputRoutes[input]);
            }
        }
        
        public override int GetInputRoute(int input)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0,
                "{0} : GetInputRoute - input {1}", this.Num, input);
            int res;
            // Reads under the same lock as SetInputRoute. An out-of-range input throws in the same
            // way as the setter.
            lock (this.m_lock)
            {
                res = this.inputRoutes[input];
            }
            return res;
        }

        private int GetSlot(int offset, int output)
        {
            return FixedRoutes.DOWN_MIXER_START_SLOT + DownMixerProcess.slotsPerInstance * this.Num + offset + output;
        }

        public override int GetOutputSlot(int output)
        {
            // Outputs below NumLegs map to the main slots, so output 1 of instance 0 is start slot
            // + 1. Output 5 returns FixedRoutes.SILENCE instead of a slot.
            int slot = output < DownMixerProcess.NumLegs
                ? GetSlot(mainOutputOffset, output)
                : FixedRoutes.SILENCE;
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0, "{0} : GetOutputSlot - output {1}, slot {2}", 
                this.Num, output, slot);
            return slot;
        }

        public int GetSoloOutputSlot(int output)
        {
            // Uses the solo offset of 2, so solo output 0 of instance 2 is start slot + 8 + 2 = +
            // 10.
            return this.GetSlot(DownMixerProcess.soloOutputOffset, output);
        }

        public override int NumInputs { get { return DownMixerProcess.NumDspInputRoutes; } }

        public override int NumOutputs { get { return DownMixerProcess.NumDspInputRoutes; } }

        public override bool Check(Connection connection)
        {
            bool state = true;
            // Only the two gain arrays of each leg are compared, with the leg number passed as
            // both int arguments. With &=, every comparison runs after a mismatch.
            for (var l = 0; l < DownMixerProcess.NumLegs; ++l)
            {
                state &= CheckSIntIntFloatArray(
                    connection, (int)NET_RX_CODE.DSP_DMIX_INPUT_SUM_GAIN,
                    "down mix input sum gain", l, l, this.inputSumGains[l]);
                state &= CheckSIntIntFloatArray(
                    connection, (int)NET_RX_CODE.DSP_DMIX_OUTPUT_SUM_GAIN,
                    "down mix output sum gain", l, l, this.outputSumGains[l]);
            }
            return state;
        }

        /// <summary>
        /// Produces for example "[0.500, 1.250]" with three decimals. For an empty array the loop
        /// never runs, so the result is just "[".
        /// </summary>
        private static string FormatArray(float[] array)
        {
            var format = "[";
            for (var i = 0; i < array.Length; ++i)
                format += array[i].ToString("0.000") + ((i == array.Length - 1) ? "]" : ", ");
            return format;
        }

        /// <summary>
        /// The caller's array is stored as it is, not copied, so later changes the caller makes to
        /// it show up in the next resend. A leg outside 0 and 1 throws at the assignment, before
        /// the message is sent.
        /// </summary>
        public void SetInputSumGains(int leg, float[] gains)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0,
                "dmix " + this.Num + " leg " + leg + ", ip gains : " + FormatArray(gains));
            this.inputSumGains[leg] = gains;
            this.SendIntFloatArrayMessage((int)NET_TX_RX_CODE.DSP_DMIX_SET_INPUT_SUM_GAIN, leg, gains);
        }

        public void SetOutputSumGains(int leg, float[] gains)
        {
            ((TraceSource)trace).TraceEvent(TraceEventType.Verbose, 0,
                "dmix " + this.Num + " leg " + leg + ", op gains : " + FormatArray(gains));
            // Stored by reference like the input gains. It is sent under a separate message code,
            // and a resend includes it.
            this.outputSumGains[leg] = gains;
            this.SendIntFloatArrayMessage((int)NET_TX_RX_CODE.DSP_DMIX_SET_OUTPUT_SUM_GAIN, leg, gains);
        }
    }
}
