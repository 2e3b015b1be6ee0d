/*
 * Adds four assigner controls to the shared bus display for an aux bus: gain, pan position, pan
 * width and feed point. The constructor creates them as children. LoadInScope binds them by name
 * after the base class has bound the common bus controls.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class AuxBusDisplayViewModel : BusDisplayViewModel
	{
		public AuxBusDisplayViewModel(int index) : base(index)
		{
			AddChildren(new UIFramework.ViewModel[] {
								Gain = new RealAssignerControlViewModel(),
								PanPos = new RealAssignerControlViewModel(),
								PanWidth = new RealAssignerControlViewModel(),
								FeedPoint = new FeedPointAssignerControlViewModel ()
							});
		}

		#region Public Properties

		public RealAssignerControlViewModel Gain { get; private set; }
		public RealAssignerControlViewModel PanPos { get; private set; }
		public RealAssignerControlViewModel PanWidth { get; private set; }
		public FeedPointAssignerControlViewModel FeedPoint { get; private set; }

		#endregion

		#region Interface overrides

		/// <summary>
		/// The base call runs first, so the scope's Index is already set to this bus's display
		/// index before the aux controls are bound. Gain is bound under the name Level, not Gain.
		/// </summary>
		public override void LoadInScope (AssignerScope assignerScope)
		{
			base.LoadInScope (assignerScope);

			assignerScope.BuildAssignerControls (new Dictionary<IBuildsAssignerControl, string> {
				{Gain, "Level"},
				{PanPos, "PanPos"},
				{PanWidth, "PanWidth"},
				{FeedPoint, "FeedPoint"},
			});
		}
		#endregion
	}
}
