/*
 * Holds the settings of one six-leg Lt Rt decoder block: a route per input, the in state, and a
 * position in degrees and an enabled flag per speaker output. Setters update one array entry and
 * send its index with the new value under m_lock. ResendMessages sends the three arrays in one
 * message, and Check compares every leg's route, position and flag against the connection. Each
 * block owns six meters, one per leg.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AudioEngineLib
{
	public sealed class LtRtDecoderProcess : MeteredProcessBlock, IInOutProcess
	{
		public const int NumLegs = 6;

		const int LtRtDecoderMessage = 10200;
		const int LtRtDecoderUsedCheck = 10203;
		const int LtRtDecoderInStateMessage = 10204;
		const int LtRtDecoderInStateCheck = 10205;
		const int LtRtDecoderInputRouteMessage = 10206;
		const int LtRtDecoderInputRouteCheck = 10207;
		const int LtRtDecoderSetSpeakerPositionMessage = 10208;
		const int LtRtDecoderSetSpeakerPositionCheck = 10209;
		const int LtRtDecoderSetSpeakerEnabledMessage = 10210;
		const int LtRtDecoderSetSpeakerEnabledCheck = 10211;

		bool inState;
		readonly int[] inputRoutes = new int[NumLegs];
		readonly float[] speakerPositions = new float[NumLegs];   // Degrees
		readonly bool[] speakerEnabled = new bool[NumLegs];

		public LtRtDecoderProcess(ISendsToConnections connections, int blockNum)
			: base(connections, blockNum, CreateMeterIds(blockNum)) => Init();

		public override int NumOutputs => NumLegs;

		public override int NumInputs => NumLegs;

		/// <summary>
		/// Block 1 gets meter indexes 6 to 11.
		/// </summary>
		static List<MeterID> CreateMeterIds(int blockNum) => Enumerable.Range(NumLegs * blockNum, NumLegs)
                .Select(index => new MeterID((int)CommonMeters.LtRtDecoderMeter, index))
                .ToList();

        /// <summary>
        /// Every leg starts routed to silence, at 0 degrees and disabled.
        /// </summary>
        public override void Init()
		{
			inState = false;
			for (int i = 0; i < NumLegs; i++)
			{
				inputRoutes[i] = FixedRoutes.SILENCE;
				speakerPositions[i] = 0;
				speakerEnabled[i] = false;
			}
		}

		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage msg = TxMessage.Allocate(LtRtDecoderMessage, 128);

                msg.AddUInt((uint)Num);
                msg.AddBool(m_used);
                msg.AddBool(inState);
                // The arrays go in the order routes, positions, enabled flags, each with six
                // entries in leg order.
                msg.AddIntArray(inputRoutes);
                msg.AddFloatArray(speakerPositions);
                msg.AddBoolArray(speakerEnabled);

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
				SendIntIntMessage(LtRtDecoderInputRouteMessage, input, route);
			}
		}

		public override int GetOutputSlot(int output)
		{
			// Block 2 output 5 maps to LT_RT_DECODER_START_SLOT + 12 + 5.
			return FixedRoutes.LT_RT_DECODER_START_SLOT + (Num * NumOutputs) + output;
		}

		public bool InState
		{
			get => inState;

            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(LtRtDecoderInStateMessage, value);
                }
            }
        }

        /// <summary>
        /// output must be 0 to 5, and it is sent along with the position so that one speaker is
        /// changed at a time.
        /// </summary>
        public void SetSpeakerPositionDegs(int output, float posDegs)
        {
            lock (m_lock)
            {
                speakerPositions[output] = posDegs;
                SendIntFloatMessage(LtRtDecoderSetSpeakerPositionMessage, output, posDegs);
            }
        }

        /// <summary>
        /// Returns only the stored value; nothing is sent.
        /// </summary>
        public float GetSpeakerPositionDegs(int output)
		{
			return speakerPositions[output];
		}

		public void SetSpeakerEnabled(int output, bool enabled)
		{
			lock (m_lock)
			{
				speakerEnabled[output] = enabled;
				SendIntBoolMessage(LtRtDecoderSetSpeakerEnabledMessage, output, enabled);
			}
		}

		public bool GetSpeakerEnabled(int output)
		{
			return speakerEnabled[output];
		}

		/// <summary>
		/// The loop runs over NumInputs but also covers the speaker arrays, because inputs and
		/// outputs both number six.
		/// </summary>
		public override bool Check(Connection connection)
		{
			bool same = CheckBool(connection, LtRtDecoderUsedCheck, "Lt Rt Decoder used", m_used);
            same = CheckBool(connection, LtRtDecoderInStateCheck, "Lt Rt Decoder inState", inState) && same;

            for (int i = 0; i < NumInputs; i++)
			{
				same = CheckSIntIntInt(connection, LtRtDecoderInputRouteCheck, "Lt Rt Decoder inputRoute " + i, i, i, inputRoutes[i]) && same;
				same = CheckSIntIntFloat(connection, LtRtDecoderSetSpeakerPositionCheck, "Lt Rt Decoder speakerPos " + i, i, i, speakerPositions[i]) && same;
				same = CheckSIntIntBool(connection, LtRtDecoderSetSpeakerEnabledCheck, "Lt Rt Decoder speakerEnabled " + i, i, i, speakerEnabled[i]) && same;
			}

			return same;
		}
	}
}
