using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Routing
{
    /// <summary>
    /// The routing view of a strip's routing points: one select switch per routing point
    /// ("Select" + view + "RoutingPoint." + point, on the screen selector), which chooses the point whose routes the
    /// strip's routes list shows. The switches cancel each other: selecting a point deselects the others, and
    /// pressing the selected point's switch again deselects it.
    /// </summary>
    public abstract class StripRoutesViewConfiguration
    {
        private readonly string viewName;
        private readonly string[] routingPoints;
        private readonly List<SelectSwitch> switches = new List<SelectSwitch>();

        protected StripRoutesViewConfiguration(string viewName, params string[] routingPoints)
        {
            this.viewName = viewName;
            this.routingPoints = routingPoints;
        }

        /// <summary>The select switches' ids, in the order of the routing points; empty until they are built.</summary>
        public IReadOnlyList<NetworkFunctionId> RoutingPointSelectionFunctionIds =>
            switches.Select(s => new NetworkFunctionId(s.Id, AssignerFunctionLocation.ScreenSelector)).ToList();

        /// <summary>The routing point selected; null when none is.</summary>
        public string SelectedRoutingPoint { get; private set; }

        /// <summary>Builds the routing points' select switches (once).</summary>
        public void BuildRoutingDisplayHelperFunctions()
        {
            if (switches.Count > 0)
            {
                return;
            }
            foreach (string routingPoint in routingPoints)
            {
                switches.Add(new SelectSwitch(this, routingPoint, "Select" + viewName + "RoutingPoint." + routingPoint));
            }
        }

        private void Pressed(SelectSwitch pressed)
        {
            SelectedRoutingPoint = SelectedRoutingPoint == pressed.RoutingPoint ? null : pressed.RoutingPoint;
            foreach (SelectSwitch selectSwitch in switches)
            {
                selectSwitch.SendToDisplays(selectSwitch.RoutingPoint == SelectedRoutingPoint ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        private sealed class SelectSwitch : AssignerFunction
        {
            private readonly StripRoutesViewConfiguration configuration;

            public SelectSwitch(StripRoutesViewConfiguration configuration, string routingPoint, string name)
                : base(name, AssignerRegularity.Screen, 0, 0, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
            {
                this.configuration = configuration;
                RoutingPoint = routingPoint;
            }

            public string RoutingPoint { get; }

            protected override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs press && press.SwitchValue == SwitchEventType.Press)
                {
                    configuration.Pressed(this);
                }
            }
        }
    }

    /// <summary>The routing view of a strip's inputs and output: input A, input B and the output.</summary>
    public class StripInputOutputRoutesViewConfiguration : StripRoutesViewConfiguration
    {
        public StripInputOutputRoutesViewConfiguration()
            : base("InputOutput", "InputA", "InputB", "Output")
        {
        }
    }

    /// <summary>The routing view of a strip's insert: its send and its return.</summary>
    public class StripInsertRoutesViewConfiguration : StripRoutesViewConfiguration
    {
        public StripInsertRoutesViewConfiguration()
            : base("Insert", "Send", "Return")
        {
        }
    }
}
