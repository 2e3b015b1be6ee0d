/*
 * Top-level container for the upper context panels: master, stem, aux, mix-minus, track bus, fader
 * and the routes overview. Each selectable panel's DidBecomeSelected event is hooked when the
 * panel is added. When a bus panel becomes selected, the matching feed list from RoutesOverview is
 * raised through BusPanelFeedListChanged. LoadInScope binds everything under the UpperPanels.
 * prefix, loading selection components before the scoped children.
 */
using System;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
	public class UpperContextPanelsViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		#region Constructor

		public UpperContextPanelsViewModel()
			: base()
		{
			// The array initializer assigns every property, RoutesOverview included, before
			// AddChildren receives the array.
			AddChildren (new UIFramework.ViewModel[] { MasterPanel = new MasterPanelViewModel(),
								StemPanel = new StemPanelViewModel (),
								AuxPanel = new AuxPanelViewModel(),
								MixMinusPanel = new MixMinusPanelViewModel(),
								TrackBusPanel = new TrackBusPanelViewModel(),
								FaderPanel = new FaderPanelViewModel(),
								RoutesOverview = new RoutesOverviewViewModel()});
		}

		#endregion

		#region Events

		/// <summary>
		/// Event that signals the BusPanel UI should update its Feed PathRegular indicators.
		/// </summary>
		public event EventHandler BusPanelFeedListChanged;

		#endregion

		#region Public Properties

		public MasterPanelViewModel MasterPanel { get; private set; }

		public StemPanelViewModel StemPanel { get; private set; }

		public AuxPanelViewModel AuxPanel { get; private set; }

		public MixMinusPanelViewModel MixMinusPanel { get; private set; }

		public TrackBusPanelViewModel TrackBusPanel { get; private set; }

		public FaderPanelViewModel FaderPanel { get; private set; }

		public RoutesOverviewViewModel RoutesOverview { get; private set; }

		#endregion

		#region Base-class overrides

		protected override void AddedChild(UIFramework.ViewModel child)
		{
			// Only selectable panels are subscribed. The handler is attached once per add, so
			// adding the same panel twice would subscribe it twice.
			if (child is SelectablePanelViewModel panel)
			{
				panel.DidBecomeSelected += SelectedBusPageVm_OnDidBecomeSelected;
			}
		}

		#endregion

		#region Public methods

		public void SelectedBusPageVm_OnDidBecomeSelected(object sender, EventArgs eventArgs)
		{
			// The fader panel is selectable but is not a ContextAreaSelectableBusPanel, so
			// selecting it raises nothing. The event's sender is the feed list, not this view
			// model.
			if (sender is ContextAreaSelectableBusPanel bus)
			{
				var liveFeedList = GetRoutesForPanel(bus);

				BusPanelFeedListChanged?.Invoke (liveFeedList, EventArgs.Empty);
			}
		}

		public void LoadInScope (AssignerScope assignerScope)
		{
			using (var localScope = assignerScope.Extend ("UpperPanels."))
			{
				// Every selectable panel loads its selection components before
				// LoadAllScopedChildren runs. The extended scope is disposed when the using block
				// ends.
				foreach (var lowerContextPanel in this.Children.OfType<SelectablePanelViewModel>())
				{
					lowerContextPanel.LoadSelectionComponents(localScope);
				}

				LoadAllScopedChildren(localScope);
			}
		}

		#endregion

		private PathBusFeedListViewModel GetRoutesForPanel(ContextAreaSelectableBusPanel panel)
		{
			switch (panel)
			{
				case MasterPanelViewModel _:
					return RoutesOverview.MasterRoutes;
				case StemPanelViewModel _:
					return RoutesOverview.StemRoutes;
				case AuxPanelViewModel _:
					return RoutesOverview.AuxRoutes;
				case TrackBusPanelViewModel _:
					return RoutesOverview.TrackBusRoutes;
				case MixMinusPanelViewModel _:
					return RoutesOverview.MixMinusRoutes;
				default:
					// Only the five listed panel types map to a feed list. Any other
					// ContextAreaSelectableBusPanel subclass that reaches here throws.
					throw new InvalidOperationException("Bad bus VM type");
			}

		}
	}
}
