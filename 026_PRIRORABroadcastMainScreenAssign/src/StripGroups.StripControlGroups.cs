/*
 * Builds, for every control group specifier of the SurfaceStrip regularity, a tree of ControlGroup
 * objects that lists the named controls a strip exposes at one assigner location. ProcessNetwork
 * walks the specifiers and builds a root group for each one. It hangs panel groups under that
 * root, and some of them nest further: the lower context panels, five bus panels with eight
 * numbered slot groups each, and a four-level strip page chain. Every group id is made by
 * appending the location passed in to a fixed name, so calls made for different locations produce
 * separate trees with distinct ids. A single function value, derived from the specifier's regular
 * and the location, is reused for all select-or-protect switch controls, and those controls are
 * pinned to the Surface location rather than the one passed in.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class StripGroups : GroupBuilder
    {
        /// <summary>
        /// captionSet is the location the whole tree is built for. It is passed to each
        /// ControlGroup and is also concatenated into every group id, so two calls with different
        /// locations give different ids for the same specifier.
        /// </summary>
        private void ProcessNetwork(AssignerControlLocation captionSet)
        {

            // One full tree is built per specifier; if there are no SurfaceStrip specifiers, the
            // loop body never runs and nothing is built.
            foreach (
                var c in
                    GetControlGroupSpecifiers(AssignerRegularity.SurfaceStrip) )
            {
                // Called once for each specifier, before any of its groups is created, with the
                // same location that the new groups use.
                RemoveOutline(c, captionSet);
                

                // path is the root of this specifier's tree, and every other group below is added
                // to it either directly or through lowerPanel, a bus panel, or the strip page
                // chain. Its id comes from ToControlGroupId with the location's enum name appended
                // by string concatenation, so for the Surface location the name is
                // "StripControlsSurface".
                var path = new ControlGroup(c.ToControlGroupId("StripControls" + captionSet), captionSet);

                // The six automation controls sit directly on the root rather than in a sub-group,
                // and they are added in the order of the chained calls.
                path
                    .AddControl("StripControls.AutomationProtect")
                    .AddControl("StripControls.AutomationSafe")
                    .AddControl("StripControls.AutomationInWrite")
                    .AddControl("StripControls.AutomationEnabled")
                    .AddControl("StripControls.AutomationProtectBlockedWrites")
                    .AddControl("StripControls.AutomationReplay");


                // pathProtect gathers the On side of every select-or-protect two-to-one switch,
                // together with the path recall protect indicators.
                var pathProtect = new ControlGroup(c.ToControlGroupId("StripControls.PathProtect" + captionSet), captionSet);
                path.AddControlGroup(pathProtect);

                // f is computed once per specifier from its regular and a value that CloneDialog
                // returns for this location. It is then reused for every switch control and for
                // the protect indicators below, so all of them share one function regular within a
                // tree.
                var f = UISizes.ScreenStripToSurfaceStrip(c.Regular,CloneDialog(captionSet));

                // Each of these thirteen On function controls has a matching Off function control,
                // added later to the group it belongs to: input, upperPanels, eqPanel, panPanel,
                // dynaPanel, insertPanel or delayPanel. Every switch control is pinned to the
                // Surface location whatever captionSet is, while the protect indicators take f but
                // get no location argument.
                pathProtect
                    .AddControl("SelectOrProtectInput.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectFader.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectEQ.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectPanner.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectDelay.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectDynamics1.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectDynamics2.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectInsert.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectAux.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectStem.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectMaster.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectMixMinus.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("SelectOrProtectTrackBus.TwoToOneSwitch.OnFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.PathRecallProtectIndicators", functionRegular: f)
                    ;


                // input carries the input panel display state together with the Off side of the
                // input select-or-protect switch.
                var input = new ControlGroup(c.ToControlGroupId("StripControls.InputPanel" + captionSet), captionSet);
                path.AddControlGroup(input);

                input
                    .AddControl("StripControls.InputPanel.ShowDawPanel")
                    .AddControl("SelectOrProtectInput.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.InputPanel.PathType")
                    .AddControl("StripControls.InputPanel.PathNumber")
                    .AddControl("StripControls.InputPanel.PhantomLed")
                    .AddControl("StripControls.InputPanel.PhaseLed")
                    .AddControl("StripControls.InputPanel.SourceABSelect")
                    .AddControl("StripControls.InputPanel.ShowInputSource")
                    .AddControl("StripControls.InputPanel.InputGain")
                    .AddControl("StripControls.InputPanel.RecordReturnActive")
                    .AddControl("StripControls.InputPanel.PathName")
                    .AddControl("StripControls.InputPanel.PathColour")
                    .AddControl("StripControls.InputPanel.DawSel")
                    .AddControl("StripControls.InputPanel.RecArm")
                    .AddControl("StripControls.InputPanel.AutoMode")
                    .AddControl("StripControls.InputPanel.RfStatus")
                    .AddControl("StripControls.InputPanel.BatteryStatus")
                    ;

                // meters collects meter, gain, mute, dynamics and routed-offline status controls
                // for the strip. The deeper indentation of the two AutoMix meters is only layout,
                // because each AddControl in the chain is called on the result of the previous
                // call.
                var meters = new ControlGroup(c.ToControlGroupId("StripControls.Meters" + captionSet), captionSet);
                path.AddControlGroup(meters);

                meters
                        .AddControl("StripControls.SignalMeter")
                        .AddControl("StripControls.AutoMixIn")
                            .AddControl("StripControls.AutoMixAutoGainMeter")
                            .AddControl("StripControls.AutoMixGateGainMeter")
                        .AddControl("StripControls.FaderGain")
                        .AddControl("StripControls.FaderMute")
                        .AddControl("StripControls.Dynamics1.CompressorMeter")
                        .AddControl("StripControls.Dynamics2.CompressorMeter")
                        .AddControl("StripControls.Dynamics1.DeEsserMode")
                        .AddControl("StripControls.Dynamics2.DeEsserMode")
                        .AddControl("StripControls.Dynamics1.GateMeter.Status")
                        .AddControl("StripControls.Dynamics1.GateMeter.Enabled")
                        .AddControl("StripControls.Dynamics2.GateMeter.Status")
                        .AddControl("StripControls.Dynamics2.GateMeter.Enabled")
                        .AddControl("StripControls.RoutedOfflineStatus.SourceABSelect")
                        .AddControl("StripControls.RoutedOfflineStatus.RecordReturnActive")
                        .AddControl("StripControls.RoutedOfflineStatus.InputA")
                        .AddControl("StripControls.RoutedOfflineStatus.InputB")
                        .AddControl("StripControls.RoutedOfflineStatus.RecordReturn")
                        .AddControl("StripControls.PathIsLive")
                        .AddControl("StripControls.PathIsPathLiveSource")
                        .AddControl("StripControls.PathSelected")
                    ;


                // The fader panel group is attached directly under path, like the routing overview
                // and the bus panels that follow.
                var faderPanel = new ControlGroup(c.ToControlGroupId("StripControls.UpperPanels.FaderPanel" + captionSet), captionSet);
                path.AddControlGroup(faderPanel);
                faderPanel
                    .AddControl("StripControls.UpperPanels.FaderPanel.LockDisabled")
                    .AddControl("StripControls.UpperPanels.FaderPanel.Gain")
                    .AddControl("StripControls.UpperPanels.FaderPanel.SelectGain")
                    .AddControl("StripControls.UpperPanels.FaderPanel.GainValue")
                    .AddControl("StripControls.UpperPanels.FaderPanel.Gain2Value")
                    .AddControl("StripControls.UpperPanels.FaderPanel.ExtraParamValue")
                    .AddControl("StripControls.UpperPanels.FaderPanel.GainMuteDisplay")
                    .AddControl("StripControls.UpperPanels.FaderPanel.VcaGroups")
                    .AddControl("StripControls.UpperPanels.FaderPanel.FaderToZero")
                    .AddControl("StripControls.UpperPanels.FaderPanel.AFL")
                    .AddControl("StripControls.UpperPanels.FaderPanel.PFL")
                    .AddControl("StripControls.UpperPanels.FaderPanel.Mute")
                    ;

                // The routing summary holds one InRegulars control for each of the five bus types
                // used in the loop below, plus the MixMinus subtractive routing flag.
                var routingOverview = new ControlGroup(c.ToControlGroupId("StripControls.UpperPanels.RoutingOverview" + captionSet), captionSet);
                path.AddControlGroup(routingOverview);
                routingOverview
                    .AddControl("StripControls.UpperPanels.RoutingOverview.PerMaster.InRegulars")
                    .AddControl("StripControls.UpperPanels.RoutingOverview.PerStem.InRegulars")
                    .AddControl("StripControls.UpperPanels.RoutingOverview.PerAux.InRegulars")
                    .AddControl("StripControls.UpperPanels.RoutingOverview.PerMixMinus.InRegulars")
                    .AddControl("StripControls.UpperPanels.RoutingOverview.PerMixMinus.RoutesSubtractively")
                    .AddControl("StripControls.UpperPanels.RoutingOverview.PerTrackBus.InRegulars")
                    ;

                // regularsA, panelPostfixes and regNames are parallel arrays read with the same
                // index i, so they must keep the same order and length. The loop bound comes from
                // regularsA, so a shorter panelPostfixes or regNames would throw
                // IndexOutOfRangeException.
                var regularsA = new[] { 
                        AssignerRegularity.Aux, 
                        AssignerRegularity.Stem, 
                        AssignerRegularity.Master, 
                        AssignerRegularity.MixMinus, 
                        AssignerRegularity.TrackBus };

                var panelPostfixes = new[] { "StripControls.UpperPanels.AuxPanel", "StripControls.UpperPanels.StemPanel", "StripControls.UpperPanels.MasterPanel", "StripControls.UpperPanels.MixMinusPanel", "StripControls.UpperPanels.TrackBusPanel" };
                var regNames = new[] { "Aux", "Stem", "Master", "MixMinus", "TrackBus" };
                // Count() here is the LINQ extension over the array and yields 5, so the loop
                // builds five bus panels, one per entry.
                for (var i = 0; i < regularsA.Count(); i++)
                {
                    var p = panelPostfixes[i];
                    var r = regularsA[i];
                    var rn = regNames[i];

                    // regs is the panel group for one bus type. For example, at i = 0 its id uses
                    // "StripControls.UpperPanels.AuxPanel" plus the location, and it holds the
                    // panel name control plus eight numbered slot groups.
                    var regs = new ControlGroup(c.ToControlGroupId(p + captionSet), captionSet);
                    path.AddControlGroup(regs);
                    regs.AddControl(p + ".PanelName");

                    // n runs from 1 to 8 inclusive, which gives exactly eight slot groups per bus
                    // type and 40 across the five types.
                    for (var n = 1; n <= 8; n++)
                    {
                        // Unlike the other groups, this id is built with the ControlGroupId
                        // constructor directly, from the specifier's regularity and regular plus
                        // the slot number n. The name part joins the panel prefix, the location
                        // and the bus name, for example
                        // "StripControls.UpperPanels.AuxPanelSurface.Aux" for an Aux slot at
                        // Surface. The eight slots share that name string and differ only by n.
                        var reg = new ControlGroup(new ControlGroupId(p + captionSet + "." + rn, c.Regularity, c.Regular, n), captionSet);
                        regs.AddControlGroup(reg);

                        // The five controls below go into every slot whatever the bus type. They
                        // share the panel prefix, so the same control names repeat across all
                        // eight slots and differ only by the slot group that holds them.
                        reg.AddControl(p + ".PathName");
                        reg.AddControl(p + ".PathRegular");
                        reg.AddControl(p + ".IsSelected");
                        reg.AddControl(p + ".IsRoutedTo");
                        reg.AddControl(p + ".IsAvailable");

                        // The three checks run in order and only the first one that is true adds
                        // its controls. A bus type for which none of them returns true keeps only
                        // the five common controls.
                        if (PathRegularityConfig.IsMixMinus(r))
                        {
                            // Mix-minus slots add one subtractive routing flag, which gives six
                            // controls per slot.
                            reg.AddControl(p + ".RoutesSubtractively");
                        }
                        else if (PathRegularityConfig.IsAux(r))
                        {
                            // Aux slots add feed point, pan width, pan position and level, which
                            // gives nine controls per slot.
                            reg.AddControl(p + ".FeedPoint");
                            reg.AddControl(p + ".PanWidth");
                            reg.AddControl(p + ".PanPos");
                            reg.AddControl(p + ".Level");
                        }
                        else if (PathRegularityConfig.IsStem(r))
                        {
                            // Stem slots add feed point and level but no pan controls, which gives
                            // seven controls per slot.
                            reg.AddControl(p + ".FeedPoint");
                            reg.AddControl(p + ".Level");
                        }
                    }
                }


                // upperPanels holds three controls for each of fader, master, track bus, stem,
                // mix-minus and aux: a selected flag, the Off side of that item's
                // select-or-protect switch, and a button control. RoutesSelected comes last.
                var upperPanels = new ControlGroup(c.ToControlGroupId("StripControls.UpperPanels" + captionSet), captionSet);
                path.AddControlGroup(upperPanels);

                upperPanels
                    .AddControl("StripControls.UpperPanels.FaderSelected")
                    .AddControl("SelectOrProtectFader.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.UpperPanelButtons.FaderMuteLed")
                    .AddControl("StripControls.UpperPanels.MasterSelected")
                    .AddControl("SelectOrProtectMaster.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.UpperPanelButtons.MasterRouteInRegulars")
                    .AddControl("StripControls.UpperPanels.TrackBusSelected")
                    .AddControl("SelectOrProtectTrackBus.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.UpperPanelButtons.TrackRouteInRegulars")
                    .AddControl("StripControls.UpperPanels.StemSelected")
                    .AddControl("SelectOrProtectStem.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.UpperPanelButtons.StemRouteInRegulars")
                    .AddControl("StripControls.UpperPanels.MixMinusSelected")
                    .AddControl("SelectOrProtectMixMinus.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.UpperPanelButtons.MixMinusRouteInRegulars")
                    .AddControl("StripControls.UpperPanels.AuxSelected")
                    .AddControl("SelectOrProtectAux.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.UpperPanelButtons.AuxRouteInRegulars")
                    .AddControl("StripControls.UpperPanels.RoutesSelected")
                    ;


                // lowerPanel only holds the context panels added below and gets no controls of its
                // own.
                var lowerPanel = new ControlGroup(c.ToControlGroupId("StripControls.LowerPanel" + captionSet), captionSet);
                path.AddControlGroup(lowerPanel);

                var eqPanel = new ControlGroup(c.ToControlGroupId("StripControls.EQContextPanel" + captionSet), captionSet);
                lowerPanel.AddControlGroup(eqPanel);
                // The EQ Off switch control comes first in this group, ahead of the filter and
                // band graph controls.
                eqPanel
                    .AddControl("SelectOrProtectEQ.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.LowerPanel.EQ.HPFGraph")
                    .AddControl("StripControls.LowerPanel.EQ.LPFGraph")
                    .AddControl("StripControls.LowerPanel.EQ.Band1Graph")
                    .AddControl("StripControls.LowerPanel.EQ.Band2Graph")
                    .AddControl("StripControls.LowerPanel.EQ.Band3Graph")
                    .AddControl("StripControls.LowerPanel.EQ.Band4Graph");

                // The pan panel starts with the panner Off switch, followed by the six axis graph
                // controls and the theta pan mode and graph controls.
                var panPanel = new ControlGroup(c.ToControlGroupId("StripControls.PanContextPanel" + captionSet), captionSet);
                lowerPanel.AddControlGroup(panPanel);
                panPanel
                    .AddControl("SelectOrProtectPanner.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.LowerPanel.Pan.GraphLeftRight")
                    .AddControl("StripControls.LowerPanel.Pan.GraphWidth")
                    .AddControl("StripControls.LowerPanel.Pan.GraphFrontRear")
                    .AddControl("StripControls.LowerPanel.Pan.GraphDepth")
                    .AddControl("StripControls.LowerPanel.Pan.GraphBottomTop")
                    .AddControl("StripControls.LowerPanel.Pan.GraphHeight")
                    .AddControl("StripControls.LowerPanel.ThetaPanMode")
                    .AddControl("StripControls.LowerPanel.ThetaPanGraph.Angle")
                    .AddControl("StripControls.LowerPanel.ThetaPanGraph.Spread")
                    .AddControl("StripControls.LowerPanel.ThetaPanGraph.Width")
                    .AddControl("StripControls.LowerPanel.ThetaPanGraph.HasRearPanWidth")
                    ;

                // A single dynaPanel holds both dynamics sections, so after the loop it carries 26
                // controls for Dyn1 followed by 26 for Dyn2.
                var dynaPanel = new ControlGroup(c.ToControlGroupId("StripControls.DynamicsContextPanel" + captionSet), captionSet);
                lowerPanel.AddControlGroup(dynaPanel);

                foreach (var d in new [] { "StripControls.LowerPanel.Dyn1", "StripControls.LowerPanel.Dyn2" })
                {
                    // The switch is chosen by suffix: "StripControls.LowerPanel.Dyn1" ends with
                    // Dyn1 and takes the Dynamics1 switch, while any other entry, here only Dyn2,
                    // takes the Dynamics2 switch.
                    var dSelect = d.EndsWith("Dyn1") ? "SelectOrProtectDynamics1.TwoToOneSwitch.OffFunctionControl" : "SelectOrProtectDynamics2.TwoToOneSwitch.OffFunctionControl";

                    dynaPanel
                        .AddControl(dSelect, functionRegular: f, location: AssignerControlLocation.Surface)
                        .AddControl(d + ".CompLimiterIn")
                        .AddControl(d + ".GateIn")
                        .AddControl(d + ".DeEsserIn")
                        .AddControl(d + ".DeEssMode")
                        .AddControl(d + ".LimiterMode")
                        .AddControl(d + ".CompDeEssGainMeter")
                        .AddControl(d + ".Comp.Threshold")
                        .AddControl(d + ".Comp.Ratio")
                        .AddControl(d + ".Comp.Knee")
                        .AddControl(d + ".Comp.MakeUp")
                        .AddControl(d + ".Limiter.Threshold")
                        .AddControl(d + ".Limiter.Ratio")
                        .AddControl(d + ".Limiter.Knee")
                        .AddControl(d + ".Limiter.MakeUp")
                        .AddControl(d + ".DeEsser.Threshold")
                        .AddControl(d + ".DeEsser.Ratio")
                        .AddControl(d + ".DeEsser.Knee")
                        .AddControl(d + ".Gate.Threshold")
                        .AddControl(d + ".Gate.Ratio")
                        .AddControl(d + ".Gate.Knee")
                        .AddControl(d + ".Gate.Depth")
                        .AddControl(d + ".Gate.InvertMode")
                        .AddControl(d + ".GateGainMeter")
                        .AddControl(d + ".GateStatusMeter.Value")
                        .AddControl(d + ".GateStatusMeter.Enabled")
                        ;
                }

                var insertPanel = new ControlGroup(c.ToControlGroupId("StripControls.InsertContextPanel" + captionSet), captionSet);
                lowerPanel.AddControlGroup(insertPanel);
                // The insert panel holds the insert Off switch, the insert state and FX controls,
                // and then the route info selections and list scroll position.
                insertPanel
                    .AddControl("SelectOrProtectInsert.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.LowerPanel.Insert.In")
                    .AddControl("StripControls.LowerPanel.Insert.SendRoutes")
                    .AddControl("StripControls.LowerPanel.Insert.ReturnRoutes")
                    .AddControl("StripControls.LowerPanel.Insert.FX.SelectedFX")
                    .AddControl("StripControls.LowerPanel.Insert.FX.FxOnOff")
                    .AddControl("StripControls.LowerPanel.Insert.FX.DSPDeallocated")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.ShowInputOutputRoutes")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.InputASelected")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.InputBSelected")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.OutputSelected")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.ShowInsertRoutes")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.SendSelected")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.ReturnSelected")
                    .AddControl("StripControls.LowerPanel.Insert.RouteInfo.RoutesListScrollPosition")
                    ;

                var delayPanel = new ControlGroup(c.ToControlGroupId("StripControls.DelayContextPanel" + captionSet), captionSet);
                lowerPanel.AddControlGroup(delayPanel);
                // The delay panel likewise starts with its Off switch, followed by the in, units
                // display and value controls.
                delayPanel
                    .AddControl("SelectOrProtectDelay.TwoToOneSwitch.OffFunctionControl", functionRegular: f, location: AssignerControlLocation.Surface)
                    .AddControl("StripControls.LowerPanel.Delay.In")
                    .AddControl("StripControls.LowerPanel.Delay.UnitsDisplay")
                    .AddControl("StripControls.LowerPanel.Delay.Value");

                // This lower-panel input group is separate from the input group built earlier; the
                // two ids differ by name, "StripControls.LowerPanel.Input" against
                // "StripControls.InputPanel".
                var inputPanel = new ControlGroup(c.ToControlGroupId("StripControls.LowerPanel.Input" + captionSet), captionSet);
                lowerPanel.AddControlGroup(inputPanel);
                inputPanel
                    .AddControl("StripControls.LowerPanel.Input.AmpValue")
                    .AddControl("StripControls.LowerPanel.Input.MicAmpValue")
                    .AddControl("StripControls.LowerPanel.Input.LineAmpValue")
                    .AddControl("StripControls.LowerPanel.Input.TrimValue")
                    .AddControl("StripControls.LowerPanel.Input.Format")
                    .AddControl("StripControls.LowerPanel.Input.Pad")
                    .AddControl("StripControls.LowerPanel.Input.Mute")
                    .AddControl("StripControls.LowerPanel.Input.48V")
                    .AddControl("StripControls.LowerPanel.Input.Solo")
                    .AddControl("StripControls.LowerPanel.Input.Polarity")
                    .AddControl("StripControls.LowerPanel.Input.Mode")
                    .AddControl("StripControls.LowerPanel.Input.ARoutes")
                    .AddControl("StripControls.LowerPanel.Input.BRoutes");

                var outputPanel = new ControlGroup(c.ToControlGroupId("StripControls.LowerPanel.OutputSection" + captionSet), captionSet);
                // Attached to path directly, so this group sits beside lowerPanel in the tree
                // rather than inside it.
                path.AddControlGroup(outputPanel);
                outputPanel
                    .AddControl("StripControls.LowerPanel.OutputSection.Routes");

                // The info panel and the path events panel also hang directly off path.
                var infoPanel = new ControlGroup(c.ToControlGroupId("StripControls.InfoPanel" + captionSet), captionSet);
                path.AddControlGroup(infoPanel);
                infoPanel
                    .AddControl("StripControls.InfoPanel.PathName")
                    .AddControl("StripControls.InfoPanel.PathEyeconix")
                    .AddControl("StripControls.InfoPanel.PathColour")
                    .AddControl("StripControls.InfoPanel.DspDeallocated");

                var eventPanel = new ControlGroup(c.ToControlGroupId("StripControls.PathEventsContextPanel" + captionSet), captionSet);
                path.AddControlGroup(eventPanel);
                eventPanel
                    .AddControl("StripControls.PathEvents.Selected");



                // stripFP, its section, sub-section and page form a four-level chain in which only
                // the innermost page group receives controls. Each level gets its own id from a
                // distinct name plus the location.
                var stripFP = new ControlGroup(c.ToControlGroupId("StripControls.StripFP" + captionSet), captionSet);
                path.AddControlGroup(stripFP);

                var stripSection = new ControlGroup(c.ToControlGroupId("StripControls.StripFP.Section" + captionSet), captionSet);
                stripFP.AddControlGroup(stripSection);

                var stripSubSection = new ControlGroup(c.ToControlGroupId("StripControls.StripFP.SubSection" + captionSet), captionSet);
                stripSection.AddControlGroup(stripSubSection);

                var stripPage = new ControlGroup(c.ToControlGroupId("StripControls.StripFP.Page" + captionSet), captionSet);
                stripSubSection.AddControlGroup(stripPage);

                // The page gets the title, the three corner switches with their labels, the
                // encoder with its press action and two labels, and the fader backstop.
                stripPage
                    .AddControl("StripFP.FPAdaptor.Title")
                    .AddControl("StripFP.FPAdaptor.TopLeftSwitch")
                    .AddControl("StripFP.FPAdaptor.TopLeftLabel")
                    .AddControl("StripFP.FPAdaptor.Encoder")
                    .AddControl("StripFP.FPAdaptor.EncoderPress")
                    .AddControl("StripFP.FPAdaptor.EncoderLabel")
                    .AddControl("StripFP.FPAdaptor.EncoderPressLabel")
                    .AddControl("StripFP.FPAdaptor.FaderBackstop")
                    .AddControl("StripFP.FPAdaptor.BottomLeftSwitch")
                    .AddControl("StripFP.FPAdaptor.BottomLeftLabel")
                    .AddControl("StripFP.FPAdaptor.BottomRightSwitch")
                    .AddControl("StripFP.FPAdaptor.BottomRightLabel");

            }
        }
    }
}
