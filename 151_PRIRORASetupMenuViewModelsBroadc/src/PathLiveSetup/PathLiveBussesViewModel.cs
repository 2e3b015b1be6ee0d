/*
 * Holds the transmit-bus assignments of a path-live section as one twelve-slot assignment child,
 * built for the regularity passed in. Loading extends the given scope with a "TransmitBus." prefix
 * for the children, then asks the path-labels monitor to watch the regularities in
 * BusLabelsMonitored.
 */
#region using

using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    
    public class PathLiveBussesViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// Static and shared by every instance; each LoadInScope call passes this same array.
		/// </summary>
		private static readonly AssignerRegularity[] BusLabelsMonitored =
			new[]
			{
                AssignerRegularity.Q2Q,
                AssignerRegularity.PathBusName
			};

		#region Constructors

		public PathLiveBussesViewModel(AssignerRegularity regularity)
		{
			AddChildren(TransmitBusses = new RegularityRegularAssignmentsViewModel(regularity, NumberOfSlots, true));
		}

		#endregion

		#region Properties

		/// <summary>
		/// 12, which is the number of configurable output busses in the Broadcast console.
		/// </summary>
		public int NumberOfSlots { get { return 12; } }

		public RegularityRegularAssignmentsViewModel TransmitBusses { get; private set; }

		#endregion

		#region Methods

		public void LoadInScope(AssignerScope assignerScope)
		{
			var transmitBussesScope = assignerScope.Extend("TransmitBus.");

			this.LoadAllScopedChildren(transmitBussesScope);
			PathLabelsMonitor.MonitorRegularities(BusLabelsMonitored);
		}

		#endregion
	}
}
