/*
 * Tracks the control settings of one twelve-leg binaural renderer block and mirrors them to the
 * connection: a route per input, the in state, the input format and the LFE gain. Setters update a
 * field and send its message under m_lock, ResendMessages sends the whole state in one message,
 * and Check compares each value against the connection. Each block owns fourteen meters: its
 * twelve input meters followed by its two output meters.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AudioEngineLib
{
	public sealed class BinauralRendererProcess : MeteredProcessBlock, IInOutProcess
	{
		/// <summary>
		/// The meter layout per block is twelve input meters starting at offset 0, then two output
		/// meters starting at offset 12, for 14 in all.
		/// </summary>
		public const int NumLegs = 12;
		public const int NumInputMetersPerBlock = 12;
		public const int NumOutputMetersPerBlock = 2;
		public const int InputMetersStartIndex = 0;
		public const int OutputMetersStartIndex = 12;
		public const int NumMetersPerBlock = 14;
		public const int NumProcessedLegsSmall = 4;
		public const int NumProcessedLegsMedium = 8;
		public const int NumProcessedLegsLarge = 12;

		const int BinauralRendererMessage = 9600;
		const int BinauralRendererUsedCheck = 9603;
		const int BinauralRendererInStateMessage = 9604;
		const int BinauralRendererInStateCheck = 9605;
		const int BinauralRendererInputRouteMessage = 9606;
		const int BinauralRendererInputRouteCheck = 9607;
		const int BinauralRendererSetInputFormatMessage = 9608;
		const int BinauralRendererSetInputFormatCheck = 9609;
		const int BinauralRendererSetLfeGainMessage = 9610;
		const int BinauralRendererSetLfeGainCheck = 9611;

		bool inState;
		/// <summary>
		/// Routes are stored as uint so the array can go straight into the full-state message.
		/// SetInputRoute and GetInputRoute cast at the boundary.
		/// </summary>
		readonly uint[] inputRoutes = new uint[NumLegs];
		BinauralRendererInputFormat inputFormat;
		float lfeGain;

		public BinauralRendererProcess(ISendsToConnections connections, int blockNum)
			: base(connections, blockNum, CreateMeterIds(blockNum)) => Init();

		public override int NumOutputs => NumLegs;

		public override int NumInputs => NumLegs;

		/// <summary>
		/// Meter indexes start at 14 * blockNum, so block 2 gets indexes 28 through 41.
		/// </summary>
		static List<MeterID> CreateMeterIds(int blockNum) => Enumerable.Range(NumMetersPerBlock * blockNum, NumMetersPerBlock)
                .Select(index => new MeterID((int)CommonMeters.BinauralRendererMeter, index))
                .ToList();

		public override void Init()
		{
			for (int i = 0; i < NumLegs; i++)
			{
				inputRoutes[i] = (uint)FixedRoutes.SILENCE;
			}
			inState = false;
			inputFormat = BinauralRendererInputFormat.Standard40;
			lfeGain = 0;
		}

		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage msg = TxMessage.Allocate(BinauralRendererMessage, 128);
				msg.AddUInt((uint)Num);
				msg.AddBool(m_used);
				msg.AddBool(inState);
				// All twelve routes go as one array in leg order.
				msg.AddUIntArray(inputRoutes);
				msg.AddUInt((uint)inputFormat);
				msg.AddFloat(lfeGain);
				connectionsForResend.SendMessage(msg, false);
			}
		}

		public override void SetInputRoute(int input, int route)
		{
			lock (m_lock)
			{
				inputRoutes[input] = (uint)route;
				SendIntUIntMessage(BinauralRendererInputRouteMessage, input, inputRoutes[input]);
			}
		}

		public override int GetInputRoute(int input)
		{
			lock (m_lock)
			{
				return (int)inputRoutes[input];
			}
		}

		public override int GetOutputSlot(int output)
		{
			// There are twelve output slots per block. Block 1 output 0 is
			// BINAURAL_RENDERER_START_SLOT + 12.
			return FixedRoutes.BINAURAL_RENDERER_START_SLOT + (Num * NumLegs) + output;
		}

		public bool InState
		{
			get => inState;

            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(BinauralRendererInStateMessage, value);
                }
            }
        }

        public BinauralRendererInputFormat InputFormat
        {
            get => inputFormat;

            set
            {
                lock (m_lock)
                {
                    inputFormat = value;
                    SendUIntMessage(BinauralRendererSetInputFormatMessage, (uint)value);
                }
            }
        }

        public float LfeGain
        {
            get => lfeGain;

            set
            {
                lock (m_lock)
                {
                    lfeGain = value;
                    SendFloatMessage(BinauralRendererSetLfeGainMessage, value);
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Each later check is written before && same, so every value is compared even after a
            // mismatch. The result is true only when all of them match.
            bool same = CheckBool(connection, BinauralRendererUsedCheck, "Binaural Renderer used", m_used);

            for (int i = 0; i < NumLegs; i++)
                same = CheckSIntIntInt(connection, BinauralRendererInputRouteCheck, "Binaural Renderer inputRoute" + i, i, i, (int)inputRoutes[i]) && same;
            same = CheckBool(connection, BinauralRendererInStateCheck, "Binaural Renderer inState", inState) && same;
            same = CheckUInt(connection, BinauralRendererSetInputFormatCheck, "Binaural Renderer inputFormat", (uint)inputFormat) && same;
            same = CheckFloat(connection, BinauralRendererSetLfeGainCheck, "Binaural Renderer lfeGain", lfeGain) && same;

            return same;
        }
    }
}
