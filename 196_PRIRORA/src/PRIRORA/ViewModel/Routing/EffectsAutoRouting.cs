using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.NetworkClient;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Routing
{
	public sealed class EffectsAutoRouting : ContainerViewModel, ILoadsInAssignerScope
	{
		/// <summary>
		/// The leg starts out as NoLeg until LegNumber is set.
		/// </summary>
		private const int NoLeg = -1;
		private static readonly SeverityTraceSource Trace = new SeverityTraceSource("EffectsAutoRouting");
		/// <summary>
		/// The context of this view always targets the main output destination.
		/// </summary>
		private static readonly IoRoutingPoint MainOutDestination =
			new IoRoutingPoint { IoStyle = IoStyle.Destination, RoutingPoint = RoutingPoint.MainOut };

		private LedSwitchAssignerControlViewModel effectOut;
		private int slotNumber;
		private int legNumber;
		private RoutingContextAssignerControlViewModel context;

		/// <summary>
		/// Constructs the effects auto routing view model.
		/// </summary>
		public EffectsAutoRouting()
		{
			legNumber = NoLeg;
			AddChildren(
				EffectOut = new LedSwitchAssignerControlViewModel(),
				Context = new RoutingContextAssignerControlViewModel { RoutingPoint = MainOutDestination });
			// Pushes the initial slot 0 and NoLeg to the context before any selection arrives.
			UpdateContext();
		}

		public LedSwitchAssignerControlViewModel EffectOut
		{
			get { return effectOut; }
			private set { effectOut = value; }
		}

		// Used to describe which full effect slot and which leg this view model is representing to the routing
		// subsystem. 
		public RoutingContextAssignerControlViewModel Context
		{
			get { return context; }
			private set { context = value; }
		}

		// Used to say which full effect slot number this view model is focused on.
		private int SlotNumber
		{
			set
			{
				// Setting the same value is ignored, which avoids sending the context to routing
				// again.
				if (slotNumber == value) {
					return;
				}
				slotNumber = value;
				UpdateContext();
			}
			get { return slotNumber; }
		}

		// Used to say which leg of the full effect slot to this function is focused on.
		public int LegNumber
		{
			set
			{
				if (legNumber == value) {
					return;
				}
				legNumber = value;
				UpdateContext();
			}
			get { return legNumber; }
		}

		/// <summary>
		/// Configures the auto routing controls by assigning them to their
		/// functions.
		/// </summary>
		/// <param name="assignerScope"></param>
		public void LoadInScope(AssignerScope assignerScope)
		{
			// The provider is created but not stored or used afterwards.
			var effectsAutoRoutingProvider = new AutoRoutingProvider("EffectRouting");
			var effectListSelectionControl = new AutoEventAssignerControl("Automatic",
				AssignerRegularity.Automatic, 0, 0);
			// Slot changes arrive through DisplayChanged on the control that is assigned to
			// FXSlots.SelectedRegular.
			effectListSelectionControl.DisplayChanged += OnSelectedSlotChanged;
			AssignerLib.Assigner.TheAssigner.AssignById(effectListSelectionControl,
				new FunctionId("FXSlots.SelectedRegular", AssignerRegularity.Fx, 0, 0),
				AssignerFunctionLocation.Body);

			EffectOut.BuildAssignerControl(assignerScope, "AutoRouteEffectOut");
			EffectOut.AssignControlToFunction(new NetworkFunctionId("EffectRouting.AutoRoute", AssignerRegularity.Always, 0, 0,
				AssignerFunctionLocation.Top));

			//Build the standard Assigner components up & assign them to appropriate functions on the Assigner
			// Context is const means build all the Assigner components up right/ leg views
			// have different bindings to context.
			Context.BuildAutomaticControlAndAssign(new NetworkFunctionId("EffectRouting.AutoRoutingContext",
				AssignerRegularity.Always, 0, 0, AssignerFunctionLocation.Top));
		}

		/// <summary>
		/// Sets then informs the view's context, a combination of full effect slot and
		/// leg number.
		/// </summary>
		private void UpdateContext()
		{
			Trace.TraceEvent(TraceEventType.Information, 0, "Setting slot number and leg to {0}:{1}",
				SlotNumber, LegNumber);
			// The slot is sent as an FxTypeSlot regularity together with the leg number.
			Context.SetContext(new RegularityRegularValueEventArgs(AssignerRegularity.FxTypeSlot, SlotNumber), LegNumber);
		}

		/// <summary>
		/// Extracts the last selected node and remembers which full effect slot it represents.
		/// This info then gets sent to the sub-Assigner controls if those changes then affect
		/// their value, we then communicate any new values to routing to update what the view
		/// has routed to.
		/// </summary>
		private void OnSelectedSlotChanged(object sender, ValueEventArgs e)
		{
			var eventArgs = e as RegularityRegularValueEventArgs;
			// Any other argument type is traced and ignored, so the slot keeps its previous value.
			if (eventArgs == null) {
				Trace.TraceEvent(TraceEventType.Warning, 0,
					"Expected {0} but received {1}",
					typeof(RegularityRegularValueEventArgs),
					e.GetType());
				return;
			}
			SlotNumber = eventArgs.Regular;
		}
	}
}
