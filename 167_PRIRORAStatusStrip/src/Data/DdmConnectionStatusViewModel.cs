/*
 * Groups an LED control and a boolean control as children of a container view model and, when
 * loaded in an assigner scope, passes both to that scope keyed by fixed dotted names.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.StatusStrip.Data
{
	public class DdmConnectionStatusViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		private readonly LedAssignerControlViewModel m_ddmConnectionStatus;
		private readonly BoolAssignerControlViewModel m_haveAllDetails;

		public DdmConnectionStatusViewModel()
		{
			// The fields are assigned inside the array passed to AddChildren, so the registered
			// children and the instances the properties return are the same objects.
			AddChildren(new UIFramework.ViewModel[]
			{
			   m_ddmConnectionStatus = new LedAssignerControlViewModel(),
			   m_haveAllDetails = new BoolAssignerControlViewModel()
			});
		}

		public LedAssignerControlViewModel DomainHandlerState => m_ddmConnectionStatus;
		public BoolAssignerControlViewModel HaveAllDetails => m_haveAllDetails;

		public void LoadInScope(AssignerScope assignerScope)
		{
			var x_assignerControls = new Dictionary<IBuildsAssignerControl, string>()
			{
				{DomainHandlerState, "DdmConnectionStatusVM.DanteDomains.DomainHandlerState"},
				{HaveAllDetails, "DdmConnectionStatusVM.DanteDomains.HaveAllDetails" }
			};
			assignerScope.BuildAssignerControls(x_assignerControls);
		}
	}
}
