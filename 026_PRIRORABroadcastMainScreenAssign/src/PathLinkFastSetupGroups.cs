using System;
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
        /// controls, each with the function it sets on a path that has the parameter (the name the strip and bay builders
        /// give it). A control with no function (the resets and the all-bus routes, which no builder names) gets none.
        /// </summary>
        private static readonly (string Control, Func<AssignerRegularity, bool> PathHas, string Function)[] fastSetup =
        {
            ("PathLinkFastSetup.InputTrim", PathRegularityConfig.HasSingleTrim, "Trim"),
            ("PathLinkFastSetup.FaderGain", PathRegularityConfig.HasFader, "FaderGain"),
            ("PathLinkFastSetup.PanLeftRight", PathRegularityConfig.HasPan, "PanLeftRight"),
            ("PathLinkFastSetup.PanReset", null, null),
            ("PathLinkFastSetup.EqIn", PathRegularityConfig.HasEQ, "EQIn"),
            ("PathLinkFastSetup.EqReset", null, null),
            ("PathLinkFastSetup.FilterIn", PathRegularityConfig.HasEQ, "FilterIn"),
            ("PathLinkFastSetup.FilterReset", null, null),
            ("PathLinkFastSetup.CompIn", PathRegularityConfig.HasDynamics, "Dynamics1CompIn"),
            ("PathLinkFastSetup.CompReset", null, null),
            ("PathLinkFastSetup.GateIn", PathRegularityConfig.HasDynamics, "Dynamics1GateIn"),
            ("PathLinkFastSetup.GateReset", null, null),
            ("PathLinkFastSetup.Comp2In", PathRegularityConfig.HasDynamics, "Dynamics2CompIn"),
            ("PathLinkFastSetup.Comp2Reset", null, null),
            ("PathLinkFastSetup.Gate2In", PathRegularityConfig.HasDynamics, "Dynamics2GateIn"),
            ("PathLinkFastSetup.Gate2Reset", null, null),
            ("PathLinkFastSetup.DelayIn", PathRegularityConfig.HasDelay, "DelayIn"),
            ("PathLinkFastSetup.DelayReset", null, null),
            ("PathLinkFastSetupBusAux.AllRouteIn", null, null),
            ("PathLinkFastSetupBusAux.AllRouteGain", null, null),
            ("PathLinkFastSetupBusMaster.AllRouteIn", null, null),
            ("PathLinkFastSetupBusStem.AllRouteIn", null, null),
            ("PathLinkFastSetupBusTrack.AllRouteIn", null, null),
        };

        protected override void BuildControlGroups()
        {
            foreach (AssignerControlLocation location in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                var controlGroup = new ControlGroup(new ControlGroupId(ControlGroupName + location, ControlsRegularity, ControlsRegular), location);
                foreach (var entry in fastSetup)
                {
                    controlGroup.AddControl(entry.Control);
                }
            }
        }

        /// <summary>
        /// Each path's functions for the fast setup controls, in their order; a parameter the path does not have gets no
        /// function.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            foreach (FunctionGroupSpecifier path in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)))
            {
                var functionGroup = new FunctionGroup(path.ToFunctionGroupId(FunctionGroupName));
                foreach (var entry in fastSetup)
                {
                    if (entry.Function != null && entry.PathHas(path.Regularity))
                        functionGroup.AddFunction(entry.Function);
                    else
                        functionGroup.AddFunction(NoFunctionId);
                }
            }
        }
    }
}
