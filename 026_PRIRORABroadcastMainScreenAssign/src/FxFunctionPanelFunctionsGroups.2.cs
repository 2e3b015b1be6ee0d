using System.Collections.Generic;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class FxFunctionPanelFunctionsGroups : DetailsFPFunctionsGroupBuilder
    {
        #region Effects

        /// <summary>
        /// Takes insert rack object builder events and does nothing with them. Because the body is
        /// empty, adding this handler to an event or removing it has no effect on the panel.
        /// </summary>
        private void OnInsertRackObjectBuilt(object sender, InsertRackObjectBuilder.InsertRackObjectBuilderEventArgs e)
        {
        }

        /// <summary>
        /// Builds the swappers that switch each effects slot's front-panel section to match the
        /// effect type loaded in that slot. The "BayFPFunctions.FX" and "FXSection" names, the slot
        /// info and the blank section id are passed to every swapper in the same way, so only the
        /// slot differs between them.
        /// </summary>
        private void CreateEffectSlotSwappers()
        {
            // One swapper is built per slot that the FX slot regularity reports. If that sequence
            // is empty, no swapper is created and this method does nothing. Each pass builds a new
            // dictionary, so swappers never share a map instance.
            foreach (var info in AssignerRegularityHelper.AllRegulars(AssignerRegularity.FxSlotRegularity))
            {
                // Each effect type is mapped to the name of the panel section shown when that type
                // is loaded in the slot. Both Empty and None map to the same no-effect section, so
                // a slot with nothing loaded looks the same whichever of the two values it
                // reports. Several names do not follow their keys' numbering. DynamicEQBandA maps
                // to DynamicEQ2 and DynamicEQBandB to DynamicEQ1. MultiTapDelay maps to
                // Multi2TapDelay, MultiTapDelay2 to Multi4TapDelay, and MultiTapDelay1 to
                // MultiTapDelay. Renaming or reordering these by pattern would change which
                // section the console shows. Because this is a collection initializer, each entry
                // is added with Add, and a repeated key throws ArgumentException as soon as the
                // swapper is built. Each new effect type needs its own entry here. The section
                // strings are matched by name only, so a misspelling is not caught when this
                // compiles.
                var functionPanelSwapper = new EffectSlotGroupSwapper("BayFPFunctions.FX", "FXSection", info, BayBlankFPSectionFunctionGroup.Id,
                    new Dictionary<EffectsRackType, string>
                    {
                        { EffectsRackType.Empty, "FXBayFPSection.NoEffect" },
                        { EffectsRackType.None, "FXBayFPSection.NoEffect" },
                        { EffectsRackType.AllPassFilter, "FXBayFPSection.AllPass" },
                        { EffectsRackType.AmbisonicsDecoder, "FXBayFPSection.AmbisonicsDecoder" },
                        { EffectsRackType.AmbisonicsDecoder2, "FXBayFPSection.AmbisonicsDecoder2" },
                        { EffectsRackType.AmbisonicsEncoder, "FXBayFPSection.AmbisonicsEncoder" },
                        { EffectsRackType.AmbisonicsTranscoder, "FXBayFPSection.AmbisonicsTranscoder" },
                        { EffectsRackType.AmpCabSim, "FXBayFPSection.AmpCab" },
                        { EffectsRackType.BassDrive, "FXBayFPSection.BassAmp" },
                        { EffectsRackType.BinauralRenderer1, "FXBayFPSection.BinauralRendererSmall" },
                        { EffectsRackType.BinauralRenderer2, "FXBayFPSection.BinauralRendererMedium" },
                        { EffectsRackType.BinauralRenderer3, "FXBayFPSection.BinauralRendererLarge" },
                        { EffectsRackType.Blits, "FXBayFPSection.BlitsGenerator" },
                        { EffectsRackType.BusComp, "FXBayFPSection.BusComp" },
                        { EffectsRackType.BbcPpmAnalyser, "FXBayFPSection.BbcPpm" },
                        { EffectsRackType.ChorusSplitBand, "FXBayFPSection.ChorusBandSplit" },
                        { EffectsRackType.ChorusGuitar, "FXBayFPSection.ChorusGuitar" },
                        { EffectsRackType.ChorusStereo, "FXBayFPSection.ChorusStereo" },
                        { EffectsRackType.ChorusVocal, "FXBayFPSection.ChorusVocal" },
                        { EffectsRackType.DeEsser, "FXBayFPSection.DeEsser" },
                        { EffectsRackType.DeNoiser, "FXBayFPSection.DeNoiser" },
                        { EffectsRackType.DownMixerMonoOut, "FXBayFPSection.DownMixerMono" },
                        { EffectsRackType.DownMixerStereoOut, "FXBayFPSection.DownMixerStereo" },
                        { EffectsRackType.DynamicEQ, "FXBayFPSection.DynamicEQ" },
                        { EffectsRackType.DynamicEQBandA, "FXBayFPSection.DynamicEQ2" },
                        { EffectsRackType.DynamicEQBandB, "FXBayFPSection.DynamicEQ1" },
                        { EffectsRackType.Enhancer, "FXBayFPSection.Enhancer" },
                        { EffectsRackType.FftAnalyser, "FXBayFPSection.FFTAnalyser" },
                        { EffectsRackType.FlangerSplitBand, "FXBayFPSection.FlangerBandsplit" },
                        { EffectsRackType.FlangerClassic, "FXBayFPSection.FlangerClassic" },
                        { EffectsRackType.FlangerEnvelope, "FXBayFPSection.FlangerEnvelope" },
                        { EffectsRackType.FlangerPanning, "FXBayFPSection.FlangerPanning" },
                        { EffectsRackType.FunctionGenerator, "FXBayFPSection.FuncGenPlus" },
                        { EffectsRackType.GEQ, "FXBayFPSection.GraphicEQ" },
                        { EffectsRackType.Lissajous, "FXBayFPSection.LissajousPhaseScope" },
                        { EffectsRackType.LongBasicDelay, "FXBayFPSection.LongBasicDelay" },
                        { EffectsRackType.LoudnessMeter, "FXBayFPSection.LoudnessMeter" },
                        { EffectsRackType.Jellyfish, "FXBayFPSection.JellyfishPhaseScope" },
                        { EffectsRackType.ListenMic, "FXBayFPSection.ListenMicComp" },
                        { EffectsRackType.LtRtDecoder, "FXBayFPSection.LtRtDecoder" },
                        { EffectsRackType.LtRtDownMixer, "FXBayFPSection.LtRtDownMixer" },
                        { EffectsRackType.MatrixMixer1, "FXBayFPSection.MatrixMixerSmall" },
                        { EffectsRackType.MatrixMixer2, "FXBayFPSection.MatrixMixerLarge" },
                        { EffectsRackType.MEQ8, "FXBayFPSection.MEQ8" },
                        { EffectsRackType.MEQ16, "FXBayFPSection.MEQ16" },
                        { EffectsRackType.MEQ24, "FXBayFPSection.MEQ24" },
                        { EffectsRackType.MultiTapDelay, "FXBayFPSection.Multi2TapDelay" },
                        { EffectsRackType.MultiTapDelay2, "FXBayFPSection.Multi4TapDelay" },
                        { EffectsRackType.MultiTapDelay1, "FXBayFPSection.MultiTapDelay" },
                        { EffectsRackType.MultiBandCopmressor, "FXBayFPSection.MultiBandComp" },
                        { EffectsRackType.ParametricEQ, "FXBayFPSection.ParametricEQ" },
                        { EffectsRackType.ParametricEQ6, "FXBayFPSection.Parametric6EQ" },
                        { EffectsRackType.PhaserClassic, "FXBayFPSection.PhaserClassic" },
                        { EffectsRackType.PingPongDelay, "FXBayFPSection.PingPongDelay" },
                        { EffectsRackType.PitchShifter, "FXBayFPSection.PitchShifter" },
                        { EffectsRackType.PostProductionGate, "FXBayFPSection.RackGate" },
                        { EffectsRackType.PureReverb, "FXBayFPSection.LeVerb" },
                        { EffectsRackType.ReverbDegen, "FXBayFPSection.ReverbDegen" },
                        { EffectsRackType.ReverbGated, "FXBayFPSection.ReverbGated" },
                        { EffectsRackType.ReverbHallAmbient, "FXBayFPSection.ReverbHallAmbient" },
                        { EffectsRackType.PostProductionHallCathedral, "FXBayFPSection.ReverbHallCathedral" },
                        { EffectsRackType.ReverbHallRecordingRoom, "FXBayFPSection.ReverbHallRecordingRoom" },
                        { EffectsRackType.ReverbHallStadium, "FXBayFPSection.ReverbHallStadium" },
                        { EffectsRackType.ReverbHallTight, "FXBayFPSection.ReverbHallTight" },
                        { EffectsRackType.Plate, "FXBayFPSection.ReverbPlate" },
                        { EffectsRackType.ShortBasicDelay, "FXBayFPSection.ShortBasicDelay" },
                        { EffectsRackType.SignalDetector, "FXBayFPSection.SignalDetector" },
                        { EffectsRackType.SimpleDelay, "FXBayFPSection.SimpleDelay" },
                        { EffectsRackType.ShortSimpleDelay, "FXBayFPSection.ShortSimpleDelay" },
                        { EffectsRackType.SplMeter, "FXBayFPSection.SPLMeter" },
                        { EffectsRackType.StereoIdentGenerator, "FXBayFPSection.StereoIdentGenerator" },
                        { EffectsRackType.Summer, "FXBayFPSection.Summer" },
                        { EffectsRackType.TapeEcho, "FXBayFPSection.TapeEcho" },
                        { EffectsRackType.TransientShaper, "FXBayFPSection.TransientShaper" },
                        { EffectsRackType.TruePeakMeter, "FXBayFPSection.TruePeakMeter" },
                        { EffectsRackType.UpMixerMonoOut, "FXBayFPSection.UpMixer" },
                        { EffectsRackType.Vhd, "FXBayFPSection.Vhd" }
                    });
            }
        }

        #endregion
    }
}
