/*
 * A send-only assigner control whose single action is a momentary switch press.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace SetupMenu.ViewModels.Broadcast
{
	internal class RebuildHardwareConfigControl : SendOnlyAssignerControl
	{
		#region Constructors
		public RebuildHardwareConfigControl() : base("RebuildHardwareConfigControl", AssignerRegularity.Confidential, AssignerRegularityHelper.Min(AssignerRegularity.Confidential), 0)
		{
        }
        #endregion

        #region Methods
        public void PressAndRelease()
		{
			// When InputValid is false the call sends nothing.
			if (InputValid)
			{
                // The press is sent first and the release straight after, so one call makes one
                // complete press.
                Send(SwitchValueEventArgs.Press);
                Send(SwitchValueEventArgs.Release);
			}
		}
		#endregion
	}
}
