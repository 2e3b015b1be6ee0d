/*
 * Holds the control-side settings of one numbered two-leg auto-pan block and mirrors every change
 * to the connection as a message. Each setter updates its field and sends a single-value message
 * while holding m_lock, so a full-state resend under the same lock never sees a half-applied
 * change. ResendMessages packs the whole state into one message, and Check compares each stored
 * value against the connection through the base class helpers. Init restores the defaults without
 * sending anything; the constructor runs it.
 */
namespace PRIRORA.AudioEngineLib
{
	public sealed class AutoPanProcess : GraphableProcessBlock, IInOutProcess
	{
		public const int NumLegs = 2;

		public enum LfoPhaseReset
		{
			Left = 0,
			CentreLeft = 1,
			CentreRight = 2,
			Right = 3
		}

		/// <summary>
		/// SetStepsNumber stores this value in place of any step count above stepsThreshold.
		/// </summary>
		const int stepsOverflowValue = 64;
		const int defaultSteps = 2;

		/// <summary>
		/// Each setting has a message ID followed by its check ID one higher. AutoPanMessage
		/// carries the full state. The phase-sync trigger has no check partner because it leaves no
		/// stored state.
		/// </summary>
		const int AutoPanMessage = 9200;
		const int AutoPanUsedCheck = 9201;
		const int AutoPanInStateMessage = 9202;
		const int AutoPanInStateCheck = 9203;
		const int AutoPanInputRouteMessage = 9204;
		const int AutoPanInputRouteCheck = 9205;
		const int AutoPanSetOffsetMessage = 9206;
		const int AutoPanSetOffsetCheck = 9207;
		const int AutoPanSetWidthMessage = 9208;
		const int AutoPanSetWidthCheck = 9209;
		const int AutoPanSetFrequencyMessage = 9210;
		const int AutoPanSetFrequencyCheck = 9211;
		const int AutoPanSetShapeMessage = 9212;
		const int AutoPanSetShapeCheck = 9213;
		const int AutoPanSetStepsMessage = 9214;
		const int AutoPanSetStepsCheck = 9215;
		const int AutoPanSetSmoothingMessage = 9216;
		const int AutoPanSetSmoothingCheck = 9217;
		const int AutoPanTriggerLfoPhaseSyncMessage = 9218;

		bool inState;
		readonly int[] inputRoutes = new int[NumLegs];
		float offset;
		float width;
		float frequency;
		NetworkTypes.AutoPanLfoShape shape;
		int steps;
		float smoothing;
		/// <summary>
		/// Step counts up to this value are kept as given.
		/// </summary>
		const int stepsThreshold = 16;
		const int meterGraphType = 45;

		/// <summary>
		/// Each block gets its own meter graph ID keyed by its number, then Init sets the defaults.
		/// </summary>
		public AutoPanProcess(ISendsToConnections connections, int num)
			: base(connections, num, new MeterGraphID(42, num, meterGraphType, 0)) => Init();

		public override int NumInputs => NumLegs;

		public override int NumOutputs => NumLegs;

