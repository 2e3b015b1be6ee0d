/*
 * Builds the assigner configuration for three ambisonics effects: two decoder function groups, one
 * encoder function group, and two control groups. Each function builder creates an
 * EffectFunctionGroup whose id comes from the specifier plus a fixed suffix and which is tagged
 * with a rack type, then appends one entry per selectable option, most of them irregular
 * treatment-state entries. Continuous parameters get a plain entry followed by a selection
 * function from EffectsParamsGroups for the same name. The control builders turn a prefix into
 * dotted control names, and RebuildAction and ConnectNetwork list their controls in the same order
 * as the entries of FormatContext and ExtractStream. The methods share no state, so they can be
 * called in any order.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the first decoder's group, 31 entries in all: input order and normalisation,
        /// roll, pitch and yaw with their selection functions, output target, multi-speaker decoder
        /// types, binaural virtual speaker arrays, HRTF data sets and shelf frequencies. Each
        /// choice-like setting gets one entry per value, named Parameter.Value, rather than one
        /// entry with a range.
        /// </summary>
        private FunctionGroup FormatActivator(FunctionGroupSpecifier captionSet)
        {
            // The cast types the start of the chain as FunctionGroup, so the var and the returned
            // value match the method's return type. Roll, Pitch and Yaw are each followed by a
            // selection function built for the same name and the AmbisonicsDecoder rack type.
            var assignableGroup = ((FunctionGroup)new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxAmbisonicsDecoder"), EffectsRackType.AmbisonicsDecoder))
            .AddFunction("AmbisonicsDecoderInputOrder.FurseMalham", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderInputOrder.AmbisonicChannelNumber", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)

            .AddFunction("AmbisonicsDecoderInputNorm.FurseMalham", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderInputNorm.Normalised3D", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderInputNorm.SemiNormalised3D", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            
            .AddFunction("AmbisonicsDecoderRoll", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsDecoder, "AmbisonicsDecoderRoll"))
            .AddFunction("AmbisonicsDecoderPitch", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsDecoder, "AmbisonicsDecoderPitch"))
            .AddFunction("AmbisonicsDecoderYaw", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsDecoder, "AmbisonicsDecoderYaw"))

            .AddFunction("AmbisonicsDecoderOutputTarget.MultiSpeaker", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderOutputTarget.Binaural", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("SelectAmbisonicsDecoderMultiSpeaker", captionSet.Regularity, captionSet.Regular, 0, AssignerFunctionLocation.EffectSelection)
            .AddFunction("SelectAmbisonicsDecoderBinaural", captionSet.Regularity, captionSet.Regular, 0, AssignerFunctionLocation.EffectSelection)
            .AddFunction("AmbisonicsDecoderMultiSpeakerDecType.Emigrator", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderMultiSpeakerDecType.Decopro", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderMultiSpeakerDecType.Wigware", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)

            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.TwoDimRegular4", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.TwoDimRegular8", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.TwoDimRegular12", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.TwoDimRegular24", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            
            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.ThreeDimRegular6", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.ThreeDimRegular8", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralVirtualSpeakerArray.ThreeDimRegular12", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            
            .AddFunction("AmbisonicsDecoderBinauralHrtfData.MitCompact", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralHrtfData.FhkNeumannKu100", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)

            .AddFunction("AmbisonicsDecoderBinauralShelfFreq.Centre400Hz", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralShelfFreq.Centre500Hz", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralShelfFreq.Centre600Hz", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsDecoderBinauralShelfFreq.Centre700Hz", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState);

            // The two Select entries in the chain above are the only ones in this file placed at
            // EffectSelection and taking their regularity and Regular value from the specifier.
            // Every other entry is fixed at Irregular with zeros and does not vary with the
            // caller.
            return assignableGroup;
        }

        /// <summary>
        /// Builds a control group whose id comes from GetControlGroupId(captionSet) and whose
        /// location is generatorID, holding 18 controls named prefix.Suffix. For example, a prefix
        /// of "Dec2" gives "Dec2.FuMaOrder" first and "Dec2.MultiSpk51" last.
        /// </summary>
        private ControlGroup RebuildAction(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
        {
            // The 18 suffixes follow, one for one and in the same order, the 18 entries that
            // FormatContext adds, running from order and normalisation through Nfc, mode and
            // dual-band settings to the speaker format. Nothing in the code ties the two lists
            // together, so a control added here needs a matching entry added there by hand.
            return new ControlGroup(GetControlGroupId(captionSet), generatorID)
             .AddControl($"{urlInitialized}.FuMaOrder")
             .AddControl($"{urlInitialized}.AcnOrder")
             .AddControl($"{urlInitialized}.NormFuMa")
             .AddControl($"{urlInitialized}.Norm3D")
             .AddControl($"{urlInitialized}.SemiNorm3D")
             .AddControl($"{urlInitialized}.FirstOrder")
             .AddControl($"{urlInitialized}.SecondOrder")
             .AddControl($"{urlInitialized}.NfcEnable")
             .AddControl($"{urlInitialized}.NfcDistance")
             .AddControl($"{urlInitialized}.SelectNfcDistance")
             .AddControl($"{urlInitialized}.InPhaseMode")
             .AddControl($"{urlInitialized}.DualBandMode")
             .AddControl($"{urlInitialized}.DualBandFreq")
             .AddControl($"{urlInitialized}.SelectDualBandFreq")
             .AddControl($"{urlInitialized}.DualBandHfBalance")
             .AddControl($"{urlInitialized}.SelectDualBandHfBalance")
             .AddControl($"{urlInitialized}.MultiSpk40")
             .AddControl($"{urlInitialized}.MultiSpk51");
        }

        /// <summary>
        /// Builds the second decoder's group with 18 entries: input order and normalisation, first
        /// or second order, Nfc enable and distance, InPhase or DualBand mode with DualBandFreq and
        /// DualBandHfBal, and the Standard40 or Standard51 speaker format.
        /// </summary>
        private FunctionGroup FormatContext(FunctionGroupSpecifier captionSet)
        {
            // This uses its own group id and rack type (AmbisonicsDecoderNew), so it stays separate
            // from the first decoder's group even though both share the input-format option names.
            var assignableGroup = ((FunctionGroup)new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxAmbisonicsDecoder2"), EffectsRackType.AmbisonicsDecoderNew))
             .AddFunction("AmbisonicsDecoder2InputOrder.FurseMalham", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2InputOrder.AmbisonicChannelNumber", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)

             .AddFunction("AmbisonicsDecoder2InputNorm.FurseMalham", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2InputNorm.Normalised3D", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2InputNorm.SemiNormalised3D", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)

             .AddFunction("AmbisonicsDecoder2Order.First", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2Order.Second", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)

             .AddFunction("AmbisonicsDecoder2NfcEnable", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2NfcDistance", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsDecoderNew, "AmbisonicsDecoder2NfcDistance"))

             .AddFunction("AmbisonicsDecoder2Mode.InPhase", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2Mode.DualBand", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2DualBandFreq", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsDecoderNew, "AmbisonicsDecoder2DualBandFreq"))

             .AddFunction("AmbisonicsDecoder2DualBandHfBal", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsDecoderNew, "AmbisonicsDecoder2DualBandHfBal"))

             .AddFunction("AmbisonicsDecoder2MultiSpkFormat.Standard40", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
             .AddFunction("AmbisonicsDecoder2MultiSpkFormat.Standard51", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState);
            // NfcDistance, DualBandFreq and DualBandHfBal are the three entries in this group
            // followed by a selection function, and each of those functions gets the
            // AmbisonicsDecoderNew rack type, matching the group's own rack type.
            return assignableGroup;
        }

        /// <summary>
        /// Builds the encoder's control group with 11 controls: the six from the loop, then five
        /// format controls. The resulting order matches the order of ExtractStream's entries.
        /// </summary>
        private ControlGroup ConnectNetwork(string captionSet, string urlInitialized, AssignerControlLocation generatorID)
        {
            var controlGroup = new ControlGroup(GetControlGroupId(captionSet), generatorID);
            // Each name yields a value control and then its Select control. For example, a prefix
            // of "Enc" gives Enc.Azimuth, Enc.SelectAzimuth, Enc.Elevation, Enc.SelectElevation,
            // Enc.Gain and Enc.SelectGain.
            foreach(var url in new []{ "Azimuth", "Elevation", "Gain"})
            {
                controlGroup
                .AddControl($"{urlInitialized}.{url}")
                .AddControl($"{urlInitialized}.Select{url}");
            }
            // Normalisation controls come before order controls, the same order ExtractStream uses
            // for OutputNorm and OutputOrder. RebuildAction, by contrast, lists the order controls
            // first.
            controlGroup
            .AddControl($"{urlInitialized}.NormFuMa")
            .AddControl($"{urlInitialized}.Norm3D")
            .AddControl($"{urlInitialized}.SemiNorm3D")
            .AddControl($"{urlInitialized}.FuMaOrder")
            .AddControl($"{urlInitialized}.AcnOrder");
            return controlGroup;
        }

        /// <summary>
        /// Builds the encoder's group under the FxAmbisonicsEncoder suffix and the
        /// AmbisonicsEncoder rack type: three continuous parameters, each with a selection
        /// function, then three output normalisation options and two output order options, 11
        /// entries in all.
        /// </summary>
        private FunctionGroup ExtractStream(FunctionGroupSpecifier captionSet)
        {
            FunctionGroup encFunctionGroup = new EffectFunctionGroup(captionSet.ToFunctionGroupId("FxAmbisonicsEncoder"), EffectsRackType.AmbisonicsEncoder);
            // For "Azimuth" the loop adds AmbisonicsEncoderAzimuth and then the selection function
            // made for that same name, so each value entry is directly followed by its selector.
            foreach (var url in new []{ "Azimuth", "Elevation", "Gain"})
            {
                encFunctionGroup.AddFunction($"AmbisonicsEncoder{url}", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState);
                // The parameter name comes from the same interpolation as the entry above, so the
                // selection function and its value entry always carry the same string.
                encFunctionGroup.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(captionSet, EffectsRackType.AmbisonicsEncoder, $"AmbisonicsEncoder{url}"));
            }
            // Unlike the two decoders, which expose input order and normalisation, the encoder
            // exposes output normalisation and output order.
            encFunctionGroup
            .AddFunction("AmbisonicsEncoderOutputNorm.FurseMalham", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsEncoderOutputNorm.Normalised3D", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsEncoderOutputNorm.SemiNormalised3D", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsEncoderOutputOrder.FurseMalham", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState)
            .AddFunction("AmbisonicsEncoderOutputOrder.AmbisonicChannelNumber", AssignerRegularity.Irregular, 0, 0, AssignerFunctionLocation.TreatmentState);
            return encFunctionGroup;
        }
    }
}
