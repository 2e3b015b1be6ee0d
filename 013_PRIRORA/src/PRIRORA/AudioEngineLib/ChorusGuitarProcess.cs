using System;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// Class for ChorusGuitar processing: 
	/// </summary>
	public sealed class ChorusGuitarProcess : StereoProcessBlock, IInOutProcess
	{
		#region - Constructor -

		public ChorusGuitarProcess(ISendsToConnections connections, int chorusGuitarNum)
			: base(connections, chorusGuitarNum, 2106, FixedRoutes.CHORUS_GUITAR_START_SLOT)
		{
			Init();
		}

		/// <summary>
		/// The three tap arrays must stay at five entries each and the FM delta array at three,
		/// because ResendMessages reads fixed indices.
		/// </summary>
		public override void Init()
		{
			m_inputRoute[0] = FixedRoutes.SILENCE;
			m_inputRoute[1] = FixedRoutes.SILENCE;

            m_inState = false;					// send-side InState variable

            m_mix = 0.0;							// Mix = 0% wet
			m_lfoDelta = 0.0;
			m_lfoFMDelta = new double[3] { 0, 0, 0 };
			m_lfoDepth = 0;
			m_tapsLow = new double[5] { 0, 0, 0, 0, 0 };
			m_tapsMid = new double[5] { 0, 0, 0, 0, 0 };
			m_tapsHigh = new double[5] { 0, 0, 0, 0, 0 };
			m_width = 0.0;
			m_bassGain = 0.0;
			m_coeffHP = 0.0;
        }

		/// <summary>
		/// The field order is the wire layout: mix, depth, width and bass gain go as doubles, and
		/// every LFO, tap and HP value goes as float. The same type choices must be kept in Check,
		/// or an exact comparison can fail.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage message = TxMessage.Allocate(2100, 128);
				message.AddInt(Num);
				message.AddBool(m_used);
				message.AddBool(m_inState);
				message.AddInt(m_inputRoute[0]);
				message.AddInt(m_inputRoute[1]);
				message.AddDouble(m_mix);
				message.AddFloat((float)m_lfoDelta);
				message.AddFloat((float)m_lfoFMDelta[0]);
				message.AddFloat((float)m_lfoFMDelta[1]);
				message.AddFloat((float)m_lfoFMDelta[2]);
				message.AddDouble(m_lfoDepth);
				message.AddFloat((float)m_tapsLow[0]);
				message.AddFloat((float)m_tapsLow[1]);
				message.AddFloat((float)m_tapsLow[2]);
				message.AddFloat((float)m_tapsLow[3]);
				message.AddFloat((float)m_tapsLow[4]);
				message.AddFloat((float)m_tapsMid[0]);
				message.AddFloat((float)m_tapsMid[1]);
				message.AddFloat((float)m_tapsMid[2]);
				message.AddFloat((float)m_tapsMid[3]);
				message.AddFloat((float)m_tapsMid[4]);
				message.AddFloat((float)m_tapsHigh[0]);
				message.AddFloat((float)m_tapsHigh[1]);
				message.AddFloat((float)m_tapsHigh[2]);
				message.AddFloat((float)m_tapsHigh[3]);
				message.AddFloat((float)m_tapsHigh[4]);
				message.AddDouble(m_width);
				message.AddDouble(m_bassGain);
				message.AddFloat((float)m_coeffHP);
				connectionsForResend.SendMessage(message, false);
			}
		}


		#endregion

		#region - Public properties -

		public bool InState
		{
			set
			{
				lock (m_lock)
				{
                    m_inState = value;
                    SendBoolMessage(2104, m_inState);
				}
			}
		}

		public double Mix
		{
			set
			{
				lock (m_lock)
				{
					m_mix = value;
					SendDoubleMessage(2108, m_mix);
				}
			}
		}

		public double LfoDelta
		{
			set
			{
				lock (m_lock)
				{
					m_lfoDelta = value;
					SendFloatMessage(2110, (float)m_lfoDelta);
				}
			}
		}

		public double LfoDepth
		{
			set
			{
				lock (m_lock)
				{
					m_lfoDepth = value;
					SendDoubleMessage(2114, m_lfoDepth);
				}
			}
		}

		public double Width
		{
			set
			{
				lock (m_lock)
				{
					m_width = value;
					SendDoubleMessage(2122, m_width);
				}
			}
		}

		public double BassGain
		{
			set
			{
				lock (m_lock)
				{
					m_bassGain = value;
					SendDoubleMessage(2124, m_bassGain);
				}
			}
		}

		public double CoeffHP
		{
			set
			{
				lock (m_lock)
				{
					m_coeffHP = value;
					SendFloatMessage(2126, (float)m_coeffHP);
				}
			}
		}

		/// <summary>
		/// The caller's array is stored by reference, not copied, so a later change by the caller
		/// alters the stored state without sending anything. The wrong length is logged and
		/// ignored, and a null array throws.
		/// </summary>
		public void SetLfoFMDelta(double[] lfoFMDelta)
		{
			lock (m_lock)
			{
				if (lfoFMDelta.Length == 3)
				{
					m_lfoFMDelta = lfoFMDelta;
					// The array is narrowed to floats here to match the float layout used by
					// ResendMessages and Check.
					SendFloatArrayMessage(2112, Array.ConvertAll(m_lfoFMDelta, x => (float)x));
				}
				else
					Console.WriteLine("ChorusGuitarProcess.SetLfoFMDelta(): ERROR: Invalid array size");
			}
		}

		/// <summary>
		/// Exactly five taps are expected; any other length leaves both the stored taps and the
		/// engine unchanged.
		/// </summary>
		public void SetTapsLow(double[] tapsLow)
		{
			lock (m_lock)
			{
				if (tapsLow.Length == 5)
				{
					m_tapsLow = tapsLow;
					SendFloatArrayMessage(2116, Array.ConvertAll(m_tapsLow, x => (float)x));
				}
				else
					Console.WriteLine("ChorusGuitarProcess.SetTapsLow(): ERROR: Invalid array size");
			}
		}

		public void SetTapsMid(double[] tapsMid)
		{
			lock (m_lock)
			{
				if (tapsMid.Length == 5)
				{
					m_tapsMid = tapsMid;
					SendFloatArrayMessage(2118, Array.ConvertAll(m_tapsMid, x => (float)x));
				}
				else
					Console.WriteLine("ChorusGuitarProcess.SetTapsMid(): ERROR: Invalid array size");
			}
		}

		public void SetTapsHigh(double[] tapsHigh)
		{
			lock (m_lock)
			{
				if (tapsHigh.Length == 5)
				{
					m_tapsHigh = tapsHigh;
					SendFloatArrayMessage(2120, Array.ConvertAll(m_tapsHigh, x => (float)x));
				}
				else
					Console.WriteLine("ChorusGuitarProcess.SetTapsHigh(): ERROR: Invalid array size");
			}
		}

		#endregion

		/// <summary>
		/// This check has no entry for the used flag per tap band, but it does cover used and
		/// inState. Every array is narrowed to float before comparing so that rounding matches what
		/// was sent.
		/// </summary>
		public override bool Check(Connection connection)
		{
			return CheckSIntIntInt(connection, 2107, "guitar chorus inputL", 0, 0, m_inputRoute[0])
			&& CheckSIntIntInt(connection, 2107, "guitar chorus inputR", 1, 1, m_inputRoute[1])
            && CheckBool(connection, 2103, "guitar chorus used", m_used)
			&& CheckBool(connection, 2105, "guitar chorus inState", m_inState)
			&& CheckDouble(connection, 2109, "guitar chorus mix", m_mix)
			&& CheckFloat(connection, 2111, "guitar chorus lfoDelta", (float)m_lfoDelta)
			&& CheckDouble(connection, 2115, "guitar chorus lfoDepth", m_lfoDepth)
			&& CheckDouble(connection, 2123, "guitar chorus width", m_width)
			&& CheckDouble(connection, 2125, "guitar chorus bassGain", m_bassGain)
			&& CheckFloat(connection, 2127, "guitar chorus coeffHP", (float)m_coeffHP)
			&& CheckFloatArray(connection, 2113, "guitar chorus LFOFMDelta", Array.ConvertAll(m_lfoFMDelta, x => (float)x))
			&& CheckFloatArray(connection, 2117, "guitar chorus tapsLow", Array.ConvertAll(m_tapsLow, x => (float)x))
			&& CheckFloatArray(connection, 2119, "guitar chorus tapsMid", Array.ConvertAll(m_tapsMid, x => (float)x))
			&& CheckFloatArray(connection, 2121, "guitar chorus tapsHigh", Array.ConvertAll(m_tapsHigh, x => (float)x));
		}

		#region - Private fields -

		private bool m_inState;
		private double m_mix;
		private double m_lfoDelta;
		private double[] m_lfoFMDelta;
		private double m_lfoDepth;
		private double[] m_tapsLow;
		private double[] m_tapsMid;
		private double[] m_tapsHigh;
		private double m_width;
		private double m_bassGain;
		private double m_coeffHP;
		#endregion
	}
}
