/*
 * Mirrors one metered VHD block on the DSP, with one input and one output. Settings are cached
 * under m_lock and sent as individual set messages when changed. They are replayed in one INIT
 * message and verified field by field against the DSP through query codes.
 */
namespace PRIRORA.AudioEngineLib {
	public class VhdProcess : MeteredProcessBlock, IInOutProcess {
		public VhdProcess(ISendsToConnections connections, int vhdNum)
			: base(connections, vhdNum, new MeterID(9, vhdNum)) {
			// The input-route code and the output slot base are fixed in the constructor and kept
			// in fields for SetInputRoute and GetOutputSlot.
			setInputRouteMsgCode = (int) MessageCodes.SET_INPUT_ROUTE;
			outputStartSlot	= FixedRoutes.VHD_START_SLOT;
			Init();
		}

		public override void Init() {
			m_inputRoute	= FixedRoutes.SILENCE;
			m_inputState = false;
			m_clip			= false;
			m_effect		= 0.0f;
			m_curve			= 0.0f;
			m_order			= 0.0f;
			m_inputGain		= 0.0f;
			m_outputGain	= 0.0f;
		}

		#region process
		/// <summary>
		/// Payload order is Num, used, input route, input state, clip, then five floats from effect
		/// to output gain. The fields are untagged, so this is the wire order.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend) {
			lock (m_lock) {
				TxMessage txMsg = TxMessage.Allocate((int) MessageCodes.INIT);
				txMsg.AddInt(Num);
				txMsg.AddBool(m_used);
				txMsg.AddInt(m_inputRoute);
				txMsg.AddBool(m_inputState);
				txMsg.AddBool(m_clip);
				txMsg.AddFloat(m_effect);
				txMsg.AddFloat(m_curve);
				txMsg.AddFloat(m_order);
				txMsg.AddFloat(m_inputGain);
				txMsg.AddFloat(m_outputGain);
				connectionsForResend.SendMessage(txMsg, false);
			}
		}
		public override int NumInputs {
			get { return 1; }
		}
		public override int NumOutputs {
			get { return 1; }
		}
		/// <summary>
		/// There is a single input, so the input index is ignored.
		/// </summary>
		public override void SetInputRoute(int input, int route) {
			lock (m_lock) {
				m_inputRoute = route;
				SendIntMessage(setInputRouteMsgCode, m_inputRoute);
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
		/// Ignores the output index. For example, block 2 maps to VHD_START_SLOT + 2.
		/// </summary>
		public override int GetOutputSlot(int output) {
			return outputStartSlot + Num;
		}
		#endregion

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
		public bool Clip {
			set {
				lock (m_lock) {
					m_clip = value;
					SendBoolMessage((int) MessageCodes.SET_CLIP, m_clip);
				}
			}
		}
		public float Effect {
			set {
				lock (m_lock) {
					m_effect = value;
					SendFloatMessage((int) MessageCodes.SET_EFFECT, m_effect);
				}
			}
		}
		public float Curve {
			set {
				lock (m_lock) {
					m_curve = value;
					SendFloatMessage((int) MessageCodes.SET_CURVE, m_curve);
				}
			}
		}
		public float Order {
			set {
				lock (m_lock) {
					m_order = value;
					SendFloatMessage((int) MessageCodes.SET_ORDER, m_order);
				}
			}
		}
		public float InGain {
			set {
				lock (m_lock) {
					m_inputGain = value;
					SendFloatMessage((int) MessageCodes.SET_INGAIN, m_inputGain);
				}
			}
		}
		public float OutGain {
			set {
				lock (m_lock) {
					m_outputGain = value;
					SendFloatMessage((int) MessageCodes.SET_OUTGAIN, m_outputGain);
				}
			}
		}
		#endregion

		#region checking against the Dsp
		/// <summary>
		/// The queries run in sequence, and &amp;&amp; returns false at the first mismatch without
		/// querying the remaining fields.
		/// </summary>
		public override bool Check(Connection connection) {
			return (
				CheckBool( connection, (int) MessageCodes.IS_USED_QUERY, "VHD used", m_used)
				&& CheckInt( connection, (int) MessageCodes.GET_INPUT_ROUTE, "VHD input route", m_inputRoute)
				&& CheckBool( connection, (int) MessageCodes.GET_INPUT_STATE_QUERY, "VHD inState", m_inputState)
				&& CheckBool( connection, (int) MessageCodes.GET_CLIP_QUERY, "VHD clip", m_clip)
				&& CheckFloat(connection, (int) MessageCodes.GET_EFFECT_QUERY, "VHD effect", m_effect)
				&& CheckFloat(connection, (int) MessageCodes.GET_CURVE_QUERY, "VHD curve", m_curve)
				&& CheckFloat(connection, (int) MessageCodes.GET_ORDER_QUERY, "VHD order", m_order)
				&& CheckFloat(connection, (int) MessageCodes.GET_INGAIN_QUERY, "VHD input gain", m_inputGain)
				&& CheckFloat(connection, (int) MessageCodes.GET_OUTGAIN_QUERY, "VHD output gain", m_outputGain)
			);
		}
		#endregion

		#region privates

		private readonly int setInputRouteMsgCode;
		private readonly int outputStartSlot;
		private int m_inputRoute;
		private bool m_inputState;
		private bool m_clip;
		private float m_effect;
		private float m_curve;
		private float m_order;
		private float m_inputGain;
		private float m_outputGain;

		private enum MessageCodes {
			INIT = 3300,
			SET_INPUT_ROUTE = 3306,
			/// <summary>
			/// It has no explicit value, so it takes SET_INPUT_ROUTE + 1, which is 3307.
			/// </summary>
			GET_INPUT_ROUTE,
			IS_USED_QUERY = 3303,
			SET_INPUT_STATE = 3304,
			GET_INPUT_STATE_QUERY = 3305,
			SET_EFFECT = 3310,
			GET_EFFECT_QUERY = 3311,
			SET_CURVE = 3312,
			GET_CURVE_QUERY = 3313,
			SET_ORDER = 3314,
			GET_ORDER_QUERY = 3315,
			SET_INGAIN = 3316,
			GET_INGAIN_QUERY = 3317,
			SET_OUTGAIN = 3318,
			GET_OUTGAIN_QUERY = 3319,
			/// <summary>
			/// Listed last but numbered 3308 and 3309, which places them between the input route
			/// codes and SET_EFFECT.
			/// </summary>
			SET_CLIP = 3308,
			GET_CLIP_QUERY = 3309,
		}

		#endregion
	}
}
