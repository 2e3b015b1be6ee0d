/*
 * Request object carrying a latency value and a flag for reconfiguring existing flows; both are
 * plain settable fields, and ReconfigureExistingFlows is marshalled as a one-byte boolean.
 */
using System.Runtime.InteropServices;
namespace DanteFacade.Routing
{
	public class NetworkLatencyRequest : global::DanteFacade.RequestWithCallback<global::DanteFacade.Routing.NetworkLatencyRequest>
	{
		uint m_latency;
		bool m_reconfigureExistingFlows;
		public uint Latency
		{
			get
			{
				return m_latency;
			}
			set
			{
				m_latency = value;
			}
		}
		public bool ReconfigureExistingFlows
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_reconfigureExistingFlows;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_reconfigureExistingFlows = value;
			}
		}
	}
}
