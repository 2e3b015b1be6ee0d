/*
 * Abstract delay block whose DSP message codes are all supplied by the derived class, so the same
 * logic runs against whatever code set a subclass passes in. Each write-only property updates a
 * cached value under m_lock and sends it with the matching Set code. ResendMessages replays the
 * whole cache in one message, and Check queries the DSP with the Get codes and compares the
 * replies against the cache.
 */
namespace PRIRORA.AudioEngineLib {
	abstract public class SimpleDelayProcess : MonoProcessBlock, IInOutProcess {
		/// <summary>
		/// inputRouteMsgCodes.Set is also passed to the base constructor.
		/// </summary>
		protected SimpleDelayProcess(ISendsToConnections connections, int delayNum, int outputStartSlot, int initMsgCode, GetSetMessageCodes usedMsgCodes,
			GetSetMessageCodes inStateMsgCodes, GetSetMessageCodes inputRouteMsgCodes, GetSetMessageCodes mixMsgCodes, GetSetMessageCodes delayTimeMsgCodes,
			GetSetMessageCodes feedbackMsgCodes, GetSetMessageCodes coeffLpMsgCodes, GetSetMessageCodes coeffHpMsgCodes, GetSetMessageCodes lfoDeltaMsgCodes,
			GetSetMessageCodes lfoDepthMsgCodes, GetSetMessageCodes dezipCoeffMsgCodes)
			: base(connections, delayNum, inputRouteMsgCodes.Set, outputStartSlot) {
			this.initMessageCode	= initMsgCode;
			this.usedMessageCodes	= usedMsgCodes;
			this.inStateMessageCodes= inStateMsgCodes;
			this.inputRouteMessageCodes = inputRouteMsgCodes;
			this.mixMessageCodes	= mixMsgCodes;
			this.delayTimeMessageCodes = delayTimeMsgCodes;
			this.feedbackMessageCodes = feedbackMsgCodes;
			this.coeffLpMessageCodes = coeffLpMsgCodes;
			this.coeffHpMessageCodes = coeffHpMsgCodes;
			this.lfoDeltaMessageCodes = lfoDeltaMsgCodes;
			this.lfoDepthMessageCodes = lfoDepthMsgCodes;
			this.dezipCoeffMessageCodes = dezipCoeffMsgCodes;
			Init();
		}

		/// <summary>
		/// Because it is sealed, the constructor's call always runs this body. It resets only the
		/// cache; nothing is sent to the DSP here.
		/// </summary>
		public sealed override void Init() {
			m_inputRoute = FixedRoutes.SILENCE;
			m_inputState = false;
			m_mix = 0.0;
			m_delayTime = 44100.0;
			m_feedback = 0.0;
			m_coeffLp = 1.0;
			m_coeffHp = 0.0;
			m_lfoDelta = 0.0;
			m_lfoDepth = 0.0;
			m_dezipCoeff = 0.0;
		}

		#region process back to defaults

		#region back to defaults properties

		/// <summary>
		/// The cache update and its message happen inside the lock that ResendMessages also takes,
		/// so a resend cannot fall between the two.
		/// </summary>
		public bool InState {
			set {
				lock (m_lock) {
					m_inputState = value;
					SendBoolMessage(inStateMessageCodes.Set, m_inputState);
				}
			}
		}

		#endregion
		#endregion

		#region process properties

		/// <summary>
		/// Doubles are cached at full precision but sent narrowed to float, and Check compares in
		/// float as well.
		/// </summary>
		public double Mix {
			set {
				lock (m_lock) {
					m_mix = value;
					SendFloatMessage(mixMessageCodes.Set, (float) m_mix);
				}
			}
		}

		public double DelayTime {
			set {
				lock (m_lock) {
					m_delayTime = value;
					SendFloatMessage(delayTimeMessageCodes.Set, (float) m_delayTime);
				}
			}
		}

		public double Feedback {
			set {
				lock (m_lock) {
					m_feedback = value;
					SendFloatMessage(feedbackMessageCodes.Set, (float) m_feedback);
				}
			}
		}

		public double CoeffLp {
			set {
				lock (m_lock) {
					m_coeffLp = value;
					SendFloatMessage(coeffLpMessageCodes.Set, (float) m_coeffLp);
				}
			}
		}

		public double CoeffHp {
			set {
				lock (m_lock) {
					m_coeffHp = value;
					SendFloatMessage(coeffHpMessageCodes.Set, (float) m_coeffHp);
				}
			}
		}

