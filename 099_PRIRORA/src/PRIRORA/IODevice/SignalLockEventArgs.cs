/*
 * Carries the PortLock status reported for one indexed DSP resource at a redundancy rank, and
 * formats it as the status followed by the base description.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
	public class SignalLockEventArgs:RedundantDspResourceEventArgs
	{
		private readonly PortLock m_status;
		public SignalLockEventArgs(RedundancyRank dspRedundancyRank,int index,PortLock status):base(dspRedundancyRank,index)
		{
			m_status=status;
		}
		public PortLock Status { get { return m_status; } }

		public override string ToString()
		{
			return string.Format("{0} at {1}",Status,base.ToString());
		}
	}
}
