/*
 * A panel of eight track bus displays with indices 1 to 8 and a TrackBusSelected switch.
 * LoadInScope binds the panel name and then loads all scoped children under the TrackBusPanel.
 * prefix.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class TrackBusPanelViewModel : ContextAreaSelectableBusPanel, ILoadsInAssignerScope
	{
		public TrackBusPanelViewModel()
		{
			SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
							{
								{"TrackBusSelected", Selected = new LedSwitchAssignerControlViewModel()}
							};
			AddChildren (Busses = new List<BusDisplayViewModel> (Enumerable.Range(1, 8).Select(index => new TrackBusDisplayViewModel(index))));
		}

		#region Interface Implementation

		public void LoadInScope(AssignerScope assignerScope)
		{
			var localScope = assignerScope.Extend("TrackBusPanel.");

			// The panel name is bound before the children are loaded, and both use the same
			// extended scope.
			localScope.BuildAssignerControl(PanelName, "PanelName");

			LoadAllScopedChildren(localScope);
		}

		#endregion
	}
}
