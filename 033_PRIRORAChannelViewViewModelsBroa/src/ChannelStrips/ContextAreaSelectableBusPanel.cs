/*
 * Shared base for the bus panels that can be selected in the context area. It creates the panel
 * name display as a child, and leaves Selected and Busses for subclasses to assign in their
 * constructors.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class ContextAreaSelectableBusPanel : SelectablePanelViewModel
	{
		protected const int DisplayCount = 8;

		#region Constructor

		protected ContextAreaSelectableBusPanel()
		{
			AddChildren (new UIFramework.ViewModel[] {PanelName = new ValueDisplayStringViewModel() });
		}

		#endregion
		
		#region Public Properties

		public LedSwitchAssignerControlViewModel Selected { get; protected set; }
		public ValueDisplayStringViewModel PanelName { get; protected set; }
		public List<BusDisplayViewModel> Busses { get; protected set; }

		#endregion
	}
}
