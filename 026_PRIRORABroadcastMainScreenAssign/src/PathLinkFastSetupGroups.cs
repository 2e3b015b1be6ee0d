using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// The path list linking's fast setup (196's PathListLinkingAndCopyingViewModel): its controls on each channel view
    /// screen, and each path's functions that they set, which the front panel's initial assignments (025) pick by the
    /// linking's selected source path.
    /// </summary>
    public class PathLinkFastSetupGroups : GroupBuilder
    {
        public const string ControlGroupName = "PathLinkFastSetupControls";
        public const string FunctionGroupName = "PathLinkFastSetupFunctions";

        public const AssignerRegularity ControlsRegularity = AssignerRegularity.BayMainSection;
        public const int ControlsRegular = 1;

        /// <summary>
        /// The fast setup controls in the order the view model builds them for the broadcast family, then its bus
        /// controls; BuildFunctionGroups adds one function a control, in the same order.
        /// </summary>
        private static readonly string[] controlNames =
        {
            "PathLinkFastSetup.InputTrim", "PathLinkFastSetup.FaderGain", "PathLinkFastSetup.PanLeftRight",
            "PathLinkFastSetup.PanReset", "PathLinkFastSetup.EqIn", "PathLinkFastSetup.EqReset",
            "PathLinkFastSetup.FilterIn", "PathLinkFastSetup.FilterReset", "PathLinkFastSetup.CompIn",
            "PathLinkFastSetup.CompReset", "PathLinkFastSetup.GateIn", "PathLinkFastSetup.GateReset",
            "PathLinkFastSetup.Comp2In", "PathLinkFastSetup.Comp2Reset", "PathLinkFastSetup.Gate2In",
            "PathLinkFastSetup.Gate2Reset", "PathLinkFastSetup.DelayIn", "PathLinkFastSetup.DelayReset",
            "PathLinkFastSetupBusAux.AllRouteIn", "PathLinkFastSetupBusAux.AllRouteGain",
            "PathLinkFastSetupBusMaster.AllRouteIn", "PathLinkFastSetupBusStem.AllRouteIn",
            "PathLinkFastSetupBusTrack.AllRouteIn"
        };

        protected override void BuildControlGroups()
        {
            foreach (AssignerControlLocation location in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                var controlGroup = new ControlGroup(new ControlGroupId(ControlGroupName + location, ControlsRegularity, ControlsRegular), location);
                foreach (string controlName in controlNames)
                {
                    controlGroup.AddControl(controlName);
                }
            }
        }

        /// <summary>
        /// Each path's functions under the names the strip and bay builders give them; a parameter the path does not
        /// have, and one no builder names (the resets and the all-bus routes), gets no function.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            foreach (FunctionGroupSpecifier path in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)))
            {
                var regularity = path.Regularity;
                var functionGroup = new FunctionGroup(path.ToFunctionGroupId(FunctionGroupName));

                void Add(bool has, string functionName)
                {
                    if (has)
                        functionGroup.AddFunction(functionName);
                    else
                        functionGroup.AddFunction(NoFunctionId);
                }

                Add(PathRegularityConfig.HasSingleTrim(regularity), "Trim");
                Add(PathRegularityConfig.HasFader(regularity), "FaderGain");
                Add(PathRegularityConfig.HasPan(regularity), "PanLeftRight");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasEQ(regularity), "EQIn");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasEQ(regularity), "FilterIn");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasDynamics(regularity), "Dynamics1CompIn");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasDynamics(regularity), "Dynamics1GateIn");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasDynamics(regularity), "Dynamics2CompIn");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasDynamics(regularity), "Dynamics2GateIn");
                functionGroup.AddFunction(NoFunctionId);
                Add(PathRegularityConfig.HasDelay(regularity), "DelayIn");
                functionGroup.AddFunction(NoFunctionId);

                for (int bus = 0; bus < 5; bus++)
                {
                    functionGroup.AddFunction(NoFunctionId);
                }
            }
        }
    }
}
