/*
 * Builds the assigner definitions for three effects racks, a bus compressor, a band-split chorus
 * and a guitar chorus. Each rack gets a function group made from a FunctionGroupSpecifier and a
 * control group made from a group name, a control-name prefix and a location. Each builder returns
 * a new group, built by chained calls, on every call and shares no state with the others. For the
 * continuous parameters, a plain function is paired with a selection function made by
 * EffectsParamsGroups.MakeSimpleParamSelectionFunction from the same specifier, rack type and
 * parameter name. The control groups repeat that pairing as a plain control followed by a Select
 * control.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the bus compressor's function group, 29 entries in listed order. Five parameters,
        /// Mix, InputGain, Threshold, MakeUp and ScHpfFreq, are followed by a selection function
        /// that reuses the exact parameter string, so a rename must change both strings. Attack,
        /// release and ratio are not single parameters here: each choice is its own function (six
        /// attack, five release, three ratio entries), and like MomentaryScListen, UseExternalKey,
        /// Meter and In, none has a selection partner. Every plain entry passes regular 0, index 0,
        /// Pool regularity and Rack location, and the selection calls pass EffectsRackType.BusComp
        /// to match the group's own rack type.
        /// </summary>
        private FunctionGroup RegisterPane(FunctionGroupSpecifier specifier)
            => new EffectFunctionGroup(
                    specifier.ToFunctionGroupId("FxBusCompFunctions"),
                    EffectsRackType.BusComp,
                    "BusComp.Visible")
                .AddFunction("BusCompMomentaryScListen", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompUseExternalKey", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompMix", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BusComp, "BusCompMix"))
                .AddFunction("BusCompInputGain", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BusComp, "BusCompInputGain"))
                .AddFunction("BusCompThreshold", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BusComp, "BusCompThreshold"))
                .AddFunction("BusCompMakeUp", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BusComp, "BusCompMakeUp"))
                .AddFunction("BusCompAttackPointOneMs", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompAttackPointThreeMs", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompAttackOneMs", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompAttackThreeMs", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompAttackTenMs", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompAttackThirtyMs", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompReleasePointOneSec", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompReleasePointThreeSec", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompReleasePointSixSec", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompReleaseOnePointTwoSec", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompReleaseAuto", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompRatioTwo", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompRatioFour", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompRatioTwenty", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompMeter", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction("BusCompScHpfFreq", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BusComp, "BusCompScHpfFreq"))
                .AddFunction("BusCompIn", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack);

        /// <summary>
        /// Builds a 16-control group for a three-band modulation layout: Mix, then rate and depth
        /// for the Low, Mid and High bands, then BandMix, each immediately followed by its Select
        /// control. The names come from interpolating the prefix, so a prefix of "Chorus" yields
        /// "Chorus.Mix", "Chorus.SelectMix" and so on. The group id comes from
        /// GetControlGroupId(groupName), and location goes to the ControlGroup unchanged. The
        /// control suffixes line up, in name and order, with the 16 functions of the band-split
        /// chorus group below, eight parameters each followed by a selection.
        /// </summary>
        private ControlGroup UnregisterOutline(
            string groupName, string controlPrefix, AssignerControlLocation location)
        => new ControlGroup(GetControlGroupId(groupName), location)
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix")
                .AddControl($"{controlPrefix}.ModRateLow")
                .AddControl($"{controlPrefix}.SelectModRateLow")
                .AddControl($"{controlPrefix}.ModDepthLow")
                .AddControl($"{controlPrefix}.SelectModDepthLow")
                .AddControl($"{controlPrefix}.ModRateMid")
                .AddControl($"{controlPrefix}.SelectModRateMid")
                .AddControl($"{controlPrefix}.ModDepthMid")
                .AddControl($"{controlPrefix}.SelectModDepthMid")
                .AddControl($"{controlPrefix}.ModRateHigh")
                .AddControl($"{controlPrefix}.SelectModRateHigh")
                .AddControl($"{controlPrefix}.ModDepthHigh")
                .AddControl($"{controlPrefix}.SelectModDepthHigh")
                .AddControl($"{controlPrefix}.BandMix")
                .AddControl($"{controlPrefix}.SelectBandMix");

        /// <summary>
        /// Builds the band-split chorus function group: eight parameters, Mix, ModRate and ModDepth
        /// for each of the Low, Mid and High bands, and BandMix, each followed by its selection
        /// function, for 16 entries. Unlike the bus compressor, every function here has a selection
        /// partner, and all of them pass EffectsRackType.BandSplitChorus, matching the rack type
        /// given to the EffectFunctionGroup constructor. The id is made by
        /// specifier.ToFunctionGroupId from "FxChorusBandSplitFunctions", so each specifier gives
        /// its own id from the same base name. The stray semicolon on its own line ends the
        /// expression body.
        /// </summary>
        private FunctionGroup ResolveImage(FunctionGroupSpecifier specifier)
            => new EffectFunctionGroup(specifier.ToFunctionGroupId("FxChorusBandSplitFunctions"), EffectsRackType.BandSplitChorus, "ChorusBandSplit.Visible")
                .AddFunction("ChorusBandSplitMix", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitMix"))
                .AddFunction("ChorusBandSplitModRateLow", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitModRateLow"))
                .AddFunction("ChorusBandSplitModDepthLow", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitModDepthLow"))
                .AddFunction("ChorusBandSplitModRateMid", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitModRateMid"))
                .AddFunction("ChorusBandSplitModDepthMid", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitModDepthMid"))
                .AddFunction("ChorusBandSplitModRateHigh", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitModRateHigh"))
                .AddFunction("ChorusBandSplitModDepthHigh", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitModDepthHigh"))
                .AddFunction("ChorusBandSplitBandMix", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.BandSplitChorus, "ChorusBandSplitBandMix"))
                ;

        /// <summary>
        /// Builds a 15-control group: seven parameters (Mix, ModRate, ModDepth, Width and the three
        /// tone bands), each followed by its Select control, then a single BassModeButton with no
        /// Select partner. That shape matches the guitar chorus function group below, where
        /// ChorusGuitarBassMode is the one entry without a selection function. As with the other
        /// control builders, the prefix is joined to each suffix with a dot, the id comes from
        /// GetControlGroupId(groupName), and the location is passed through unchanged.
        /// </summary>
        private ControlGroup DisableDevice(
            string groupName, string controlPrefix, AssignerControlLocation location)
            => new ControlGroup(GetControlGroupId(groupName), location)
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix")
                .AddControl($"{controlPrefix}.ModRate")
                .AddControl($"{controlPrefix}.SelectModRate")
                .AddControl($"{controlPrefix}.ModDepth")
                .AddControl($"{controlPrefix}.SelectModDepth")
                .AddControl($"{controlPrefix}.Width")
                .AddControl($"{controlPrefix}.SelectWidth")
                .AddControl($"{controlPrefix}.ToneLow")
                .AddControl($"{controlPrefix}.SelectToneLow")
                .AddControl($"{controlPrefix}.ToneMid")
                .AddControl($"{controlPrefix}.SelectToneMid")
                .AddControl($"{controlPrefix}.ToneHigh")
                .AddControl($"{controlPrefix}.SelectToneHigh")
                .AddControl($"{controlPrefix}.BassModeButton");

        /// <summary>
        /// Each continuous parameter is followed by its selection function from
        /// EffectsParamsGroups.MakeSimpleParamSelectionFunction, and both take the same parameter
        /// name, so a rename must change both strings together. ChorusGuitarBassMode is a switch
        /// and gets no selection entry. That gives seven parameter and selection pairs plus one
        /// switch, fifteen functions in all, matching the fifteen controls declared for this rack's
        /// panel. Every entry uses regular 0, index 0, the Pool regularity and the Rack
        /// location, as the other racks in this file do.
        /// </summary>
        private FunctionGroup DeployDialog(FunctionGroupSpecifier specifier)
            => new EffectFunctionGroup(specifier.ToFunctionGroupId("FxChorusGuitarFunctions"), EffectsRackType.GuitarChorus, "ChorusGuitar.Visible")
                .AddFunction("ChorusGuitarMix", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarMix"))
                .AddFunction("ChorusGuitarModRate", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarModRate"))
                .AddFunction("ChorusGuitarModDepth", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarModDepth"))
                .AddFunction("ChorusGuitarWidth", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarWidth"))
                .AddFunction("ChorusGuitarToneLow", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarToneLow"))
                .AddFunction("ChorusGuitarToneMid", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarToneMid"))
                .AddFunction("ChorusGuitarToneHigh", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.GuitarChorus, "ChorusGuitarToneHigh"))
                .AddFunction("ChorusGuitarBassMode", regular: 0, index: 0, regularity: AssignerRegularity.Pool, location: AssignerFunctionLocation.Rack)
                ;

        /// <summary>
        /// Builds a 12-control group: Mix, ModRate, ModDepth and Width, each followed by its Select
        /// control, then four voice-count buttons, VoicesTwo, VoicesFour, VoicesSix and
        /// VoicesEight, which have no Select partners. The voice counts are split into one control
        /// per value, the same way the bus compressor splits its attack, release and ratio choices
        /// into one function per value. Like the other control builders, it makes a new
        /// ControlGroup whose id comes from GetControlGroupId(groupName) and whose control names
        /// are the prefix plus a dot and a fixed suffix.
        /// </summary>
        private ControlGroup JoinFile(
            string groupName, string controlPrefix, AssignerControlLocation location)
            => new ControlGroup(GetControlGroupId(groupName), location)
                .AddControl($"{controlPrefix}.Mix")
                .AddControl($"{controlPrefix}.SelectMix")
                .AddControl($"{controlPrefix}.ModRate")
                .AddControl($"{controlPrefix}.SelectModRate")
                .AddControl($"{controlPrefix}.ModDepth")
                .AddControl($"{controlPrefix}.SelectModDepth")
                .AddControl($"{controlPrefix}.Width")
                .AddControl($"{controlPrefix}.SelectWidth")
                .AddControl($"{controlPrefix}.VoicesTwo")
                .AddControl($"{controlPrefix}.VoicesFour")
                .AddControl($"{controlPrefix}.VoicesSix")
                .AddControl($"{controlPrefix}.VoicesEight");
    }
}
