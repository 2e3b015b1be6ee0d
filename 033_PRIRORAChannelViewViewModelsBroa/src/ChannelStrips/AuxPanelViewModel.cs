/*
 * A panel of eight aux bus displays, numbered 1 to 8, with its selection switch registered under
 * AuxSelected. LoadInScope binds the panel name and then every scoped child under the AuxPanel.
 * prefix.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class AuxPanelViewModel : ContextAreaSelectableBusPanel, ILoadsInAssignerScope
	{
		public AuxPanelViewModel()
		{
			SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
							{
								{"AuxSelected", Selected = new LedSwitchAssignerControlViewModel()}
							};
			// Enumerable.Range(1, 8) yields 1 through 8, so the display indices start at one.
			AddChildren(Busses = new List<BusDisplayViewModel> (Enumerable.Range(1, 8).Select(index => new AuxBusDisplayViewModel(index))));
		}

		#region Interface Implementation

		public void LoadInScope(AssignerScope assignerScope)
		{
			var localScope = assignerScope.Extend("AuxPanel.");

			localScope.BuildAssignerControl(PanelName, "PanelName");

			LoadAllScopedChildren(localScope);
		}

		#endregion
	}
}
