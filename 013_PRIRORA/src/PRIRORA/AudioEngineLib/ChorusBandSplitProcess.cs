using System;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// Class for ChorusBandSplit processing: 
	/// </summary>
	public sealed class ChorusBandSplitProcess : StereoProcessBlock, IInOutProcess
	{
		#region - Constructor -

		/// <summary>
		/// Each instance is addressed by its number, which goes first in every message, so two
		/// blocks of this type must not share a number.
		/// </summary>
		public ChorusBandSplitProcess(ISendsToConnections connections, int chorusBandSplitNum)
			: base(connections, chorusBandSplitNum, 2306, FixedRoutes.CHORUS_BANDSPLIT_START_SLOT)
		{
			Init();
		}

		/// <summary>
		/// Sets control-side defaults only; nothing is sent from here, so the engine sees these
		/// values only when ResendMessages runs.
		/// </summary>
		public override void Init()
		{
			m_inputRoute[0] = FixedRoutes.SILENCE;
			m_inputRoute[1] = FixedRoutes.SILENCE;

            m_inState = false;					// send-side InState variable

            m_mix = 0.0;							// Mix = 0% wet
			m_lfoDelta = new double[3] { 0, 0, 0 };
			m_lfoDepth = new double[3] { 0, 0, 0 };
			m_bandMix = 0.0;
        }

		/// <summary>
		/// The field order below is the wire layout of the full-state message and must match the
		/// engine's parser. LFO deltas go as floats while depths and mixes go as doubles.
		/// </summary>
		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				// The 128 passed to Allocate here is the same size every other block uses; this
				// message carries 3 ints, 2 bools, 3 floats and 5 doubles.
				TxMessage message = TxMessage.Allocate(2300, 128);
				message.AddInt(Num);
				message.AddBool(m_used);
				message.AddBool(m_inState);
				message.AddInt(m_inputRoute[0]);
				message.AddInt(m_inputRoute[1]);
				message.AddDouble(m_mix);
				message.AddFloat((float)m_lfoDelta[0]);
				message.AddFloat((float)m_lfoDelta[1]);
				message.AddFloat((float)m_lfoDelta[2]);
				message.AddDouble(m_lfoDepth[0]);
				message.AddDouble(m_lfoDepth[1]);
				message.AddDouble(m_lfoDepth[2]);
				message.AddDouble(m_bandMix);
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
                    SendBoolMessage(2304, m_inState);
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
					SendDoubleMessage(2308, m_mix);
				}
			}
		}

		public double BandMix
		{
			set
			{
				lock (m_lock)
				{
					m_bandMix = value;
					SendDoubleMessage(2314, m_bandMix);
				}
			}
		}

		/// <summary>
		/// Only indices 0 to 2 are valid. An out-of-range index is logged and dropped, so neither
		/// the stored value nor the engine changes.
		/// </summary>
		public void SetLfoDelta(int index, double lfoDelta)
		{
			lock (m_lock)
			{
				if (index < 0 || index > 2)
				{
					Console.WriteLine("ChorusBandSplitProcess.SetLfoDelta(): ERROR: Invalid index");
					return;
				}

				m_lfoDelta[index] = lfoDelta;

				// The value is narrowed to float before sending, so Check compares against the
				// same narrowed value.
				SendIntFloatMessage(2310, index, (float)m_lfoDelta[index]);
			}
		}

		public void SetLfoDepth(int index, double lfoDepth)
		{
			lock (m_lock)
			{
				if (index < 0 || index > 2)
				{
					Console.WriteLine("ChorusBandSplitProcess.SetLfoDepth(): ERROR: Invalid index");
					return;
				}

				m_lfoDepth[index] = lfoDepth;

				SendIntDoubleMessage(2312, index, m_lfoDepth[index]);
			}
		}

		#endregion

		/// <summary>
		/// The checks short-circuit, so the first mismatch stops the rest and only that one is
		/// reported.
		/// </summary>
		public override bool Check(Connection connection)
		{
			return CheckSIntIntInt(connection, 2307, "band split chorus inputL", 0, 0, m_inputRoute[0])
			&& CheckSIntIntInt(connection, 2307, "band split chorus inputR", 1, 1, m_inputRoute[1])
            && CheckBool(connection, 2303, "band split chorus used", m_used)
			&& CheckBool(connection, 2305, "band split chorus inState", m_inState)
			&& CheckDouble(connection, 2309, "band split chorus mix", m_mix)
			&& CheckSIntIntFloat(connection, 2311, "band split chorus LFO delta [0]", 0, 0, (float)m_lfoDelta[0])
			&& CheckSIntIntFloat(connection, 2311, "band split chorus LFO delta [1]", 1, 1, (float)m_lfoDelta[1])
			&& CheckSIntIntFloat(connection, 2311, "band split chorus LFO delta [2]", 2, 2, (float)m_lfoDelta[2])
			&& CheckSIntIntDouble(connection, 2313, "band split chorus LFO depth [0]", 0, 0, (double) m_lfoDepth[0])
			&& CheckSIntIntDouble(connection, 2313, "band split chorus LFO depth [1]", 1, 1, (double) m_lfoDepth[1])
			&& CheckSIntIntDouble(connection, 2313, "band split chorus LFO depth [2]", 2, 2, (double) m_lfoDepth[2])
			&& CheckDouble(connection, 2315, "band split chorus band mix", m_bandMix);
		}

		#region - Private fields -

		private bool m_inState;
		private double m_mix;
		private double[] m_lfoDelta;
		private double[] m_lfoDepth;
		private double m_bandMix;
		#endregion
	}
}
