/*
 * Wraps a received control message as event data, printed after a "Control message:" header line.
 */
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
	public class ControlMessageEventArgs : MessageEventArgs
	{
		public ControlMessageEventArgs(RxMessage message)
			: base(message)
		{
		}

		public override string ToString()
		{
			return string.Format("Control message:\n{0}", this.Message);
		}
	}
}
