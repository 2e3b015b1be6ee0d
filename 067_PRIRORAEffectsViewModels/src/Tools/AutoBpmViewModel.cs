/*
 * Builds the control tree for the auto-BPM rack effect and registers each control with an assigner
 * scope under its property name. The constructor creates five LED switches, five selectable
 * real-valued controls, two BPM displays, a note selector and a beat meter, plus optional labels,
 * and hands them to the container with AddChildren. LoadInScope must run after construction
 * because it reads those properties, and it passes name-keyed dictionaries to
 * BuildAssignerControls in up to three batches. The two constructor flags are stored so that
 * LoadInScope registers the same optional set that was created and picks which object stands for
 * each real-valued control.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.Effects.ViewModels.Delay;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    /// <summary>
    /// View model for <see cref="EffectsRackType.AutoBpm"/>
    /// </summary>
    public class AutoBpmViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Both flags are fixed for the object's lifetime: makeLabelViewModels decides whether the
        /// five label view models exist at all, while loadSelectViewModels only changes how
        /// LoadInScope registers the real-valued controls.
        /// </summary>
        public AutoBpmViewModel(bool makeLabelViewModels = false, bool loadSelectViewModels = true)
        {
            _makeLabelViewModels = makeLabelViewModels;
            _loadSelectViewModels = loadSelectViewModels;

            // Each property is assigned inside the array initializer, so all of them are set
            // before AddChildren receives the array, and the array order is the order the children
            // are passed in.
            AddChildren(new ViewModel[]
            {
                SimplePercussiveSignal = new LedSwitchAssignerControlViewModel(),
                ComplexSignal = new LedSwitchAssignerControlViewModel(),
                Pause = new LedSwitchAssignerControlViewModel(),
                Solo = new LedSwitchAssignerControlViewModel(),
                FiltersIn = new LedSwitchAssignerControlViewModel(),
                HpfFreq = new SelectableRealAssignerControlData(),
                LpfFreq = new SelectableRealAssignerControlData(),
                Sensitivity = new SelectableRealAssignerControlData(),
                MinBpm = new SelectableRealAssignerControlData(),
                MaxBpm = new SelectableRealAssignerControlData(),
                LinkedBpm = new BPMViewModel(),
                DetectedBpm = new BPMViewModel(),
                Note = new EnumValueAssignerControlViewModel(),
                BeatMeter = new MeterViewModel()
            });

            // Without this flag the five label properties stay null.
            if (_makeLabelViewModels)
            {
                AddChildren(new ViewModel[]
                {
                    HpfFreqLabel = new LabelDisplayViewModel(),
                    LpfFreqLabel = new LabelDisplayViewModel(),
                    SensitivityLabel = new LabelDisplayViewModel(),
                    MinBpmLabel = new LabelDisplayViewModel(),
                    MaxBpmLabel = new LabelDisplayViewModel()
                });
            }
        }

        public EffectsRackType EffectType => EffectsRackType.AutoBpm;

        public LedSwitchAssignerControlViewModel SimplePercussiveSignal { get; private set; }
        public LedSwitchAssignerControlViewModel ComplexSignal { get; private set; }
        public LedSwitchAssignerControlViewModel Pause { get; private set; }
        public LedSwitchAssignerControlViewModel Solo { get; private set; }
        public LedSwitchAssignerControlViewModel FiltersIn { get; private set; }

        public SelectableRealAssignerControlData HpfFreq { get; private set; }
        public LabelDisplayViewModel HpfFreqLabel { get; private set; }
        public SelectableRealAssignerControlData LpfFreq { get; private set; }
        public LabelDisplayViewModel LpfFreqLabel { get; private set; }
        public SelectableRealAssignerControlData Sensitivity { get; private set; }
        public LabelDisplayViewModel SensitivityLabel { get; private set; }
        public SelectableRealAssignerControlData MinBpm { get; private set; }
        public LabelDisplayViewModel MinBpmLabel { get; private set; }
        public SelectableRealAssignerControlData MaxBpm { get; private set; }
        public LabelDisplayViewModel MaxBpmLabel { get; private set; }
        public BPMViewModel LinkedBpm { get; private set; }
        public BPMViewModel DetectedBpm { get; private set; }
        public EnumValueAssignerControlViewModel Note { get; private set; }
        public MeterViewModel BeatMeter { get; private set; }
        private readonly bool _makeLabelViewModels;
        private readonly bool _loadSelectViewModels;


        public void LoadInScope(AssignerScope assignerScope)
        {
            // Switches, BPM displays, note and meter are registered whatever the flags; the names
            // come from nameof, so renaming a property changes the name it is registered under.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { SimplePercussiveSignal, nameof(SimplePercussiveSignal) },
                    { ComplexSignal, nameof(ComplexSignal) },
                    { Pause, nameof(Pause) },
                    { Solo, nameof(Solo) },
                    { FiltersIn, nameof(FiltersIn) },
                    { LinkedBpm, nameof(LinkedBpm) },
                    { DetectedBpm, nameof(DetectedBpm) },
                    { Note, nameof(Note) },
                    { BeatMeter, nameof(BeatMeter) }
                });

            // Kept typed as SelectableRealAssignerControlData so that either the whole control or
            // its RealValueViewModel can be chosen below, and both branches register under the
            // same names.
            var buildsAssignerControls = new Dictionary<SelectableRealAssignerControlData, string>()
            {
                { HpfFreq, nameof(HpfFreq) },
                { LpfFreq, nameof(LpfFreq) },
                { Sensitivity, nameof(Sensitivity) },
                { MinBpm, nameof(MinBpm) },
                { MaxBpm, nameof(MaxBpm) }
            };
            // True registers the selectable wrapper itself, for example HpfFreq under "HpfFreq";
            // false registers HpfFreq.RealValueViewModel under "HpfFreq" instead, so the scope
            // sees only the inner real-value control.
            if (_loadSelectViewModels)
            {
                assignerScope.BuildAssignerControls(
                    buildsAssignerControls
                        .ToDictionary(
                            captionSet => (IBuildsAssignerControl)captionSet.Key,
                            captionSet => captionSet.Value));
            }
            else
            {
                assignerScope.BuildAssignerControls(
                    buildsAssignerControls
                        .ToDictionary(
                            captionSet => (IBuildsAssignerControl)captionSet.Key.RealValueViewModel,
                            captionSet => captionSet.Value));
            }

            // Guarded by the same flag as the constructor: when it is false the labels are null,
            // and a null key would make Dictionary throw ArgumentNullException.
            if (_makeLabelViewModels)
            {
                assignerScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        { HpfFreqLabel, nameof(HpfFreqLabel) },
                        { LpfFreqLabel, nameof(LpfFreqLabel) },
                        { SensitivityLabel, nameof(SensitivityLabel) },
                        { MinBpmLabel, nameof(MinBpmLabel) },
                        { MaxBpmLabel, nameof(MaxBpmLabel) }
                    });
            }
        }
    }
}