		public override void Init()
		{
			inState = false;
			inputRoutes[0] = FixedRoutes.SILENCE;
			inputRoutes[1] = FixedRoutes.SILENCE;
			offset = 0;
			width = 1;
			frequency = 1;
			shape = NetworkTypes.AutoPanLfoShape.Sin;
			steps = 2;
			smoothing = 50;
		}

		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				// The field order here is the layout of the full-state message: number, used flag,
				// in state, both routes, then the LFO settings. Reordering or adding fields
				// changes what the connection receives.
				TxMessage msg = TxMessage.Allocate(AutoPanMessage, 128);
				msg.AddUInt((uint)Num);
				msg.AddBool(m_used);
				msg.AddBool(inState);
				msg.AddUInt((uint)inputRoutes[0]);
				msg.AddUInt((uint)inputRoutes[1]);
				msg.AddFloat(offset);
				msg.AddFloat(width);
				msg.AddFloat(frequency);
				msg.AddUInt((uint)shape);
				msg.AddInt(steps);
				msg.AddFloat(smoothing);
				connectionsForResend.SendMessage(msg, false);
			}
		}

		/// <summary>
		/// Sends a one-shot phase-sync request carrying the start position as its int value; for
		/// example, Right sends 3. Nothing is stored, so ResendMessages and Check never repeat or
		/// verify it.
		/// </summary>
		public void TriggerLfoPhaseSync(LfoPhaseReset start)
		{
			lock (m_lock)
			{
				SendIntMessage(AutoPanTriggerLfoPhaseSyncMessage, (int)start);
			}
		}

		/// <summary>
		/// input must be 0 or 1. Any other index throws before anything is sent.
		/// </summary>
		public override void SetInputRoute(int input, int route)
		{
			lock (m_lock)
			{
				inputRoutes[input] = route;
				SendIntIntMessage(AutoPanInputRouteMessage, input, inputRoutes[input]);
			}
		}

		public override int GetInputRoute(int input)
		{
			lock (m_lock)
			{
				return inputRoutes[input];
			}
		}

		/// <summary>
		/// The outputs of all auto-pan blocks share one contiguous slot range, two per block. Block
		/// 3 output 1 maps to AUTO_PAN_START_SLOT + 2 * 3 + 1, which is the start plus 7.
		/// </summary>
		public override int GetOutputSlot(int output)
		{
			return FixedRoutes.AUTO_PAN_START_SLOT + (NumOutputs * Num) + output;
		}

		public bool InState
		{
			get => inState;

            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(AutoPanInStateMessage, inState);
                }
            }
        }

        public void SetOffset(float value)
        {
            lock (m_lock)
            {
                offset = value;
                SendFloatMessage(AutoPanSetOffsetMessage, offset);
            }
        }

        public void SetWidth(float value)
        {
            lock (m_lock)
            {
                width = value;
                SendFloatMessage(AutoPanSetWidthMessage, width);
            }
        }

        public void SetFrequency(float value)
        {
            lock (m_lock)
            {
                frequency = value;
                SendFloatMessage(AutoPanSetFrequencyMessage, frequency);
            }
        }

        public void SetShape(NetworkTypes.AutoPanLfoShape value)
        {
            lock (m_lock)
            {
                shape = value;
                SendUIntMessage(AutoPanSetShapeMessage, (uint)shape);
            }
        }

        public void SetStepsNumber(int value)
        {
            lock (m_lock)
            {
                // Values up to 16, including zero and negatives, pass through unchanged. Anything
                // larger becomes 64, so 20 is stored and sent as 64, and Check then expects 64.
                steps = value > stepsThreshold ? stepsOverflowValue : value;
                SendIntMessage(AutoPanSetStepsMessage, steps);
            }
        }

        public void SetSmoothing(float value)
        {
            lock (m_lock)
            {
                smoothing = value;
                SendFloatMessage(AutoPanSetSmoothingMessage, smoothing);
            }
        }

        public override bool Check(Connection connection)
        {
            // The && chain stops at the first mismatch, so later values are not compared once one
            // differs. Each route check passes the leg index twice alongside the stored route.
            return CheckSIntIntInt(connection, AutoPanInputRouteCheck, "Auto Pan inputRouteL", 0, 0, inputRoutes[0]) &&
                   CheckSIntIntInt(connection, AutoPanInputRouteCheck, "Auto Pan inputRouteR", 1, 1, inputRoutes[1]) &&
                   CheckBool(connection, AutoPanUsedCheck, "Auto Pan used", m_used) &&
                   CheckBool(connection, AutoPanInStateCheck, "Auto Pan inState", inState) &&
                   CheckFloat(connection, AutoPanSetOffsetCheck, "Auto Pan offset", offset) &&
                   CheckFloat(connection, AutoPanSetWidthCheck, "Auto Pan width", width) &&
                   CheckFloat(connection, AutoPanSetFrequencyCheck, "Auto Pan frequency", frequency) &&
                   CheckUInt(connection, AutoPanSetShapeCheck, "Auto Pan shape", (uint)shape) &&
                   CheckInt(connection, AutoPanSetStepsCheck, "Auto Pan steps", steps) &&
                   CheckFloat(connection, AutoPanSetSmoothingCheck, "Auto Pan smoothing", smoothing);
        }
    }
}
