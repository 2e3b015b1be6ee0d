/*
 * Wraps a single shutdown-request LED switch as a child and, when loaded, builds it under the name
 * "PowerManager.RequestShutdownCtrl" in the given scope.
 */
#region using

using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Power
{
    public class PowerViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		#region Constructors

		public PowerViewModel()
		{
			AddChildren(RequestSystemShutdown = new LedSwitchAssignerControlViewModel());
		}
		#endregion

		#region Properties

		public LedSwitchAssignerControlViewModel RequestSystemShutdown { get; private set; }

		#endregion

		#region Methods

		public void LoadInScope(AssignerScope assignerScope)
		{
			// The full control name is given here, so this class adds no prefix of its own.
			assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{RequestSystemShutdown, "PowerManager.RequestShutdownCtrl"}
			});
		}

		#endregion
    }
}
