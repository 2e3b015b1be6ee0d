/*
 * Holds the settings of one stereo gated reverb block and passes each change on to its
 * connections. Each write-only property stores its value under m_lock and sends it at once with
 * its own set code. Init is called by the constructor; it restores silent inputs and the defaults
 * without sending anything. ResendMessages packs the block number, used flag, routes and every
 * setting into one init message. Check passes each stored value with its get code to a base Check
 * helper, and the && chain stops at the first helper that returns false.
 */
using System;

using Utils;
using PRIRORA;
using PRIRORA.NetworkTypes;
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib
{
    //**************************************************************************
    // STEREO REVERB GATED PROCESS
    //**************************************************************************
    public sealed class ReverbGatedProcess : StereoProcessBlock, IInOutProcess
    {
        bool m_InState;

		/// <summary>
		/// Kept as a double, unlike the float settings, so SendDoubleMessage and AddDouble carry
		/// it; changing its type means changing both calls and CheckDouble in step.
		/// </summary>
		double m_Mix;

		float m_SizeMul;
		float m_DiffMul;
		float m_CoeffLP;
		float m_GateTime;

		/// <summary>
		/// Always holds five values: Init builds a five-element array and SetTapsGate rejects any
		/// other length. ResendMessages relies on this when it reads indexes 0 to 4 without a
		/// check.
		/// </summary>
		float[] m_TapsGate;

		float m_Threshold;
		double m_DischargeK;

        public ReverbGatedProcess(ISendsToConnections connections, int verbNum)
            : base(connections, verbNum, SubdMessageCodes.REVERB_GATED_INPUT_ROUTE_SET, FixedRoutes.REVERB_GATED_START_SLOT)
        {
            // Sets the defaults without sending any message, so connections only learn them
            // through a later ResendMessages.
            Init();
        }
        
        //**********************************************************************
        // PUBLIC METHODS
        
        public bool InState
        {
            set
            {
                // Storing and sending under one lock means that ResendMessages, which takes the
                // same lock, cannot build its message between these two steps.
                lock (m_lock)
                {
                    m_InState = value;
                    SendBoolMessage(SubdMessageCodes.REVERB_GATED_IN_STATE_SET, m_InState);
                }
            }
        }
        public double Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_Mix = value;
                    SendDoubleMessage(SubdMessageCodes.REVERB_GATED_MIX_SET, m_Mix);
                }
            }
        }
        public float SizeMul
        {
            set
            {
                lock (m_lock)
                {
                    m_SizeMul = value;
                    SendFloatMessage(SubdMessageCodes.REVERB_GATED_SIZE_MUL_SET, m_SizeMul);
                }
            }
        }
        public float DiffMul
        {
            set
            {
                lock (m_lock)
                {
                    m_DiffMul = value;
                    SendFloatMessage(SubdMessageCodes.REVERB_GATED_DIFF_MUL_SET, m_DiffMul);
                }
            }
        }
        public float CoeffLP
        {
            set
            {
                lock (m_lock)
                {
                    m_CoeffLP = value;
                    SendFloatMessage(SubdMessageCodes.REVERB_GATED_COEFF_LP_SET, m_CoeffLP);
                }
            }
        }
        public float GateTime
        {
            set
            {
                lock (m_lock)
                {
                    m_GateTime = value;
                    SendFloatMessage(SubdMessageCodes.REVERB_GATED_GATE_TIME_SET, m_GateTime);
                }
            }
        }
        /// <summary>
        /// Keeps the caller's array reference, not a copy, so later writes into that array change
        /// what ResendMessages sends without any set message going out. A null array throws at
        /// val.Length inside the lock. An array of the wrong length, for example 4, only logs the
        /// size and keeps the previous taps.
        /// </summary>
        public void SetTapsGate(float[] val)
        {
             lock (m_lock)
             {
				 if (val.Length == 5)
				 {
					 m_TapsGate = val;
					 SendFloatArrayMessage(SubdMessageCodes.REVERB_GATED_TAPS_GATE_SET, m_TapsGate);
				 }
				 else
					 Console.WriteLine("ReverbGatedProcess.SetTapsGate(): ERROR: Invalid array size {0}", val.Length);
            }
        }
        public float Threshold
        {
			set
			{
				lock (m_lock)
				{
					m_Threshold = value;
					SendFloatMessage(SubdMessageCodes.REVERB_GATED_THRESHOLD_SET, m_Threshold);
				}

			}
        }
        public double DischargeK
        {
            set
            {
                lock (m_lock)
                {
                    m_DischargeK = value;
                    SendDoubleMessage(SubdMessageCodes.REVERB_GATED_DISCHARGE_K_SET, m_DischargeK);
                }
            }
        }

        /// <summary>
        /// Resets both input routes to silence and every setting to its default, and sends nothing.
        /// It does not touch m_used and takes no lock itself.
        /// </summary>
        public override void Init()
        {
            m_inputRoute[(int)LinkChannels.LEFT] = FixedRoutes.SILENCE;
            m_inputRoute[(int)LinkChannels.RIGHT] = FixedRoutes.SILENCE;
			m_InState = false;
			m_Mix = 0.3;						// default gated reverb mix
			m_SizeMul = 0.8f;						// default size multiplier
			m_DiffMul = 0.8f;						// default diffusion multiplier
			m_CoeffLP = 0.469992f;						// default coeffLP
			m_GateTime = 120.0f;						// default gateTime
			m_TapsGate = new float[] {0, 0, 0, -1.999778f, 0.999778f};	// default tapsGate			
			m_Threshold = 0.031623f;					// default threshold
			m_DischargeK = 0.9996;					// default dischargeK
        }

		// ResendMessages():
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
			// Writes 17 values in this order: block number, used flag, left route, right route,
			// then the 13 settings, with the five taps written one at a time. Every value is read
			// inside the same lock the setters use, so the message is a single consistent
			// snapshot.
			lock (m_lock)
			{
				// !!! update if you change number of params sent in messages
				TxMessage theMessage = TxMessage.Allocate(SubdMessageCodes.REVERB_GATED_INIT, 128);
				theMessage.AddInt(Num);
				theMessage.AddBool(m_used);
				theMessage.AddInt(m_inputRoute[(int)LinkChannels.LEFT]);
				theMessage.AddInt(m_inputRoute[(int)LinkChannels.RIGHT]);

				theMessage.AddBool(m_InState);
				theMessage.AddDouble(m_Mix);
				theMessage.AddFloat(m_SizeMul);
				theMessage.AddFloat(m_DiffMul);
				theMessage.AddFloat(m_CoeffLP);
				theMessage.AddFloat(m_GateTime);
				theMessage.AddFloat(m_TapsGate[0]);
				theMessage.AddFloat(m_TapsGate[1]);
				theMessage.AddFloat(m_TapsGate[2]);
				theMessage.AddFloat(m_TapsGate[3]);
				theMessage.AddFloat(m_TapsGate[4]);
				theMessage.AddFloat(m_Threshold);
				theMessage.AddDouble(m_DischargeK);
				
				// The whole block goes out as one message through the connections passed in, not
				// through the ones given to the constructor.
				connectionsForResend.SendMessage(theMessage, false);
			}
        }

		/// <summary>
		/// The input routes are checked first, both under the same route get code with the channel
		/// index passed twice. Because &amp;&amp; short-circuits, a failure early in the chain
		/// means the later parameters are never queried.
		/// </summary>
		public override bool Check(Connection connection)
		{
			return  CheckSIntIntInt(connection, SubdMessageCodes.REVERB_GATED_INPUT_ROUTE_GET, "Gated Reverb inputL", (int)LinkChannels.LEFT, (int)LinkChannels.LEFT, m_inputRoute[(int)LinkChannels.LEFT]) &&
                    CheckSIntIntInt(connection, SubdMessageCodes.REVERB_GATED_INPUT_ROUTE_GET, "Gated Reverb inputR", (int)LinkChannels.RIGHT, (int)LinkChannels.RIGHT, m_inputRoute[(int)LinkChannels.RIGHT]) &&
                    CheckBool(connection, SubdMessageCodes.REVERB_GATED_USED_GET, "Gated Reverb used", m_used) && 
					CheckBool(connection, SubdMessageCodes.REVERB_GATED_IN_STATE_GET, "Gated Reverb inState", m_InState) &&
		            CheckDouble(connection, SubdMessageCodes.REVERB_GATED_MIX_GET, "Gated Reverb mix", m_Mix) &&
                    CheckFloat(connection, SubdMessageCodes.REVERB_GATED_SIZE_MUL_GET, "Gated Reverb sizeMul", m_SizeMul) &&
		            CheckFloat(connection, SubdMessageCodes.REVERB_GATED_DIFF_MUL_GET, "Gated Reverb diffMul", m_DiffMul) &&
		            CheckFloat(connection, SubdMessageCodes.REVERB_GATED_COEFF_LP_GET, "Gated Reverb coeffLP", m_CoeffLP) &&
		            CheckFloat(connection, SubdMessageCodes.REVERB_GATED_GATE_TIME_GET, "Gated Reverb gateTime", m_GateTime) &&
					CheckFloatArray(connection, SubdMessageCodes.REVERB_GATED_TAPS_GATE_GET, "Gated Reverb tapsGate", m_TapsGate) &&
		            CheckFloat(connection, SubdMessageCodes.REVERB_GATED_THRESHOLD_GET, "Gated Reverb threshold", m_Threshold) &&
		            CheckDouble(connection, SubdMessageCodes.REVERB_GATED_DISCHARGE_K_GET, "Gated Reverb dischargeK", m_DischargeK);

		}
    }
}
