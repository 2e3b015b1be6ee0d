using System;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// Class for ChorusVocal processing: 
	/// </summary>
	public sealed class ChorusVocalProcess : StereoProcessBlock, IInOutProcess
	{
		#region - Constructor -

		public ChorusVocalProcess(ISendsToConnections connections, int chorusVocalNum)
			: base(connections, chorusVocalNum, 2006, FixedRoutes.CHORUS_VOCAL_START_SLOT)
		{
			Init();
		}

		/// <summary>
		/// Defaults are written as float literals, but the fields are doubles; every value is sent
		/// as a float.
		/// </summary>
		public override void Init()
		{
			m_inputRoute[0] = FixedRoutes.SILENCE;
			m_inputRoute[1] = FixedRoutes.SILENCE;

            m_inState = true;					// send-side InState variable, don't gate chorus

			m_mix = 0.0f;						// Mix = 0% wet
			m_lfoDelta = 0.0f;
			m_lfoDepth = 0.0f;
			m_width = 0.0f;
			m_wetVol = 0.0f;
			m_voiceVol = new double[4];
        }

		/// <summary>
		/// Every numeric field goes as a float, unlike the stereo chorus which sends doubles, so
		/// Check also compares floats.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				TxMessage message = TxMessage.Allocate(2000, 128);
				message.AddInt(Num);
				message.AddInt(m_inputRoute[0]);
				message.AddInt(m_inputRoute[1]);
				message.AddBool(m_used);
				message.AddBool(m_inState);
				message.AddFloat((float)m_mix);
				message.AddFloat((float)m_lfoDelta);
				message.AddFloat((float)m_lfoDepth);
				message.AddFloat((float)m_width);
				message.AddFloat((float)m_wetVol);
				message.AddFloat((float)m_voiceVol[0]);
				message.AddFloat((float)m_voiceVol[1]);
				message.AddFloat((float)m_voiceVol[2]);
				message.AddFloat((float)m_voiceVol[3]);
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
                    SendBoolMessage(2004, m_inState);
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
					SendFloatMessage(2008, (float)m_mix);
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
					SendFloatMessage(2010, (float)m_lfoDelta);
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
					SendFloatMessage(2012, (float)m_lfoDepth);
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
					SendFloatMessage(2014, (float)m_width);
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
					SendFloatMessage(2016, (float)m_wetVol);
				}
			}
		}

		/// <summary>
		/// The stored array is the caller's own; only an array of four entries is accepted.
		/// </summary>
		public void SetVoiceVol(double[] val)
		{
			lock (m_lock)
			{
				if (val.Length == 4)
				{
					m_voiceVol = val;
					SendChorusVoiceVolMessage();
				}
				else
					Console.WriteLine("ChorusVocalProcess.SetVoiceVol(): ERROR: Invalid array size");
            }
		}
		#endregion

		/// <summary>
		/// This sends the block number followed by four floats. It is called with m_lock held from
		/// SetVoiceVol, so callers must hold the lock.
		/// </summary>
		private void SendChorusVoiceVolMessage()
		{
			TxMessage message = TxMessage.Allocate(2018, 128);
			message.AddInt(Num);
			message.AddFloat((float)m_voiceVol[0]);
			message.AddFloat((float)m_voiceVol[1]);
			message.AddFloat((float)m_voiceVol[2]);
			message.AddFloat((float)m_voiceVol[3]);
			m_connections.SendMessage(message, false);
        }

		/// <summary>
		/// Query 2019 asks for the voice volumes. The reply must carry the same block number and
		/// four floats, each equal to the stored value after narrowing to float.
		/// </summary>
		internal bool CheckVoiceVol(Connection connection)
		{
			TxMessage message = TxMessage.Allocate(2019, 128);
			message.AddInt(Num);
			RxMessage rx = connection.SendMessageWaitReply(message, false);
			// With no response the check fails and no buffer is returned.
			if (rx == null)
				return false;
            int recProcNum = rx.ReadInt();
			float[] recVoiceVol = new float[4];
			for (int i = 0; i < 4; ++i)
				recVoiceVol[i] = rx.ReadFloat();
			// The buffer is returned before the comparison, so only local copies are used after
			// this line.
			RxMessage.Return(rx);
            if (recProcNum != Num || recVoiceVol[0] != (float)m_voiceVol[0] || recVoiceVol[1] != (float)m_voiceVol[1] || recVoiceVol[2] != (float)m_voiceVol[2] || recVoiceVol[3] != (float)m_voiceVol[3])
			{
				Console.WriteLine("FAIL: check vocal chorus voice vol: recNum=" + recProcNum.ToString() + ", Num=" + Num.ToString()
					+ ", recVoiceVol = [" + recVoiceVol[0].ToString() + ", " + recVoiceVol[1].ToString() + ", " + recVoiceVol[2].ToString() + ", " + recVoiceVol[3].ToString()
					+ "], voiceVol = [" + m_voiceVol[0].ToString() + ", " + m_voiceVol[1].ToString() + ", " + m_voiceVol[2].ToString() + ", " + m_voiceVol[3].ToString() + "]");
				return false;
			}
            return true;
        }

		public override bool Check(Connection connection)
		{
			return CheckSIntIntInt(connection, 2007, "vocal chorus inputL", 0, 0, m_inputRoute[0])
			&& CheckSIntIntInt(connection, 2007, "vocal chorus inputR", 1, 1, m_inputRoute[1])
            && CheckBool(connection, 2003, "vocal chorus used", m_used)
			&& CheckBool(connection, 2005, "vocal chorus inState", m_inState)
			&& CheckFloat(connection, 2009, "vocal chorus mix", (float)m_mix)
			&& CheckFloat(connection, 2011, "vocal chorus lfoDelta", (float)m_lfoDelta)
			&& CheckFloat(connection, 2013, "vocal chorus lfoDepth", (float)m_lfoDepth)
			&& CheckFloat(connection, 2015, "vocal chorus width", (float)m_width)
			&& CheckFloat(connection, 2017, "vocal chorus wetVol", (float)m_wetVol)
            && CheckVoiceVol(connection);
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
