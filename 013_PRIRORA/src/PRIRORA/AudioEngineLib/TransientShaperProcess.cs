/*
 * Mirrors one transient shaper block on the DSP, with one input and two outputs. Settings are
 * cached locally and sent as individual set messages when they change. The full cache is replayed
 * in a single INIT message, and Check verifies it field by field against the DSP's query replies.
 * All codes come from the private MessageCodes enum.
 */
namespace PRIRORA.AudioEngineLib {
	public class TransientShaperProcess : ProcessBlock, IInOutProcess, ISampleRateAwareProcess {
		/// <summary>
		/// The rate the cache holds from Init until one is set through ISampleRateAwareProcess.
		/// ResendMessages and Check use this value until then.
		/// </summary>
		public const double INIT_SAMPLE_RATE = 99999.0;

		public TransientShaperProcess(ISendsToConnections connections, int shaperNum)
			: base(connections, shaperNum) {
			Init();
		}

		public override void Init() {
			m_inputRoute = FixedRoutes.SILENCE;
			m_inputState = false;
			m_sampleRate = INIT_SAMPLE_RATE;
			m_gain = 0.0f;
			m_amount = 0.0f;
			m_speed = 0.0f;
			m_invert = false;
			m_outGain = 1.0f;
		}

		/// <summary>
		/// Payload order is Num, used, input state, input route, sample rate, gain, amount, speed,
		/// invert, output gain. This differs from the other blocks, and because the fields are
		/// untagged, it is the wire order.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend) {
			lock (m_lock) {
				TxMessage txMsg = TxMessage.Allocate((int) MessageCodes.INIT);
				txMsg.AddInt(Num);
				txMsg.AddBool(m_used);
				txMsg.AddBool(m_inputState);
				txMsg.AddInt(m_inputRoute);
				txMsg.AddFloat((float) m_sampleRate);
				txMsg.AddFloat(m_gain);
				txMsg.AddFloat(m_amount);
				txMsg.AddFloat(m_speed);
				txMsg.AddBool(m_invert);
				txMsg.AddFloat(m_outGain);

				connectionsForResend.SendMessage(txMsg, false);
			}
		}

		public override int NumInputs {
			get { return 1; }
		}

		public override int NumOutputs {
			get { return 2; }
		}

		/// <summary>
		/// There is a single input, so the input index is ignored.
		/// </summary>
		public override void SetInputRoute(int input, int route) {
			lock (m_lock) {
				m_inputRoute = route;
				SendIntMessage((int) MessageCodes.SET_INPUT_ROUTE, m_inputRoute);
			}
		}

		public override int GetInputRoute(int input) {
			int inputRoute;
			lock (m_lock) {
				inputRoute = m_inputRoute;
			}
			return inputRoute;
		}

		/// <summary>
		/// Output 0 maps into the main slot range and any other index into the solo range, both
		/// offset by Num. For example, Num 3 with output 1 gives TRANSIENT_SHAPER_SOLO_START_SLOT +
		/// 3.
		/// </summary>
		public override int GetOutputSlot(int output) {
			return (output == 0) ? FixedRoutes.TRANSIENT_SHAPER_START_SLOT +
												Num :
				FixedRoutes.TRANSIENT_SHAPER_SOLO_START_SLOT + Num;
		}

		#region back to defaults properties

		public bool InState {
			set {
				lock (m_lock) {
					m_inputState = value;
					SendBoolMessage((int) MessageCodes.SET_INPUT_STATE, m_inputState);
				}
			}
		}

		#endregion

		#region process properties

		/// <summary>
		/// An explicit interface implementation, so it can only be set through an
		/// ISampleRateAwareProcess reference. The value is stored as a double but sent and checked
		/// as a float.
		/// </summary>
		double ISampleRateAwareProcess.SampleRate {
			set {
				lock (m_lock) {
					m_sampleRate = value;
					SendFloatMessage((int) MessageCodes.SET_SAMPLERATE, (float) m_sampleRate);
				}
			}
		}

		public float Gain {
			set {
				lock (m_lock) {
					m_gain = value;
					SendFloatMessage((int) MessageCodes.SET_GAIN, m_gain);
				}
			}
		}

		public float Amount {
			set {
				lock (m_lock) {
					m_amount = value;
					SendFloatMessage((int) MessageCodes.SET_AMOUNT, m_amount);
				}
			}
		}

		public float Speed {
			set {
				lock (m_lock) {
					m_speed = value;
					SendFloatMessage((int) MessageCodes.SET_SPEED, m_speed);
				}
			}
		}

		public bool Invert {
			set {
				lock (m_lock) {
					m_invert = value;
					SendBoolMessage((int) MessageCodes.SET_INVERT, m_invert);
				}
			}
		}

		public float OutGain {
			set {
				lock (m_lock) {
					m_outGain = value;
					SendFloatMessage((int) MessageCodes.SET_OUT_GAIN, m_outGain);
				}
			}
		}

		#endregion

		#region checking against the Dsp

		/// <summary>
		/// Stops at the first mismatch. The sample rate comparison uses the float-narrowed cache.
		/// </summary>
		public override bool Check(Connection connection) {
			return (
				CheckBool( connection, (int) MessageCodes.IS_USED_QUERY, "Transient Shaper used", m_used) &&
				CheckInt(  connection, (int) MessageCodes.GET_INPUT_ROUTE, "Transient Shaper input route", m_inputRoute) &&
				CheckBool( connection, (int) MessageCodes.GET_INPUT_STATE_QUERY, "Transient Shaper inState", m_inputState) &&
				CheckFloat(connection, (int) MessageCodes.GET_SAMPLERATE_QUERY, "Transient Shaper sample rate", (float) m_sampleRate) &&
				CheckFloat(connection, (int) MessageCodes.GET_GAIN_QUERY, "Transient Shaper gain", m_gain) &&
				CheckFloat(connection, (int) MessageCodes.GET_AMOUNT_QUERY, "Transient Shaper amount", m_amount) &&
				CheckFloat(connection, (int) MessageCodes.GET_SPEED_QUERY, "Transient Shaper speed", m_speed) &&
				CheckBool( connection, (int) MessageCodes.GET_INVERT_QUERY, "Transient Shaper invert", m_invert) &&
				CheckFloat(connection, (int) MessageCodes.GET_OUT_GAIN_QUERY, "Transient Shaper output gain", m_outGain)
			);
		}

		#endregion

		#region privates

		private int m_inputRoute;
		private bool m_inputState;
		private double m_sampleRate;
		private float m_gain;
		private float m_amount;
		private float m_speed;
		private bool m_invert;
		private float m_outGain;

		private enum MessageCodes {
			INIT = 3400,
			SET_INPUT_ROUTE = 3406,
			/// <summary>
			/// It has no explicit value, so it takes SET_INPUT_ROUTE + 1, which is 3407.
			/// </summary>
			GET_INPUT_ROUTE,
			IS_USED_QUERY = 3403,
			SET_INPUT_STATE = 3404,
			GET_INPUT_STATE_QUERY = 3405,
			SET_SAMPLERATE = 3416,
			GET_SAMPLERATE_QUERY = 3417,
			SET_GAIN = 3408,
			GET_GAIN_QUERY = 3409,
			SET_AMOUNT = 3410,
			GET_AMOUNT_QUERY = 3411,
			SET_SPEED = 3412,
			GET_SPEED_QUERY = 3413,
			SET_INVERT = 3414,
			GET_INVERT_QUERY = 3415,
			SET_OUT_GAIN = 3418,
			GET_OUT_GAIN_QUERY = 3419,
		}

		#endregion
	}
}
