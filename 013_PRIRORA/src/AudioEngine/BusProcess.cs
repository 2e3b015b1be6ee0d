/*
 * Keeps the host-side copy of one mix bus, which holds a route and a gain for each of its 880
 * inputs, and passes every change on to the DSP engine. Each setter stores the new value under the
 * block's lock and at once sends a message for that single input. ResendMessages pushes the whole
 * table in a series of chunked messages. Check asks the engine for each input's route and gain and
 * compares them with the stored copy. The bus has one output, whose slot is fixed by its bus
 * number.
 */
using System.Collections.Generic;
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
    /// <summary>
    ///     Small objects for holding route & gain parameters for bus inputs.
    /// </summary>
    internal class BusInputParams
    {
        private int m_route;
        private double m_gain;

        public BusInputParams()
        {
            // Construction goes through Reset, so a new input starts in the same state that Init
            // later restores.
            Reset();
        }

        public void Reset()
        {
            // The default state takes the input from silence at zero gain.
            m_route = FixedRoutes.SILENCE;
            m_gain = 0.0;
        }

        public int Route
        {
            get { return m_route; }
            set { m_route = value; }
        }

        public double Gain
        {
            get { return m_gain; }
            set { m_gain = value; }
        }
    }
}

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    ///     Holds parameters for a single mix bus.
    /// </summary>
    public sealed class BusProcess : ProcessBlock
    {
        /// <summary>
        /// All 880 inputs are allocated up front, so valid input indices run from 0 to 879; the
        /// List indexer throws for any index outside that range.
        /// </summary>
        public const int MaxNumInputs = 880;
        private const int maxMessageSize = 1024;
        private readonly List<global::AudioEngine.BusInputParams> m_inputs = new List<global::AudioEngine.BusInputParams>();

        public BusProcess(ISendsToConnections connections, int busNum)
            : base(connections, busNum)
        {
            for (var i = 0; i < MaxNumInputs; i++)
            {
                m_inputs.Add(new global::AudioEngine.BusInputParams());
            }
            // Init only resets the entries already created, so the list always holds exactly
            // MaxNumInputs items.
            Init();
        }

        public override void Init()
        {
            for (var i = 0; i < m_inputs.Count; i++)
            {
                m_inputs[i].Reset();
            }
        }

        /// <summary>
        ///     Send the entire state for this bus.
        /// </summary>
        /// <param name="connectionsForResend"></param>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                var count = m_inputs.Count;
                {
                    var numLeftToSend = count;
                    var firstInputInMsg = 0;
                    while (numLeftToSend > 0)
                    {
                        const int maxToSend = 126;
                        // For example, with 880 inputs the first six messages carry inputs 0-125,
                        // 126-251 and so on up to 630-755. The seventh carries 756 to min(881,
                        // 879) = 879, which is 124 inputs.
                        var lastInputInMsg = System.Math.Min(firstInputInMsg + maxToSend - 1, count - 1);
                        var txMessage = TxMessage.Allocate(400, maxMessageSize);
                        txMessage.AddInt(Num);
                        txMessage.AddInt(firstInputInMsg);
                        txMessage.AddInt(lastInputInMsg);
                        // The final flag is true only on the last chunk: 880 - 6*126 = 124 is
                        // left, and 124 <= 126.
                        txMessage.AddBool((numLeftToSend <= maxToSend));
                        for (var i = firstInputInMsg; i <= lastInputInMsg; i++)
                        {
                            txMessage.AddInt(m_inputs[i].Route);
                            txMessage.AddFloat((float) m_inputs[i].Gain);
                        }
                        connectionsForResend.SendMessage(txMessage);

                        firstInputInMsg += maxToSend;
                        numLeftToSend -= maxToSend;
                    }
                }
            }
        }

        public override int NumOutputs
        {
            get { return 1; }
        }

        public override int NumInputs
        {
            get { return MaxNumInputs; }
        }

        public override int GetOutputSlot(int output)
        {
            // The output argument is ignored because a bus has one output, in slot BUS_START_SLOT
            // + Num.
            return FixedRoutes.BUS_START_SLOT + Num;
        }

        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputs[input].Route = route;
                // Message 402 carries the input index and the new route, so the engine can update
                // that one input.
                SendIntIntMessage(402, input, route);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return m_inputs[input].Route;
            }
        }

        public void SetInputGain(int input, double gain)
        {
            lock (m_lock)
            {
                m_inputs[input].Gain = gain;
                // Gain is stored as a double but sent to the engine as a float.
                SendIntFloatMessage(404, input, (float) gain);
            }
        }

        public double GetInputGain(int input)
        {
            lock (m_lock)
            {
                return m_inputs[input].Gain;
            }
        }

        public int MaxInput()
        {
            // Returns the highest valid input index, which is 879.
            return MaxNumInputs - 1;
        }

        public override bool Check(Connection connection)
        {
            var bOk = true;
            for (var input = 0; input < m_inputs.Count; input++)
            {
                // Using &= rather than returning early means every input is checked and every
                // mismatch is reported, even after the first failure.
                bOk &= CheckSIntIntInt(connection, 403, "bus input route", input, input, m_inputs[input].Route);
                bOk &= CheckSIntIntFloat(connection, 405, "bus input gain", input, input, (float) m_inputs[input].Gain);
            }

            return bOk;
        }
    }
}
