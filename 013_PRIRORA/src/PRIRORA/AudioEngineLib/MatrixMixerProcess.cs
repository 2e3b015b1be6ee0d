/*
 * Holds the settings of one sixteen-by-sixteen matrix mixer block: a route per input, a gain for
 * each input-output crosspoint, a size and the in state. Setters store and send under m_lock, and
 * ResendMessages sends the whole state, including all 256 gains, in one message. Check always
 * reports a match, so this block's values are never compared against the connection.
 */
using System.Linq;

namespace PRIRORA.AudioEngineLib
{
	public sealed class MatrixMixerProcess : ProcessBlock, IInOutProcess
	{
		const int numLegs = 16;
		public const int NumProcessedLegsSmall = 8;
		public const int NumProcessedLegsLarge = 16;

		const int MatrixMixerMessage = 9800;
		const int MatrixMixerInStateMessage = 9804;
		const int MatrixMixerSetSizeMessage = 9806;
		const int MatrixMixerInputRouteMessage = 9808;
		const int MatrixMixerSetCrosspointMessage = 9810;

		bool inState;
		MatrixMixerSize size;
		readonly uint[] inputRoutes = new uint[numLegs];
		/// <summary>
		/// A jagged array indexed [input][output], sixteen rows of sixteen gains, all zero at the
		/// start.
		/// </summary>
		readonly float[][] crosspointGains = Enumerable.Range(default, numLegs)
                .Select(index => new float[numLegs])
                .ToArray();

        public MatrixMixerProcess(ISendsToConnections connections, int blockNum) : base(connections, blockNum) => Init();

        public override int NumInputs => numLegs;

		public override int NumOutputs => numLegs;

		public override void Init()
		{
			inState = false;
			// Size starts as Large. It has no getter, so ResendMessages is the only place the
			// stored value is read.
			size = MatrixMixerSize.Large;
			for (int input = 0; input < numLegs; input++)
			{
				inputRoutes[input] = (uint)FixedRoutes.SILENCE;
				for (int output = 0; output < numLegs; output++)
				{
					crosspointGains[input][output] = 0;
				}
			}
		}

		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage msg = TxMessage.Allocate(MatrixMixerMessage, 1098);

				msg.AddUInt((uint)Num);
				msg.AddBool(m_used);
				msg.AddBool(inState);
				msg.AddUInt((uint)size);
				msg.AddUIntArray(inputRoutes);

				// Rows go in input order, each holding the sixteen output gains, so gain (i, o) is
				// the o-th float of the i-th array.
				for (int input = default; input < numLegs; input++)
                    msg.AddFloatArray(crosspointGains[input]);

                connectionsForResend.SendMessage(msg, false);
			}
		}

		public override void SetInputRoute(int input, int route)
		{
			lock (m_lock)
			{
				inputRoutes[input] = (uint)route;
				SendIntUIntMessage(MatrixMixerInputRouteMessage, input, inputRoutes[input]);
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
			// Block 1 output 0 maps to MATRIX_MIXER_START_SLOT + 16.
			return FixedRoutes.MATRIX_MIXER_START_SLOT + (Num * numLegs) + output;
		}

		public bool InState
		{
			get => inState;

            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(MatrixMixerInStateMessage, value);
                }
            }
        }

        public MatrixMixerSize Size
        {
            set
            {
                lock (m_lock)
                {
                    size = value;
                    SendUIntMessage(MatrixMixerSetSizeMessage, (uint)value);
                }
            }
        }

        /// <summary>
        /// Both indexes must be 0 to 15, and an out-of-range index throws before anything is sent.
        /// They are sent as uint along with the gain.
        /// </summary>
        public void SetCrosspointGain(int input, int output, float gain)
        {
            lock (m_lock)
            {
                crosspointGains[input][output] = gain;
                SendUIntUIntFloatMessage(MatrixMixerSetCrosspointMessage, (uint)input, (uint)output, gain);
            }
        }

        public override bool Check(Connection connection) => true;
    }
}
