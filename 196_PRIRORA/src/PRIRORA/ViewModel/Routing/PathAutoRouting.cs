using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.NetworkClient;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Routing
{
	public sealed class PathAutoRouting : ContainerViewModel, ILoadsInAssignerScope
	{
		private LedSwitchAssignerControlViewModel insertAReturn;
		private LedSwitchAssignerControlViewModel insertBReturn;
		private RoutingContextAssignerControlViewModel context;

		/// <summary>
		/// Constructs the path auto routing view model.
		/// </summary>
		public PathAutoRouting()
		{
			AddChildren(
				InsertAReturn = new LedSwitchAssignerControlViewModel(),
				InsertBReturn = new LedSwitchAssignerControlViewModel(),
				Context = new RoutingContextAssignerControlViewModel());
		}

		public LedSwitchAssignerControlViewModel InsertAReturn
		{
			get { return insertAReturn; }
			private set { insertAReturn = value; }
		}

		public LedSwitchAssignerControlViewModel InsertBReturn
		{
			get { return insertBReturn; }
			private set { insertBReturn = value; }
		}

		public RoutingContextAssignerControlViewModel Context
		{
			get { return context; }
			private set { context = value; }
		}

		/// <summary>
		/// Configures the auto routing controls by assigning them to their
		/// functions.
		/// </summary>
		/// <param name="assignerScope"></param>
		public void LoadInScope(AssignerScope assignerScope)
		{
			// The provider is created but not stored or used afterwards.
			var pathAutoRoutingProvider = new AutoRoutingProvider("PathRouting");

			//Build the standard Assigner components up & assign them to appropriate functions on the Assigner
			assignerScope.BuildAssignerControls(
				new Dictionary<IBuildsAssignerControl, string>
					{
						{ InsertAReturn, "AutoRouteInsertAReturn" },
						{ InsertBReturn, "AutoRouteInsertBReturn" }
					});

			// Context is const means build all the Assigner components up right/ leg views
			// have different bindings to context.
			Context.BuildAutomaticControlAndAssign(new NetworkFunctionId("PathRouting.AutoRoutingContext",
				AssignerRegularity.Always, 0, 0, AssignerFunctionLocation.Top));
		}
	}
}
