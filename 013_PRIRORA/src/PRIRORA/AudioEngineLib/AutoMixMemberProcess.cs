/*
 * Holds the settings of one auto-mix member block: an input route and an optional auto-fader index
 * for each of its 12 legs, plus group, weight, slave flag and read/write state. Each setter stores
 * its value and sends one message while holding m_lock. ResendMessages packs the whole state into
 * a single message, and Check queries each value back over a connection. The constructor registers
 * two meters and then calls Init, which resets the fields without sending anything, so the engine
 * receives the defaults only through a resend or a later setter.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class AutoMixMemberProcess : MeteredProcessBlock
    {
        public enum ReadWriteState
        {
            Off,
            WriteOnly,
            ReadAndWrite
        }

        /// <summary>
        /// Sizes both per-leg arrays and is the value returned by NumInputs, so each index check
        /// against NumInputs also bounds the arrays.
        /// </summary>
        public const int MaxLegsPerAutoMixMember = 12;

        public const int GateGainMeterIndex = 0;
        public const int AutoGainMeterIndex = 1;

        private const int childVersion = -1;

        /// <summary>
        /// Input route for each leg, read and written through GetInputRoute and SetInputRoute.
        /// </summary>
        private readonly int[] captionSet = new int[MaxLegsPerAutoMixMember];
        /// <summary>
        /// Auto-fader index for each leg, with -1 standing for no index; see SetAutoFaderIndex and
        /// GetAutoFaderIndex.
        /// </summary>
        private readonly int[] dataHeader = new int[MaxLegsPerAutoMixMember];

        private int handlerInitialized;
        private float variableDisposed;

        private bool queryList;
        private ReadWriteState pathCache;

        public AutoMixMemberProcess(ISendsToConnections connections, int blockNum) : base(connections, blockNum,
            CreateMeterIds(blockNum))
        {
            Init();
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists. The
        /// two entries sit at positions 0 and 1, which are the values of GateGainMeterIndex and
        /// AutoGainMeterIndex.
        /// </summary>
        private static List<MeterID> CreateMeterIds(int blockNum)
        {
            return new List<MeterID>
            {
                new MeterID(32, blockNum),
                new MeterID(33, blockNum)
            };
        }

        /// <summary>
        /// The constructor calls this method, and sealing it stops a subclass from replacing it
        /// with code that would run before the subclass's own constructor.
        /// </summary>
        public sealed override void Init()
        {
            for (int i = 0; i < MaxLegsPerAutoMixMember; i++)
            {
                captionSet[i] = FixedRoutes.SILENCE;
                dataHeader[i] = -1;
            }

            handlerInitialized = 0;
            variableDisposed = 0.0f;

            queryList = false;
            pathCache = ReadWriteState.Off;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Fields are appended to one message in a fixed order, so adding a field or
                // reordering one changes the message layout.
                TxMessage message = TxMessage.Allocate(7300, 128);
                message.AddInt(Num);
                message.AddBool(m_used);
                // All 12 routes go first, then all 12 auto-fader indices, with -1 sent unchanged
                // for legs that have no index.
                foreach (int input in captionSet)
                    message.AddInt(input);
                foreach (int value in dataHeader)
                    message.AddInt(value);
                message.AddInt(handlerInitialized);
                message.AddFloat(variableDisposed);
                message.AddBool(queryList);
                message.AddInt((int)pathCache);

                connectionsForResend.SendMessage(message, false);
            }
        }

        public override int NumOutputs
        {
            get { return 0; }
        }
        public override int NumInputs
        {
            get { return MaxLegsPerAutoMixMember; }
        }

        public override int GetInputRoute(int input)
        {
            int value;
            if (input >= 0 && input < NumInputs)
            {
                value = captionSet[input]; 
            }
            else
            {
                value = FixedRoutes.SILENCE;
                // For an out-of-range input the value is set to SILENCE before the assert, so
                // SILENCE is what comes back if the assert lets execution continue.
                PriroraAssert.Assert(false, "AutoMixMemberProcess.GetInputRoute: invalid input " + input);
            }
            return value;
        }

        public override void SetInputRoute(int input, int route)
        {
            if (input >= 0 && input < NumInputs)
            {
                lock (m_lock)
                {
                    captionSet[input] = route;
                    // The message carries the leg index and the route just stored.
                    SendIntIntMessage(7302, input, captionSet[input]);
                }
            }
            else
            {
                PriroraAssert.Assert(false, "AutoMixMemberProcess.SetInputRoute: invalid input " + input);
            }
        }

        public void SetAutoFaderIndex(int input, int? autoFaderIndex)
        {
            if (input >= 0 && input < NumInputs)
            {
                lock (m_lock)
                {
                    // A null index is stored as the -1 sentinel. Example: SetAutoFaderIndex(3,
                    // null) stores -1 at leg 3 and sends 7304 with (3, -1).
                    dataHeader[input] = autoFaderIndex ?? -1;
                    SendIntIntMessage(7304, input, dataHeader[input]);
                }
            }
            else
            {
                PriroraAssert.Assert(false, "AutoMixMemberProcess.SetAutoFaderIndex: invalid input " + input);
            }
        }

        public int? GetAutoFaderIndex(int input)
        {
            int? value;
            if (input >= 0 && input < NumInputs)
            {
                lock (m_lock)
                {
                    // Maps the sentinel back to null, so a leg set with an explicit -1 also reads
                    // back as null.
                    value = dataHeader[input] != -1 ? dataHeader[input] : (int?)null; 
                }
            }
            else
            {
                value = null;
                PriroraAssert.Assert(false, "AutoMixMemberProcess.GetAutoFaderIndex: invalid input " + input);
            }
            return value;
        }

        /// <summary>
        /// Group, WeightDb, IsSlave and ReadWrite each store and send under m_lock, while their
        /// getters read the field without taking the lock.
        /// </summary>
        public int Group
        {
            get { return handlerInitialized; }
            set
            {
                lock (m_lock)
                {
                    handlerInitialized = value;
                    SendIntMessage(7306, handlerInitialized);
                }
            }
        }

        public float WeightDb
        {
            get { return variableDisposed; }
            set
            {
                lock (m_lock)
                {
                    variableDisposed = value;
                    SendFloatMessage(7308, variableDisposed);
                }
            }
        }

        public bool IsSlave
        {
            get { return queryList; }
            set
            {
                lock (m_lock)
                {
                    queryList = value;
                    SendBoolMessage(7310, queryList);
                }
            }
        }

        public ReadWriteState ReadWrite
        {
            get { return pathCache; }
            set
            {
                lock (m_lock)
                {
                    pathCache = value;
                    // The enum goes out as its integer value: Off is 0, WriteOnly 1 and
                    // ReadAndWrite 2.
                    SendIntMessage(7312, (int)pathCache);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Each query code is one above the matching setter's code (for example, 7306 sets the
            // group and 7307 queries it). Results are combined with & rather than &&, so every
            // check runs even after one fails.
            bool result = CheckInt(connection, 7307, "AutoMix member group", handlerInitialized);
            result = CheckFloat(connection, 7309, "AutoMix member weight", variableDisposed) & result;
            result = CheckBool(connection, 7311, "AutoMix member isSlave", queryList) & result;
            result = CheckInt(connection, 7313, "AutoMix member readWrite", (int)pathCache) & result;
            for (int i = 0; i < MaxLegsPerAutoMixMember; i++)
            {
                // Each leg is queried with its index, first against the stored route and then
                // against the stored auto-fader index.
                result = CheckSIntIntInt(connection, 7303, "AutoMix member inputRoute " + i, i, i,
                    captionSet[i]) & result;
                result = CheckSIntIntInt(connection, 7305, "AutoMix member autoFader " + i, i, i,
                    dataHeader[i]) & result;
            }
            return result;
        }
    }
}
