/*
 * Models one numbered signal switcher. It holds a detector selector, an input-B select switch, a
 * bidirectional-switching switch, route views for input A, input B and output, two route-name
 * controls and a leg-count display. The constructor gives the input A and B views their own
 * route-name controls. It then subscribes to the input-B switch, so the selection flags and the
 * output's route names follow whichever input is chosen. LoadInScope extends the scope with the
 * switcher's number, loads the scoped children, then builds the five controls it registers by
 * fixed name.
 */
using System;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.SignalSwitcher
{
    public class SignalSwitcherViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly int regular;
        private readonly string name;
        private readonly SignalSwitcherDetectorSelectViewModel detectorSelect;
        private readonly LedSwitchAssignerControlViewModel inputBSelect;
        private readonly LedSwitchAssignerControlViewModel enableBidirectionalSwitching;
        private readonly SignalSwitcherRoutesViewModel inputARoutes; 
        private readonly SignalSwitcherRoutesViewModel inputBRoutes;
        private readonly SignalSwitcherRoutesViewModel outputRoutes;
        private readonly RouteNamesAssignerControlViewModel inputARouteNames;
        private readonly RouteNamesAssignerControlViewModel inputBRouteNames;
        private readonly ValueDisplayStringViewModel numLegs;

        public SignalSwitcherViewModel(int regular)
        {
            this.regular = regular;
            // For regular 3 the name is "SIGNAL SWITCHER 3".
            name = "SIGNAL SWITCHER " + regular;
            AddChildren(
                detectorSelect = new SignalSwitcherDetectorSelectViewModel(),
                inputBSelect = new LedSwitchAssignerControlViewModel(),
                enableBidirectionalSwitching = new LedSwitchAssignerControlViewModel(),
                inputARoutes = new SignalSwitcherRoutesViewModel("Input A"),
                inputBRoutes = new SignalSwitcherRoutesViewModel("Input B"),
                outputRoutes = new SignalSwitcherRoutesViewModel("Output"),
                inputARouteNames = new RouteNamesAssignerControlViewModel(),
                inputBRouteNames = new RouteNamesAssignerControlViewModel(),
                numLegs = new ValueDisplayStringViewModel()
                );
            InputARoutes.RouteNames = InputARouteNames;
            InputBRoutes.RouteNames = InputBRouteNames;
            // The output view is marked selected once here, and nothing in this class clears it.
            OutputRoutes.IsSelected = true;
            InputBSelect.BoolLedStateChanged += InputBSelect_BoolLedStateChanged;
            // This is called once directly, with default null arguments, so the initial flags
            // match the input-B LED before any event fires. With the LED off, input A is selected
            // and the output shows input A's route names.
            InputBSelect_BoolLedStateChanged();
        }


        public string Name => name;
        public SignalSwitcherDetectorSelectViewModel DetectorSelect => detectorSelect;
        public LedSwitchAssignerControlViewModel InputBSelect => inputBSelect;
        public LedSwitchAssignerControlViewModel EnableBidirectionalSwitching => enableBidirectionalSwitching;
        public SignalSwitcherRoutesViewModel InputARoutes => inputARoutes;
        public SignalSwitcherRoutesViewModel InputBRoutes => inputBRoutes;
        public SignalSwitcherRoutesViewModel OutputRoutes => outputRoutes;
        public RouteNamesAssignerControlViewModel InputARouteNames => inputARouteNames;
        public RouteNamesAssignerControlViewModel InputBRouteNames => inputBRouteNames;
        public ValueDisplayStringViewModel NumLegs => numLegs;

        private void InputBSelect_BoolLedStateChanged(object sender = null, EventArgs e = null)
        {
            bool useB = InputBSelect.BoolLedState;
            InputARoutes.IsSelected = !useB;
            InputBRoutes.IsSelected = useB;
            // The output gets the same RouteNamesAssignerControlViewModel instance as the chosen
            // input, not a separate one.
            OutputRoutes.RouteNames = useB ? InputBRouteNames : InputARouteNames;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The switcher's number becomes part of the scope, so each switcher's controls are
            // kept apart. For example, regular 2 extends with "2.".
            AssignerScope extendedAssignerScope = assignerScope.Extend(regular + ".");

            LoadAllScopedChildren(extendedAssignerScope);

            // The detector selector and the three route views are not in this dictionary. The
            // detector selector builds its own switches in its own LoadInScope.
            Dictionary<IBuildsAssignerControl,string> dictionary =
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {InputBSelect, "InputBSelect"},
                    {EnableBidirectionalSwitching,"EnableBidirectionalSwitching" },
                    {InputARouteNames,"InputARouteNames" },
                    {InputBRouteNames,"InputBRouteNames" },
                    {NumLegs,"NumLegs" },
                };

            extendedAssignerScope.BuildAssignerControls(dictionary);
        }
    }
}
