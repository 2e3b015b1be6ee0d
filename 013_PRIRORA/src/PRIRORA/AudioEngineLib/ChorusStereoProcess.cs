using System;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// Class for ChorusStereo processing: 
	/// </summary>
	public sealed class ChorusStereoProcess : StereoProcessBlock, IInOutProcess
	{
		#region - Constructor -

		public ChorusStereoProcess(ISendsToConnections connections, int chorusNum)
			: base(connections, chorusNum, 2206, FixedRoutes.CHORUS_STEREO_START_SLOT)
		{
			Init();
		}

		/// <summary>
		/// Unlike the guitar and band-split types, InState defaults to true here, so the chorus is
		/// not gated from the start.
		/// </summary>
		public override void Init()
		{
			m_inputRoute[0] = FixedRoutes.SILENCE;
			m_inputRoute[1] = FixedRoutes.SILENCE;

            m_inState = true;					// send-side InState variable, don't gate chorus

            m_mix = 0.0;							// Mix = 0% wet
			m_lfoDelta = 0.0;
			m_lfoDepth = 0.0;
			m_width = 0.0;
			m_wetVol = 0.0;
			// A new double array starts as four zeros, and SetVoiceVol only accepts exactly four
			// entries.
			m_voiceVol = new double[4];
        }

		/// <summary>
		/// In this layout the input routes come before the used and inState flags, which differs
		/// from the guitar and band-split blocks; the engine's parser for this type depends on that
		/// order.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage message = TxMessage.Allocate(2200, 128);
				message.AddInt(Num);
				message.AddInt(m_inputRoute[0]);
				message.AddInt(m_inputRoute[1]);
				message.AddBool(m_used);
				message.AddBool(m_inState);
				message.AddDouble(m_mix);
				message.AddFloat((float)m_lfoDelta);
				message.AddDouble(m_lfoDepth);
				message.AddDouble(m_width);
				message.AddDouble(m_wetVol);
				message.AddDouble(m_voiceVol[0]);
				message.AddDouble(m_voiceVol[1]);
				message.AddDouble(m_voiceVol[2]);
				message.AddDouble(m_voiceVol[3]);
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
                    SendBoolMessage(2204, m_inState);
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
					SendDoubleMessage(2208, m_mix);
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
					SendFloatMessage(2210, (float)m_lfoDelta);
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
					SendDoubleMessage(2212, m_lfoDepth);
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
					SendDoubleMessage(2214, m_width);
				}
			}
		}

		public double WetVol
		{
			set
			{
				lock (m_lock)
				{
					m_wetVol = value;
					SendDoubleMessage(2216, m_wetVol);
				}
			}
		}

		/// <summary>
		/// The array is stored by reference. The wrong length is logged together with the length
		/// received, and the call is otherwise ignored.
		/// </summary>
		public void SetVoiceVol(double[] val)
		{
			lock (m_lock)
			{
				if (val.Length == 4)
				{
					m_voiceVol = val;
					SendDoubleArrayMessage(2218, m_voiceVol);
				}
				else
					Console.WriteLine("ChorusStereoProcess.SetVoiceVol(): ERROR: Invalid array size {0}", val.Length);
            }
		}

		#endregion

		public override bool Check(Connection connection)
		{
			return CheckSIntIntInt(connection, 2207, "stereo chorus inputL", 0, 0, m_inputRoute[0])
			&& CheckSIntIntInt(connection, 2207, "stereo chorus inputR", 1, 1, m_inputRoute[1])
            && CheckBool(connection, 2203, "stereo chorus used", m_used)
			&& CheckBool(connection, 2205, "stereo chorus inState", m_inState)
			&& CheckDouble(connection, 2209, "stereo chorus mix", m_mix)
			&& CheckFloat(connection, 2211, "stereo chorus lfoDelta", (float)m_lfoDelta)
			&& CheckDouble(connection, 2213, "stereo chorus lfoDepth", m_lfoDepth)
			&& CheckDouble(connection, 2215, "stereo chorus width", m_width)
			&& CheckDouble(connection, 2217, "stereo chorus wetVol", m_wetVol)
            && CheckDoubleArray(connection, 2219, "stereo chorus voiceVol", m_voiceVol);
		}

		#region - Private fields -

		private bool m_inState;
		private double m_mix;
		private double m_lfoDelta;
		private double m_lfoDepth;
		private double m_width;
		private double m_wetVol;
		private double[] m_voiceVol;
		#endregion
	}
}
