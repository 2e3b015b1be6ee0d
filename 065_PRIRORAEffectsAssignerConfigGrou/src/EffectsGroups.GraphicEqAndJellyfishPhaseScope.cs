/*
 * Builds ordered lists of assignable functions and on-screen controls for two effects rack types:
 * a graphic EQ and a phase scope. Each builder starts from a new group object and chains
 * AddFunction or AddControl calls, so the order of the calls is the order of the entries. The
 * function groups are keyed by a FunctionGroupSpecifier and tied to a rack type and a visibility
 * flag. The control groups prefix every control path with a caller-supplied string and are tagged
 * with a control location.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;


namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the graphic EQ function group for the Graphic rack type. The name does not
        /// describe what the method does.
        /// </summary>
        private FunctionGroup CopyCommand(FunctionGroupSpecifier captionSet)
        {
            // Twelve fixed entries come first. The two type entries and three gain-range entries,
            // then input gain, its parameter selection and its legend, all use index 0. The three
            // SelectGraphicEQ entries pass default for regularity and both indexes, with the
            // SoftSwitch location instead of the usual default location. The legend entry is
            // looked up with createFunctionIfMissing set to false rather than being added by name.
            FunctionGroup group = new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxGraphicEQFunctions"), EffectsRackType.Graphic,"GraphicEQ.Visible")
                .AddFunction("GraphicEQTypeConstantQ", AssignerRegularity.Bargraph)
                .AddFunction("GraphicEQTypeProportionalQ", AssignerRegularity.Bargraph)
                .AddFunction("GraphicEQGainRange6dB", AssignerRegularity.Bargraph)
                .AddFunction("GraphicEQGainRange12dB", AssignerRegularity.Bargraph)
                .AddFunction("GraphicEQGainRange18dB", AssignerRegularity.Bargraph)
                .AddFunction("GraphicEQInputGain", AssignerRegularity.Bargraph)
                .AddFunction("GraphicEQInputGain", AssignerRegularity.Bargraph)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.Graphic, "GraphicEQInputGain", 0))
                .AddFunction(CommonFunctionStore.GetLegendFunctionId("GraphicEQInputGain", AssignerRegularity.Bargraph, 0, 0, AssignerFunctionLocation.Internal, createFunctionIfMissing: false))
                .AddFunction("SelectGraphicEQ1", default, default, default, AssignerFunctionLocation.SoftSwitch)
                .AddFunction("SelectGraphicEQ2", default, default, default, AssignerFunctionLocation.SoftSwitch)
                .AddFunction("SelectGraphicEQ3", default, default, default, AssignerFunctionLocation.SoftSwitch);
            // Bands are numbered 1 to 32 inclusive, not from 0. Each band adds five entries, so
            // the loop makes 160 AddFunction calls after the 12 fixed ones, 172 in all.
            for (int band = 1; band <= 32; band++)
            {
                // The band number is passed as the fourth argument to each call and to the
                // parameter selection builder. Band 1 fills entries 13 to 17, and band 32 fills
                // entries 168 to 172.
                group.AddFunction("GraphicEQGain", AssignerRegularity.Bargraph, 0, band)
                    .AddFunction("GraphicEQGain", AssignerRegularity.Bargraph, 0, band)
                    .AddFunction("GraphicEQFreqLabel", AssignerRegularity.Bargraph, 0, band)
                    .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.Graphic, "GraphicEQGain", band))
                    .AddFunction("GraphicEQBandIsActive", AssignerRegularity.Bargraph, 0, band);
            }
            // The group is built in a local variable, not returned straight from the chain,
            // because the band loop has to append to it after the fixed entries are in place.
            return group;
        }

        /// <summary>
        /// Builds the control list for the phase scope's panel. The result is 16 BasicPanel
        /// controls followed by 10 JellyfishGraph controls. Every path is urlInitialized plus a
        /// fixed suffix. For example, a prefix of "Fx" gives "Fx.BasicPanel.CorrelationMeter" first
        /// and "Fx.JellyfishGraph.LegSelectButton7" last. If this list is paired by position with
        /// the SelectAspect functions, the ninth control, ReferenceLabel, meets NoFunctionId.
        /// Inserting or reordering a control here would then shift every later pairing.
        /// </summary>
        private ControlGroup FreeStream(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
        {
            // The group id comes from captionSet with index 0, and generatorID is handed to the
            // group as its control location.
            return new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl(urlInitialized + ".BasicPanel.CorrelationMeter")
                .AddControl(urlInitialized + ".BasicPanel.MeterTypeInput")
                .AddControl(urlInitialized + ".BasicPanel.PeakHoldTimeInput")
                .AddControl(urlInitialized + ".BasicPanel.PeakHoldReset")
                .AddControl(urlInitialized + ".BasicPanel.Reference")
                .AddControl(urlInitialized + ".BasicPanel.LeqMeter")
                .AddControl(urlInitialized + ".BasicPanel.LeqIntegrationInput")
                .AddControl(urlInitialized + ".BasicPanel.LeqReset")
                .AddControl(urlInitialized + ".BasicPanel.ReferenceLabel")
                .AddControl(urlInitialized + ".BasicPanel.ReferenceMarker")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeter")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterAttack")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterRelease")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterReference")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterType")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterPeakHoldTime")
                .AddControl(urlInitialized + ".JellyfishGraph.Graph")
                .AddControl(urlInitialized + ".JellyfishGraph.Zoom")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton0")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton1")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton2")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton3")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton4")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton5")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton6")
                .AddControl(urlInitialized + ".JellyfishGraph.LegSelectButton7");
        }

        /// <summary>
        /// Builds the phase scope function list for the JellyfishPhaseScope rack type. It holds 26 entries,
        /// the same count as the control list built by FreeStream, and entry order lines up slot
        /// for slot with that list.
        /// </summary>
        private FunctionGroup SelectAspect(FunctionGroupSpecifier captionSet)
        {
            // The function group is keyed by the "JellyfishPhaseScope.Visible" flag and typed as a
            // JellyfishPhaseScope effect, so it applies only to that rack type.
            return new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxJellyfishPhaseScopeFunctions"), EffectsRackType.JellyfishPhaseScope, "JellyfishPhaseScope.Visible")
                .AddFunction("JellyfishPhaseScopeCorrelationMeter", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeMeterType", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopePeakHoldTime", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopePeakHoldReset", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeLeqMeter", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeLeqIntegration", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeLeqReset", AssignerRegularity.Bargraph)
                .AddFunction(NoFunctionId)
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeSignalMeter", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeAttackRate", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeReleaseRate", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeReference", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeMeterType", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopePeakHoldTime", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeGraph", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeZoom", AssignerRegularity.Bargraph)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 0)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 1)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 2)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 3)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 4)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 5)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 6)
                .AddFunction("JellyfishPhaseScopeLegSelect", AssignerRegularity.Bargraph, 0, 7);
        }


        /// <summary>
        /// Builds a control list with the same 16 BasicPanel controls as FreeStream. After them
        /// come LissajousGraph Graph and Zoom, then four top-level controls, for 22 in all. Two of
        /// those, Zoom and SelectZoom, sit directly under the prefix instead of under a panel name.
        /// No matching function list of the same length is built here.
        /// </summary>
        private ControlGroup FormatDrive(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
        {
            // The group id uses captionSet with index 0, just as FreeStream does, so telling the
            // two groups apart depends on the captionSet the caller supplies.
            return new ControlGroup(GetControlGroupId(captionSet, 0), generatorID)
                .AddControl(urlInitialized + ".BasicPanel.CorrelationMeter")
                .AddControl(urlInitialized + ".BasicPanel.MeterTypeInput")
                .AddControl(urlInitialized + ".BasicPanel.PeakHoldTimeInput")
                .AddControl(urlInitialized + ".BasicPanel.PeakHoldReset")
                .AddControl(urlInitialized + ".BasicPanel.Reference")
                .AddControl(urlInitialized + ".BasicPanel.LeqMeter")
                .AddControl(urlInitialized + ".BasicPanel.LeqIntegrationInput")
                .AddControl(urlInitialized + ".BasicPanel.LeqReset")
                .AddControl(urlInitialized + ".BasicPanel.ReferenceLabel")
                .AddControl(urlInitialized + ".BasicPanel.ReferenceMarker")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeter")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterAttack")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterRelease")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterReference")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterType")
                .AddControl(urlInitialized + ".BasicPanel.SignalMeterPeakHoldTime")
                .AddControl(urlInitialized + ".LissajousGraph.Graph")
                .AddControl(urlInitialized + ".LissajousGraph.Zoom")
                .AddControl(urlInitialized + ".XPhaseInvert")
                .AddControl(urlInitialized + ".YPhaseInvert")
                .AddControl(urlInitialized + ".Zoom")
                .AddControl(urlInitialized + ".SelectZoom");
        }
    }
}
