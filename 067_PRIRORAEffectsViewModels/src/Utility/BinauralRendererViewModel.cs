/*
 * Builds the LFE mute and gain controls and the input and output meters for a binaural renderer
 * rack effect, and registers them with an assigner scope. The constructor checks the effect type
 * and creates the children, adding an LFE gain label when asked. LoadInScope then registers the
 * same set, reading the stored flag so that the label is registered only if it was created.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Utility
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    /// <summary>
    /// View model for <see cref="EffectsRackType.MonoBin"/> and <see cref="EffectsRackType.StereoBin"/>.
    /// </summary>
    public class BinauralRendererViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly bool _makeLabelVms;

        public BinauralRendererViewModel(EffectsRackType type, bool makeLabelVms)
        {
            // Accepts MonoBin, StereoBin and Surround7to2Bin, and the chosen type is exposed
            // unchanged through EffectType.
            PriroraAssert.Assert(type == EffectsRackType.MonoBin
                || type == EffectsRackType.StereoBin
                || type == EffectsRackType.Surround7to2Bin);
            EffectType = type;
            _makeLabelVms = makeLabelVms;

            // Get-only properties can be assigned here only because this is the constructor; the
            // input meter allows eight primary and eight secondary bars, the output meter two.
            AddChildren(new ViewModel[]
            {
                LfeMute = new LedSwitchAssignerControlViewModel(),
                LfeGain = new SelectableRealAssignerControlData(),
                InputMeter = new MeterViewModel() { MaxDisplayBars = 8, MaxSecondaryDisplayBars = 8 },
                OutputMeter = new MeterViewModel() { MaxDisplayBars = 2 }
            });

            if (_makeLabelVms)
            {
                AddChildren(new ViewModel[]
                {
                    LfeGainLabel = new LabelDisplayViewModel()
                });
            }
        }

        public EffectsRackType EffectType { get; }
        public LedSwitchAssignerControlViewModel LfeMute { get; }
        public SelectableRealAssignerControlData LfeGain { get; }
        public LabelDisplayViewModel LfeGainLabel { get; }
        public MeterViewModel InputMeter { get; }
        public MeterViewModel OutputMeter { get; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { LfeMute, nameof(LfeMute) },
                    { LfeGain, nameof(LfeGain) },
                    { InputMeter, nameof(InputMeter) },
                    { OutputMeter, nameof(OutputMeter) },
                });

            // The label is registered as "LfeGain.Label", under the gain control's name rather
            // than nameof(LfeGainLabel); without the flag the label is null and is skipped.
            if (_makeLabelVms)
            {
                assignerScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        { LfeGainLabel, $"{nameof(LfeGain)}.Label" },
                    });
            }
        }
    }
}
