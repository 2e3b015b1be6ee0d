/*
 * Models a true peak meter block with six legs, each with an input route, and twelve meters per
 * instance: six signal meters followed by six peak-hold meters. SetInputRoute stores a route and
 * sends it under the shared lock. ResendMessages sends the used flag and all routes as one set-all
 * message. ResetPeakHold sends a bare command, and Check compares the used flag and the routes
 * read back over a connection.
 */
using System.Linq;
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
    public sealed class TruePeakMeterProcess
        : MeteredProcessBlock, IInOutProcess
    {
        public const int NumLegs = 6;
        private const int meterObjectType = 38;

        private readonly int[] inputRoutes = new int[NumLegs];

        public TruePeakMeterProcess(ISendsToConnections connections, int num)
            : base(connections, num, CreateMeterIds(num))
        {
            Init();
        }

        #region Meters
        public static int GetSignalMeterIndex(int legNumber)
        {
            return legNumber;
        }

        public static int GetPeakHoldMeterIndex(int legNumber)
        {
            // Peak-hold meters follow the six signal meters, so leg 2's peak-hold meter is index 8
            // within the instance's list.
            return NumLegs + legNumber;
        }

        #endregion

        private static List<MeterID> CreateMeterIds(int num)
        {
            // Range(num * 12, 12) gives instance 1 the meter indices 12 to 23 of object type 38.
            // The two index helpers return positions within this list.
            return Enumerable
                .Range(
                    num * NumLegs * 2,
                    2 * NumLegs)
                .Select(idx => new MeterID(meterObjectType, idx))
                .ToList();
        }

        public override void Init()
        {
            for (int i = 0; i < NumLegs; i++)
                this.inputRoutes[i] = FixedRoutes.SILENCE;
        }
        public override int NumInputs { get { return NumLegs; } }
        public override int NumOutputs { get { return NumLegs; } }
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (this.m_lock)
            {
                TxMessage msg = TxMessage.Allocate((int)NET_TX_RX_CODE.DSP_TPM_SET_ALL,
                    TxMessage.METER_MSG_BODY_SIZE);
                msg.AddUInt((uint)this.Num);
                msg.AddBool(this.m_used);
                msg.AddIntArray(this.inputRoutes);
                connectionsForResend.SendMessage(msg, false);
            }
        }

        public override void SetInputRoute(int input, int route)
        {
            lock (this.m_lock)
            {
                // input is used directly as the index, so a value outside 0 to 5 throws before the
                // message is sent.
                this.inputRoutes[input] = route;
                this.SendIntIntMessage((int)NET_TX_RX_CODE.DSP_TPM_SET_INPUT_ROUTE, input, this.inputRoutes[input]);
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
            // Six slots per instance, so output 2 of instance 1 is start slot + 6 + 2 = + 8.
            return FixedRoutes.TRUE_PEAK_METER_START_SLOT + NumLegs * Num + output;
        }

        public bool InState { get { return true; } set { } }

        public void ResetPeakHold()
        {
            // No local state is changed, so the reset is not repeated by ResendMessages.
            SendMessage((int)NET_TX_RX_CODE.DSP_TPM_RESET_PEAK_HOLD);
        }

        public override bool Check(Connection connection)
        {
            bool state = CheckBool(connection, (int)NET_RX_CODE.DSP_TPM, "True Peak Meter used", m_used);
            for (int i = 0; i < NumLegs; i++)
                state &= CheckSIntIntInt(connection, (int)NET_RX_CODE.DSP_TPM_INPUT_ROUTE, "True Peak Meter inputRoute " + i, i, i, this.inputRoutes[i]);
            return state;
        }
    }
}
