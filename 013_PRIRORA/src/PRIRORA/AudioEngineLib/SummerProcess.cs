/*
 * Holds the settings of one summer block, an in/out flag and two input routes, sending each change
 * to the connections and comparing them back in Check. It derives from ProcessBlock rather than
 * MeteredProcessBlock, so it carries no meter IDs. Its two outputs map to separate main and solo
 * slot ranges.
 */
using PRIRORA.NetworkTypes;
using static PRIRORA.AudioEngineLib.SummerTxMessageHandler;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// Represents a ProcessBlock for a Summer module
	/// </summary>
	public sealed class SummerProcess : ProcessBlock, IInOutProcess
	{
		public const int SoloOutputIndex = 1;
		#region Fields
		private bool inState;
		private readonly int[] inputRoute = new int[2];
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Constructs the instance
		/// </summary>
		/// <param name="connections">The connections</param>
		public SummerProcess(ISendsToConnections connections, int blockNum) : 
            base(connections, blockNum)
		{
			Init();
		}
		#endregion Constructors

		#region Properties
		public override int NumInputs
		{
			get { return 2; }
		}
		public override int NumOutputs
		{
			get { return 2; } // main and solo channels
		}
		#endregion Properties

		#region Methods
		public override void Init()
		{
			inState = false;
			inputRoute[0] = FixedRoutes.SILENCE;
			inputRoute[1] = FixedRoutes.SILENCE;
		}
	
		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
                TxMessage msg = TxMessage.Allocate(TxMessageID.STATE, 128);
                msg.AddUInt((uint)Num);
                msg.AddBool(m_used);
				msg.AddBool(inState);
				// Both routes go as one int array, index 0 then index 1.
				msg.AddIntArray(inputRoute);
                connectionsForResend.SendMessage(msg, false);
			}
		}

		public bool InState
		{
            // Read without the lock, while the setter locks across both the store and the send.
            get => inState;
			set
			{
				lock (m_lock)
				{
                    inState = value;
					SendBoolMessage(TxMessageID.IN_STATE, inState);
				}
			}
		}

		/// <summary>
		/// Only 0 and 1 are valid here; any other index throws before a message is sent.
		/// </summary>
		public override void SetInputRoute(int input, int route)
		{
			lock (m_lock)
			{
				inputRoute[input] = route;
				SendIntIntMessage(TxMessageID.INPUT_ROUTE, input, inputRoute[input]);
			}
		}

		public override int GetInputRoute(int input)
		{
			lock (m_lock)
			{
				return inputRoute[input];
			}
		}

		/// <summary>
		/// Output 1 maps into the solo range and any other index into the main range, so block 2's
		/// solo output is SUMMER_SOLO_START_SLOT + 2.
		/// </summary>
		public override int GetOutputSlot(int output)
		{
			return output == SoloOutputIndex ? FixedRoutes.SUMMER_SOLO_START_SLOT + Num :
				FixedRoutes.SUMMER_START_SLOT + Num;
		}

		/// <summary>
		/// Uses the non-short-circuit &amp; so all four checks run even when an earlier one fails.
		/// </summary>
		public override bool Check(Connection connection)
		{
			return CheckBool(connection, 
                    (int)RxMessageID.USED, 
                    "Summer used", 
                    m_used)  
			& CheckBool(connection,
                    (int)RxMessageID.IN_STATE, 
                    "Summer inState", 
                    inState)
			& CheckSIntIntInt(connection, 
                    (int)RxMessageID.INPUT_ROUTE, 
                    "Summer main inputRoute",
				    0, 
                    0, 
                    inputRoute[0])
			& CheckSIntIntInt(connection, 
                    (int)RxMessageID.INPUT_ROUTE, 
                    "Summer secondary inputRoute",
				    1, 
                    1, 
                    inputRoute[1]);
		}
		#endregion Methods
	}
}
