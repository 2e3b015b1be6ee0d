/*
 * Holds the settings of one BBC PPM block (two input routes, a double m3 and a flag s20) and sends
 * each change to the connections as it is made. Every setter updates its field under m_lock and
 * then sends a single-value message. ResendMessages replays the whole state as one STATE message,
 * and Check compares the stored values against the connection. The constructor runs Init, so a new
 * block starts with both legs on silence, m3 at 1.0 and s20 false. Each block owns a contiguous
 * range of meter IDs and two output slots, both derived from its number.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using static PRIRORA.NetworkTypes.BbcPpmConstants;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Represents a ProcessBlock for an Bbc Ppm module
    /// </summary>
    public sealed class BbcPpmProcess : MeteredProcessBlock, IInOutProcess
    {
        public const int NumLegs = 2;

        // Don't change the order of items in this enum, due to prototype UI assumptions
        public enum BbcPpmMeteredValue { Left, Right, Mid, Side };
        /// <summary>
        /// Counts the enum values, so adding one to BbcPpmMeteredValue widens every block's meter
        /// ID range and shifts the IDs of every block after the first.
        /// </summary>
        private static readonly int NumBbcPpmMeters = System.Enum.GetNames(typeof(BbcPpmMeteredValue)).Length;
        
        #region Fields
        private readonly int[] inputRoute = new int[NumLegs];
        private double m3;
        private bool s20;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Constructs the instance
        /// </summary>
        /// <param name="connections">The connections</param>
        /// <param name="num">The module number</param>
        public BbcPpmProcess(ISendsToConnections connections, int num) : 
            base(connections, num, CreateMeterIds(num))
        {
            Init();
        }
        #endregion Constructors

        #region Properties
        public override int NumInputs
        {
            get { return NumLegs; }
        }
        public override int NumOutputs
        {
            get { return NumLegs; }
        }
        /// <summary>
        /// Gives block n the NumBbcPpmMeters consecutive IDs starting at n times that count. With
        /// four meters, block 2 gets IDs 8 to 11, one per BbcPpmMeteredValue in enum order.
        /// </summary>
        private static List<MeterID> CreateMeterIds(int moduleNum)
        {
            return Enumerable.Range(moduleNum * NumBbcPpmMeters, NumBbcPpmMeters)
                    .Select(e => new MeterID(MeterID.DetectorTypes.BBC_PPM, e))
                    .ToList();
        }
        #endregion Properties

        #region Methods
        public override void Init()
        {
            inputRoute[0] = FixedRoutes.SILENCE;
            inputRoute[1] = FixedRoutes.SILENCE;
            m3 = 1.0;
            s20 = false;
        }

        /// <summary>
        /// The order of the Add calls is the layout of the STATE message, so reordering them
        /// changes what the receiver reads.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(TxMessageID.STATE, 128);
                msg.AddUInt((uint)Num);
                msg.AddBool(m_used);
                msg.AddUInt((uint)inputRoute[0]);
                msg.AddUInt((uint)inputRoute[1]);
                msg.AddDouble(m3);
                msg.AddBool(s20);
                connectionsForResend.SendMessage(msg, false);
            }
        }

        /// <summary>
        /// The input index goes straight into the two-element array, so only 0 and 1 are accepted.
        /// Any other index throws before a message is sent.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                inputRoute[input] = route;
                SendIntIntMessage(TxMessageID.INPUT_ROUTE, input, inputRoute[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return inputRoute[input];
            }
        }

        /// <summary>
        /// Outputs of all blocks are packed two per block from BBC_PPM_START_SLOT. Block 3 output 1
        /// maps to the start slot plus 2*3+1, that is plus 7.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return FixedRoutes.BBC_PPM_START_SLOT + NumOutputs * Num + output;
        }

        public void SetM3(double value)
        {
            lock (m_lock)
            {
                m3 = value;
                SendDoubleMessage(TxMessageID.M3, m3);
            }
        }

        public void SetS20(bool value)
        {
            lock (m_lock)
            {
                s20 = value;
                SendBoolMessage(TxMessageID.S20, s20);
            }
        }

        /// <summary>
        /// Reports true and ignores writes, so this block has no in/out switch of its own.
        /// </summary>
        public bool InState { get { return true; } set {} }

        /// <summary>
        /// Returns false at the first mismatch, so later values go unchecked once an earlier one
        /// differs. The leg index is passed twice to each route check.
        /// </summary>
        public override bool Check(Connection connection)
        {
            if (!CheckSIntIntInt(connection,
                (int)RxMessageID.INPUT_ROUTE,
                "Bbc Ppm inputRouteL",
                0,
                0,
                inputRoute[0]))
                return false;
            if (!CheckSIntIntInt(connection,
                (int)RxMessageID.INPUT_ROUTE,
                "Bbc Ppm inputRouteR",
                1,
                1,
                inputRoute[1]))
                return false;
            if (!CheckBool(connection,
                (int)RxMessageID.USED,
                "Bbc Ppm used",
                m_used))
                return false;
            if (!CheckDouble(connection,
                (int)RxMessageID.M3,
                "Bbc Ppm M3",
                m3))
                return false;
            if (!CheckBool(connection,
                (int)RxMessageID.S20,
                "Bbc Ppm S20",
                s20))
                return false;
            return true;
        }
        #endregion Methods
    }
}
