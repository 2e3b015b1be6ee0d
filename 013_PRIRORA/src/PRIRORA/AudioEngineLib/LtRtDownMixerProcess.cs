/*
 * Holds the settings of one six-leg Lt Rt down-mixer block: a route per input, the in state, and a
 * table mapping each format component to a leg. Setters store and send under m_lock, and
 * ResendMessages sends the routes and the mapping in one message. Check compares the used flag,
 * the in state and the six input routes against the connection. Each block owns two meters.
 */
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
	public sealed class LtRtDownMixerProcess : MeteredProcessBlock, IInOutProcess
	{
        /// <summary>
        /// NoLeg is -1, outside the 0 to 5 range of the real legs, and is stored in the mapping as
        /// -1.
        /// </summary>
        public enum Leg
        {
            NoLeg = -1,
            LeftLeftTotal = 0,
            RightRightTotal = 1,
            Centre = 2,
            Lfe = 3,
            LeftSurround = 4,
            RightSurround = 5
        };

        public const int NumLegs = 6;
		/// <summary>
		/// There are two meters per block, so block 3 uses indexes 6 and 7.
		/// </summary>
		public const int NumMeterValsPerBlock = 2;

		const int LtRtDownMixerMessage = 10100;
		const int LtRtDownMixerUsedCheck = 10103;
		const int LtRtDownMixerInStateMessage = 10104;
		const int LtRtDownMixerInStateCheck = 10105;
		const int LtRtDownMixerInputRouteMessage = 10106;
		const int LtRtDownMixerInputRouteCheck = 10107;
		const int LtRtDownMixerSetFormatCompsToLegsMessage = 10108;

		bool inState;
		readonly int[] inputRoutes = new int[NumLegs];
		readonly int[] formatComponentLegs = new int[NumLegs];

		public LtRtDownMixerProcess(ISendsToConnections connections, int num)
            : base(connections, num, new List<MeterID>
                {
                    new MeterID((int)CommonMeters.LtRtDownMixerMeter, num * NumMeterValsPerBlock),
                    new MeterID((int)CommonMeters.LtRtDownMixerMeter, (num * NumMeterValsPerBlock) + 1),
                }) => Init();

        public override int NumInputs => NumLegs;

		public override int NumOutputs => NumLegs;

		public override void Init()
		{
			inState = false;
			for (int i = 0; i < NumLegs; i++)
			{
				inputRoutes[i] = FixedRoutes.SILENCE;
				// Starts as the identity mapping, with component i going to leg i; for example,
				// component 2 goes to Centre.
				formatComponentLegs[i] = i;
			}
		}

		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage msg = TxMessage.Allocate(LtRtDownMixerMessage, 128);

				msg.AddUInt((uint)Num);
				msg.AddBool(m_used);
				msg.AddBool(inState);
				msg.AddIntArray(inputRoutes);
				msg.AddIntArray(formatComponentLegs);
				connectionsForResend.SendMessage(msg, false);
			}
		}

		public override int GetInputRoute(int input)
		{
			lock (m_lock)
			{
				return inputRoutes[input];
			}
		}

		public override void SetInputRoute(int input, int route)
		{
			lock (m_lock)
			{
				inputRoutes[input] = route;
				SendIntIntMessage(LtRtDownMixerInputRouteMessage, input, route);
			}
		}

		public override int GetOutputSlot(int output)
		{
			return FixedRoutes.LT_RT_DOWNMIXER_START_SLOT + (Num * NumOutputs) + output;
		}

		public bool InState
		{
			get => inState;

            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(LtRtDownMixerInStateMessage, value);
                }
            }
        }

        /// <summary>
        /// Only the first six entries are copied and cast to int. If the array is shorter, the copy
        /// throws part-way: earlier entries are already overwritten, but nothing is sent. Otherwise
        /// the whole table is sent as one array.
        /// </summary>
        public void SetFormatComponentToLeg(Leg[] formatComponentToLeg)
        {
            lock (m_lock)
            {
                for (int i = 0; i < NumLegs; i++)
                    formatComponentLegs[i] = (int)formatComponentToLeg[i];
                SendIntArrayMessage(LtRtDownMixerSetFormatCompsToLegsMessage, formatComponentLegs);
            }
        }

        public override bool Check(Connection connection)
		{
			bool same = CheckBool(connection, LtRtDownMixerUsedCheck, "Lt Rt Down-Mixer used", m_used);
			same = CheckBool(connection, LtRtDownMixerInStateCheck, "Lt Rt Down-Mixer inState", inState) && same;

            // Input routes are compared for all six legs, and all of them run even after a
            // mismatch.
            for (int i = 0; i < NumInputs; i++)
                same = CheckSIntIntInt(connection, LtRtDownMixerInputRouteCheck, "Lt Rt Down-Mixer inputRoute " + i, i, i, inputRoutes[i]) && same;

            return same;
		}
	}
}
