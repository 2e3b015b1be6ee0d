/*
 * Builds the function-panel group swappers for the FX bay's effect slots. For every regular of the
 * EffectSlot regularity, a swapper is constructed with the same two section names, the slot's
 * info, the blank section group's id and a table from effect type to panel section name. The loop
 * is the whole flow: there is no shared state between iterations, and each swapper gets its own
 * table. The inserted-rack-object handler is declared in the same Effects region but has no
 * statements, so it adds nothing to the groups built here.
 */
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
        /// Handler with the object-sender and builder-event-args signature used by
        /// InsertRackObjectBuilder events. Its body is empty, so invoking it reads nothing from the
        /// event args and changes no state. Any work meant to follow the building of an insert rack
        /// object would go inside this method, next to the effect slot swappers it shares a region
        /// with.
        /// </summary>
        private void OnInsertRackObjectBuilt(object sender, InsertRackObjectBuilder.InsertRackObjectBuilderEventArgs e)
        {
        }

        /// <summary>
        /// Creates one EffectSlotGroupSwapper per effect slot regular and returns nothing. Every
        /// swapper is given the same literal arguments: "BayFPFunctions.FX" and "FXSection" as its
        /// first two strings, and BayBlankFPSectionFunctionGroup.Id as its fourth argument. Only
        /// the slot info from the regularity helper differs between them. The swapper is stored in
        /// a local and not used after construction, so anything it does must happen inside its
        /// constructor. Because the section strings are plain literals, renaming a panel section
        /// elsewhere means editing every matching string here by hand.
        /// </summary>
        private void CreateEffectSlotSwappers()
        {
            // AllRegulars is asked only for AssignerRegularity.EffectSlot, so swappers are made
            // for effect slots and for no other regularity. If it yields nothing, the loop body
            // never runs and no swapper or table is created. If it yields three slots, three
            // swappers are built, each with its own new dictionary built fresh on that pass. A
            // change to one slot's table after construction therefore cannot reach another slot's
            // table. Since the table is rebuilt on every pass, its entries are listed only once,
            // in the initializer below, and a new effect type added there applies to all slots.
            foreach (var info in AssignerRegularityHelper.AllRegulars(AssignerRegularity.EffectSlot))
            {
                // Each effect type is mapped to the name of the panel section shown when that type
                // is loaded in the slot. Both Empty and None map to the same no-effect section, so
                // a slot with nothing loaded looks the same whichever of the two values it
                // reports. Several names do not follow their keys' numbering. DynamicEQBandA maps
                // to DynamicEQ2 and DynamicEQBandB to DynamicEQ1. TwoTapMultiTapDelay maps to
                // Multi2TapDelay, FourTapMultiTapDelay to Multi4TapDelay, and MultiTapDelay1 to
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
                        { EffectsRackType.AllPass, "FXBayFPSection.AllPass" },
                        { EffectsRackType.AmbisonicsDecoder, "FXBayFPSection.AmbisonicsDecoder" },
                        { EffectsRackType.AmbisonicsDecoderNew, "FXBayFPSection.AmbisonicsDecoder2" },
                        { EffectsRackType.AmbisonicsEncoder, "FXBayFPSection.AmbisonicsEncoder" },
                        { EffectsRackType.AmbisonicsTranscoder, "FXBayFPSection.AmbisonicsTranscoder" },
                        { EffectsRackType.AmpCabinet, "FXBayFPSection.AmpCab" },
                        { EffectsRackType.BassAmp, "FXBayFPSection.BassAmp" },
                        { EffectsRackType.BinauralRendererSmall, "FXBayFPSection.BinauralRendererSmall" },
                        { EffectsRackType.BinauralRendererMedium, "FXBayFPSection.BinauralRendererMedium" },
                        { EffectsRackType.BinauralRendererLarge, "FXBayFPSection.BinauralRendererLarge" },
                        { EffectsRackType.BlitsGenerator, "FXBayFPSection.BlitsGenerator" },
                        { EffectsRackType.BusComp, "FXBayFPSection.BusComp" },
                        { EffectsRackType.BbcPpm, "FXBayFPSection.BbcPpm" },
                        { EffectsRackType.BandSplitChorus, "FXBayFPSection.ChorusBandSplit" },
                        { EffectsRackType.GuitarChorus, "FXBayFPSection.ChorusGuitar" },
                        { EffectsRackType.StereoChorus, "FXBayFPSection.ChorusStereo" },
                        { EffectsRackType.VocalChorus, "FXBayFPSection.ChorusVocal" },
                        { EffectsRackType.DeEsser, "FXBayFPSection.DeEsser" },
                        { EffectsRackType.DeNoiser, "FXBayFPSection.DeNoiser" },
                        { EffectsRackType.DownMixerMonoOut, "FXBayFPSection.DownMixerMono" },
                        { EffectsRackType.DownMixerStereoOut, "FXBayFPSection.DownMixerStereo" },
                        { EffectsRackType.DynamicEQ, "FXBayFPSection.DynamicEQ" },
                        { EffectsRackType.DynamicEQBandA, "FXBayFPSection.DynamicEQ2" },
                        { EffectsRackType.DynamicEQBandB, "FXBayFPSection.DynamicEQ1" },
                        { EffectsRackType.Enhancer, "FXBayFPSection.Enhancer" },
                        { EffectsRackType.FFTAnalyser, "FXBayFPSection.FFTAnalyser" },
                        { EffectsRackType.BandSplitFlanger, "FXBayFPSection.FlangerBandsplit" },
                        { EffectsRackType.ClassicFlanger, "FXBayFPSection.FlangerClassic" },
                        { EffectsRackType.EnvelopeFlanger, "FXBayFPSection.FlangerEnvelope" },
                        { EffectsRackType.PanningFlanger, "FXBayFPSection.FlangerPanning" },
                        { EffectsRackType.FunctionGenerator, "FXBayFPSection.FuncGenPlus" },
                        { EffectsRackType.Graphic, "FXBayFPSection.GraphicEQ" },
                        { EffectsRackType.LissajousPhaseScope, "FXBayFPSection.LissajousPhaseScope" },
                        { EffectsRackType.LongBasicDelay, "FXBayFPSection.LongBasicDelay" },
                        { EffectsRackType.LoudnessMeter, "FXBayFPSection.LoudnessMeter" },
                        { EffectsRackType.JellyfishPhaseScope, "FXBayFPSection.JellyfishPhaseScope" },
                        { EffectsRackType.ListenMicComp, "FXBayFPSection.ListenMicComp" },
                        { EffectsRackType.LtRtDecoder, "FXBayFPSection.LtRtDecoder" },
                        { EffectsRackType.LtRtDownMixer, "FXBayFPSection.LtRtDownMixer" },
                        { EffectsRackType.MatrixMixerS, "FXBayFPSection.MatrixMixerSmall" },
                        { EffectsRackType.MatrixMixerL, "FXBayFPSection.MatrixMixerLarge" },
                        { EffectsRackType.MEq8, "FXBayFPSection.MEQ8" },
                        { EffectsRackType.MEq16, "FXBayFPSection.MEQ16" },
                        { EffectsRackType.MEq24, "FXBayFPSection.MEQ24" },
                        { EffectsRackType.TwoTapMultiTapDelay, "FXBayFPSection.Multi2TapDelay" },
                        { EffectsRackType.FourTapMultiTapDelay, "FXBayFPSection.Multi4TapDelay" },
                        { EffectsRackType.MultiTapDelay1, "FXBayFPSection.MultiTapDelay" },
                        { EffectsRackType.MultiBandCompressor, "FXBayFPSection.MultiBandComp" },
                        { EffectsRackType.ParametricEQ, "FXBayFPSection.ParametricEQ" },
                        { EffectsRackType.Parametric6Eq, "FXBayFPSection.Parametric6EQ" },
                        { EffectsRackType.PhaserClassic, "FXBayFPSection.PhaserClassic" },
                        { EffectsRackType.PingPongDelay, "FXBayFPSection.PingPongDelay" },
                        { EffectsRackType.PitchShifter, "FXBayFPSection.PitchShifter" },
                        { EffectsRackType.RackGate, "FXBayFPSection.RackGate" },
                        { EffectsRackType.LeVerb, "FXBayFPSection.LeVerb" },
                        { EffectsRackType.DegenVerb, "FXBayFPSection.ReverbDegen" },
                        { EffectsRackType.BuiltInGatedReverb, "FXBayFPSection.ReverbGated" },
                        { EffectsRackType.BuiltInHallReverbAmbient, "FXBayFPSection.ReverbHallAmbient" },
                        { EffectsRackType.BuiltInHallReverbCathedral, "FXBayFPSection.ReverbHallCathedral" },
                        { EffectsRackType.BuiltInHallReverbRecordingRoom, "FXBayFPSection.ReverbHallRecordingRoom" },
                        { EffectsRackType.BuiltInHallReverbStadium, "FXBayFPSection.ReverbHallStadium" },
                        { EffectsRackType.BuiltInHallReverbTight, "FXBayFPSection.ReverbHallTight" },
                        { EffectsRackType.Plate, "FXBayFPSection.ReverbPlate" },
                        { EffectsRackType.ShortBasicDelay, "FXBayFPSection.ShortBasicDelay" },
                        { EffectsRackType.SignalDetector, "FXBayFPSection.SignalDetector" },
                        { EffectsRackType.SimpleLongDelay, "FXBayFPSection.SimpleDelay" },
                        { EffectsRackType.SimpleShortDelay, "FXBayFPSection.ShortSimpleDelay" },
                        { EffectsRackType.SplMeter, "FXBayFPSection.SPLMeter" },
                        { EffectsRackType.StereoIdentGenerator, "FXBayFPSection.StereoIdentGenerator" },
                        { EffectsRackType.Summer, "FXBayFPSection.Summer" },
                        { EffectsRackType.TapeEcho, "FXBayFPSection.TapeEcho" },
                        { EffectsRackType.Transient, "FXBayFPSection.TransientShaper" },
                        { EffectsRackType.TruePeakMeter, "FXBayFPSection.TruePeakMeter" },
                        { EffectsRackType.UpMixer, "FXBayFPSection.UpMixer" },
                        { EffectsRackType.VHDSaturate, "FXBayFPSection.Vhd" }
                    });
            }
        }

        #endregion
    }
}