		public double LfoDelta {
			set {
				lock (m_lock) {
					m_lfoDelta = value;
					SendFloatMessage(lfoDeltaMessageCodes.Set, (float) m_lfoDelta);
				}
			}
		}

		public double LfoDepth {
			set {
				lock (m_lock) {
					m_lfoDepth = value;
					SendFloatMessage(lfoDepthMessageCodes.Set, (float) m_lfoDepth);
				}
			}
		}

		public double DezipCoeff {
			set {
				lock (m_lock) {
					m_dezipCoeff = value;
					SendFloatMessage(dezipCoeffMessageCodes.Set, (float) m_dezipCoeff);
				}
			}
		}
		#endregion

		/// <summary>
		/// Payload order is block number, input route, used flag, input state, then eight floats
		/// from mix to dezip coefficient. The fields carry no tags, so this order is the wire
		/// order.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend) {
			lock (m_lock) {
				TxMessage txMsg = TxMessage.Allocate(initMessageCode);
				txMsg.AddInt(Num);
				txMsg.AddInt(m_inputRoute);
				txMsg.AddBool(m_used);
				txMsg.AddBool(m_inputState);
				txMsg.AddFloat(	(float) m_mix);
				txMsg.AddFloat(	(float) m_delayTime);
				txMsg.AddFloat(	(float) m_feedback);
				txMsg.AddFloat(	(float) m_coeffLp);
				txMsg.AddFloat(	(float) m_coeffHp);
				txMsg.AddFloat(	(float) m_lfoDelta);
				txMsg.AddFloat(	(float) m_lfoDepth);
				txMsg.AddFloat(	(float) m_dezipCoeff);
				connectionsForResend.SendMessage(txMsg, false);
			}
		}

		#region checking against the Dsp
		/// <summary>
		/// The queries run in sequence, and &amp;&amp; stops at the first mismatch, so later fields
		/// are not queried once one differs.
		/// </summary>
		public override bool Check(Connection connection) {
			return (
				CheckInt(	connection, inputRouteMessageCodes.Get, "simple delay inputRoute", m_inputRoute) 
				&& CheckBool(  connection, usedMessageCodes.Get, "simple delay used", m_used) 
				&& CheckBool(  connection, inStateMessageCodes.Get, "simple delay inState", m_inputState)
				&& CheckFloat( connection, mixMessageCodes.Get, "simple delay mix", (float) m_mix)
				&& CheckFloat( connection, delayTimeMessageCodes.Get, "simple delay delayTime", (float) m_delayTime)
				&& CheckFloat( connection, feedbackMessageCodes.Get, "simple delay feedback", (float) m_feedback)
				&& CheckFloat( connection, coeffLpMessageCodes.Get, "simple delay coeffLP", (float) m_coeffLp)
				&& CheckFloat( connection, coeffHpMessageCodes.Get, "simple delay coeffHP", (float) m_coeffHp)
				&& CheckFloat( connection, dezipCoeffMessageCodes.Get, "simple delay dezipCoeff", (float) m_dezipCoeff)
			);
		}
		#endregion


		#region privates

		/// <summary>
		/// Supplied per subclass and used only as the code of the whole-state resend message.
		/// </summary>
		private readonly int initMessageCode;
		private readonly GetSetMessageCodes usedMessageCodes;
		private readonly GetSetMessageCodes inStateMessageCodes;
		private readonly GetSetMessageCodes inputRouteMessageCodes;
		private readonly GetSetMessageCodes mixMessageCodes;
		private readonly GetSetMessageCodes delayTimeMessageCodes;
		private readonly GetSetMessageCodes feedbackMessageCodes;
		private readonly GetSetMessageCodes coeffLpMessageCodes;
		private readonly GetSetMessageCodes coeffHpMessageCodes;
		private readonly GetSetMessageCodes lfoDeltaMessageCodes;
		private readonly GetSetMessageCodes lfoDepthMessageCodes;
		private readonly GetSetMessageCodes dezipCoeffMessageCodes;

		private bool	m_inputState;
		private double	m_mix;
		private double	m_delayTime;
		private double	m_feedback;
		private double	m_coeffLp;
		private double	m_coeffHp;
		private double	m_lfoDelta;
		private double	m_lfoDepth;
		private double	m_dezipCoeff;
		#endregion

		/// <summary>
		/// Pairs the query code used by Check with the code sent when a value changes.
		/// </summary>
		protected struct GetSetMessageCodes {
			public GetSetMessageCodes(int get, int set) {
				Get = get;
				Set = set;
			}
			public int Get;
			public int Set;
		}
	}
}
