/*
 * Builds a matrix mixer view: one row of crosspoints for each input, up to MaxSize inputs, with
 * the outputs capped at MaxNumDisplayedOutputs. The constructor creates the per-input and
 * per-output controls first, because the selectable groups it builds afterwards index into those
 * arrays. LoadInScope binds every control by name and creates event controls for used size,
 * register selection and input visibility. Their handlers update the displayed output count, the
 * first/last flags on the shared output infos, and a scroll position that is clamped to the used
 * inputs and remembered for each Regular/Regularity pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    public class MatrixMixerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly EffectsRackType type;
        private readonly int maxSize;
        /// <summary>
        /// The width of the visible input window, used both by the scroll clamp and by
        /// EnsureInputVisible.
        /// </summary>
        private readonly int maxNumDisplayedInputs = 6;
        private readonly int maxNumDisplayedOutputs;

        private int numDisplayedOutputs;
        private readonly MatrixMixerDisplayedOutputInfo[] displayedOutputInfos;
        private EventAssignerControl usedSizeControl;
        private int usedSize;
        private EventAssignerControl regRegControl;
        private RegularAndRegularity currentRegularAndRegularity;
        /// <summary>
        /// A scroll position for each Regular/Regularity pair; an entry starts at 0 when its pair
        /// first arrives, and SetInputScrollPosition only updates an entry that already exists.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, double> inputScrollPositions = new Dictionary<RegularAndRegularity, double>();
        private double inputScrollPosition;
        private readonly EventAssignerControl[] inputVisibilityControls;
        private readonly LedSwitchAssignerControlViewModel editNamesViewModel;
        private readonly LedSwitchAssignerControlViewModel lockViewModel;
        private readonly ValueDisplayStringViewModel[] inputNameViewModels;
        private readonly LedSwitchAssignerControlViewModel[] inputSelectOutputViewModels;
        private readonly ObservableCollection<ValueDisplayStringViewModel> outputNameViewModels;
        private readonly LedSwitchAssignerControlViewModel[] outputMuteViewModels;
        private readonly LedSwitchAssignerControlViewModel selectOutputMutesViewModel;
        private readonly MatrixMixerSelectableOutputMutes selectableOutputMutes;
        private readonly ObservableCollection<MatrixMixerSelectableCrosspointCollection> selectableCrosspoints;

        public MatrixMixerViewModel(EffectsRackType type, int maxNumDisplayedOutputs)
        {
            this.type = type;
            // SsI6000 racks get 8 inputs and outputs; every other type gets 16.
            maxSize = type == EffectsRackType.SsI6000 ? 8 : 16;
            // For example, SsI6000 with 12 requested outputs gives 8, and any other type with 12
            // requested gives 12.
            this.maxNumDisplayedOutputs = Math.Min(MaxSize, maxNumDisplayedOutputs);

            inputVisibilityControls = new EventAssignerControl[MaxSize];

            // This must run before the selectable groups are created, because CreateMutes and
            // CreateSelectable index this array.
            displayedOutputInfos = CreateDisplayedOutputInfos();

            AddChildren(
                editNamesViewModel = new LedSwitchAssignerControlViewModel(),
                lockViewModel = new LedSwitchAssignerControlViewModel()
                );

            AddChildren(inputNameViewModels = CreateValueDisplayStringViewModels(MaxSize));
            AddChildren(inputSelectOutputViewModels = CreateLedSwitchAssignerControlViewModels(MaxSize));
            AddChildren((outputNameViewModels = new ObservableCollection<ValueDisplayStringViewModel>(CreateValueDisplayStringViewModels(MaxNumDisplayedOutputs))));
            AddChildren(outputMuteViewModels = CreateLedSwitchAssignerControlViewModels(MaxNumDisplayedOutputs));
            AddChildren(selectOutputMutesViewModel = new LedSwitchAssignerControlViewModel());

            // Runs only after the name, select and mute arrays exist, because both factories index
            // into them.
            selectableOutputMutes = CreateSelectableOutputMutes();
            selectableCrosspoints = CreateSelectableCrosspoints();
            // Adds every crosspoint as a child, MaxSize × MaxNumDisplayedOutputs of them, for
            // example 16 × 8 = 128.
            foreach (MatrixMixerSelectableCrosspointCollection selectableCrosspoint in SelectableCrosspoints)
                foreach (MatrixMixerDisplayedCrosspoint crosspoint in selectableCrosspoint.Crosspoints)
                    AddChildren(crosspoint.Crosspoint);
        }

        public EffectsRackType EffectType { get { return type; } }

        public int MaxSize { get { return maxSize; } }

        public int MaxNumDisplayedInputs { get { return maxNumDisplayedInputs; } }

        public int MaxNumDisplayedOutputs { get { return maxNumDisplayedOutputs; } }

        /// <summary>
        /// Stays 0 until a UsedSize event arrives, and is then set to min(MaxNumDisplayedOutputs,
        /// UsedSize).
        /// </summary>
        public int NumDisplayedOutputs
        {
            get
            {
                return numDisplayedOutputs;
            }
            set
            {
                if (numDisplayedOutputs != value)
                {
                    numDisplayedOutputs = value;
                    OnPropertyChanged("NumDisplayedOutputs");
                }
            }
        }

        public int UsedSize
        {
            get
            {
                return usedSize;
            }
            set
            {
                if (usedSize != value)
                {
                    usedSize = value;
                    OnPropertyChanged("UsedSize");
                }
            }
        }

        /// <summary>
        /// Changed through SetInputScrollPosition, which clamps it, or restored by
        /// regRegControl_DisplayChanged from the stored value for the new pair.
        /// </summary>
        public double InputScrollPosition
        {
            get
            {
                return inputScrollPosition;
            }
            private set
            {
                if (!inputScrollPosition.Equals(value))
                {
                    inputScrollPosition = value;
                    OnPropertyChanged("InputScrollPosition");
                }
            }
        }

        public LedSwitchAssignerControlViewModel EditNames { get { return editNamesViewModel; } }

        public LedSwitchAssignerControlViewModel Lock { get { return lockViewModel; } }

        public ObservableCollection<ValueDisplayStringViewModel> OutputNames { get { return outputNameViewModels; } }

        public MatrixMixerSelectableOutputMutes SelectableOutputMutes { get { return selectableOutputMutes; } }

        public ObservableCollection<MatrixMixerSelectableCrosspointCollection> SelectableCrosspoints { get { return selectableCrosspoints; } }

        private ValueDisplayStringViewModel[] CreateValueDisplayStringViewModels(int numViewModels)
        { return Enumerable.Range(0, numViewModels).Select(u => new ValueDisplayStringViewModel()).ToArray(); }

        private LedSwitchAssignerControlViewModel[] CreateLedSwitchAssignerControlViewModels(int numViewModels)
        { return Enumerable.Range(0, numViewModels).Select(u => new LedSwitchAssignerControlViewModel()).ToArray(); }

        private MatrixMixerDisplayedOutputInfo[] CreateDisplayedOutputInfos()
        { return Enumerable.Range(0, MaxNumDisplayedOutputs).Select(index => new MatrixMixerDisplayedOutputInfo()).ToArray(); }

        private MatrixMixerSelectableOutputMutes CreateSelectableOutputMutes()
        { return new MatrixMixerSelectableOutputMutes(selectOutputMutesViewModel, new ObservableCollection<MatrixMixerDisplayedOutputMute>(Enumerable.Range(0, MaxNumDisplayedOutputs).Select(CreateMutes))); }

        private ObservableCollection<MatrixMixerSelectableCrosspointCollection> CreateSelectableCrosspoints()
        { return new ObservableCollection<MatrixMixerSelectableCrosspointCollection>(Enumerable.Range(0, MaxSize).Select(CreateSelectable)); }

        /// <summary>
        /// Events whose arguments are not IntValueEventArgs are ignored.
        /// </summary>
        private void usedSizeControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            IntValueEventArgs intValueEventArgs = e as IntValueEventArgs;

            if (intValueEventArgs != null)
                SetUsedSize(intValueEventArgs.IntValue);
        }

        /// <summary>
        /// For example, with UsedSize 12 and MaxNumDisplayedOutputs 8, eight outputs are displayed
        /// and the output at index 7 is flagged as last.
        /// </summary>
        private void SetUsedSize(int value)
        {
            UsedSize = value;
            NumDisplayedOutputs = Math.Min(MaxNumDisplayedOutputs, UsedSize);
            ResetIsDisplayedOutputFlags();
        }

        /// <summary>
        /// Index 0 is always flagged as first; when NumDisplayedOutputs is 0, no output is flagged
        /// as last.
        /// </summary>
        private void ResetIsDisplayedOutputFlags()
        {
            for (int i = 0; i < MaxNumDisplayedOutputs; ++i)
            {
                displayedOutputInfos[i].IsFirstDisplayedOutput = (i == 0);
                displayedOutputInfos[i].IsLastDisplayedOutput = (i == NumDisplayedOutputs - 1);
            }
        }

        /// <summary>
        /// Clamps the value so the window of MaxNumDisplayedInputs fits inside the used inputs;
        /// with UsedSize 10 the range is 0 to 4. The value is remembered only when the current pair
        /// already has an entry.
        /// </summary>
        public void SetInputScrollPosition(double scrollPosition)
        {
            scrollPosition = RangeLimitHelper.RangeLimit(scrollPosition, 0, UsedSize - MaxNumDisplayedInputs);

            if (currentRegularAndRegularity != null && inputScrollPositions.ContainsKey(currentRegularAndRegularity))
                inputScrollPositions[currentRegularAndRegularity] = scrollPosition;

            InputScrollPosition = scrollPosition;
        }

        /// <summary>
        /// The visible window covers firstIndex through firstIndex + 5. For example, at scroll 2 a
        /// request for index 9 gives 9 − 5 = 4 &gt; 2, so the scroll moves to 4 and shows inputs 4
        /// to 9; a request for index 1 scrolls to 1.
        /// </summary>
        private void EnsureInputVisible(int index)
        {
            double firstIndex = InputScrollPosition;

            if (index < firstIndex)
            {
                SetInputScrollPosition(index);
                return;
            }

            if (index - (MaxNumDisplayedInputs - 1) > firstIndex)
            {
                SetInputScrollPosition(index - (MaxNumDisplayedInputs - 1));
            }
        }

        /// <summary>
        /// Only an LED turning On scrolls the view; ctl.Index is the input number given to the
        /// control when it was created in LoadInScope.
        /// </summary>
        private void inputVisibilityControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            EventAssignerControl ctl = sender as EventAssignerControl;

            if (ctl != null)
            {
                LedValueEventArgs ledEvent = e as LedValueEventArgs;

                if (ledEvent != null && ledEvent.LedStatus == LedStatus.On)
                    EnsureInputVisible(ctl.Index);
            }
        }

        /// <summary>
        /// Switching pairs restores the stored position directly through the property, without
        /// clamping it again; a pair seen for the first time starts at 0.
        /// </summary>
        private void regRegControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            RegularityRegularValueEventArgs args = e as RegularityRegularValueEventArgs;

            if (args != null)
            {
                RegularAndRegularity regReg = new RegularAndRegularity(args.Regularity, args.Regular);

                if (!inputScrollPositions.ContainsKey(regReg))
                    inputScrollPositions.Add(regReg, 0);

                currentRegularAndRegularity = regReg;
                InputScrollPosition = inputScrollPositions[regReg];
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Scoped children, including the crosspoints, receive the scope here and bind their
            // own "XP." controls.
            LoadAllScopedChildren(assignerScope);

            assignerScope.BuildAssignerControl(EditNames, "EditNames");
            assignerScope.BuildAssignerControl(Lock, "Lock");

            for (int i = 0; i < MaxSize; ++i)
            {
                // Input names are bound only here, as "In{i}.Name", which is why the crosspoints
                // that share them skip binding a name.
                assignerScope.BuildAssignerControl(inputNameViewModels[i], "In" + i + ".Name");
                assignerScope.BuildAssignerControl(inputSelectOutputViewModels[i], "In" + i + ".Select");

                // Each event control carries its input number i as Index, so a single handler can
                // serve all the inputs.
                inputVisibilityControls[i] = new EventAssignerControl(assignerScope.NamePrefix + "MakeInputVisible", assignerScope.Regularity, assignerScope.Regular, i);
                inputVisibilityControls[i].DisplayChanged += inputVisibilityControl_DisplayChanged;
            }

            // Output names and mutes exist only for the displayed outputs, so the loop stops at
            // MaxNumDisplayedOutputs rather than MaxSize.
            for (int i = 0; i < MaxNumDisplayedOutputs; ++i)
            {
                assignerScope.BuildAssignerControl(outputNameViewModels[i], "Out" + i + ".Name");
                assignerScope.BuildAssignerControl(outputMuteViewModels[i], "Out" + i + ".Mute");
            }
            assignerScope.BuildAssignerControl(selectOutputMutesViewModel, "SelectOutputMutes");

            // UsedSize and RegReg are event controls; the view learns the used size and the
            // current register pair only through their DisplayChanged handlers.
            usedSizeControl = new EventAssignerControl(assignerScope.NamePrefix + "UsedSize", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            usedSizeControl.DisplayChanged += usedSizeControl_DisplayChanged;

            regRegControl = new EventAssignerControl(assignerScope.NamePrefix + "RegReg", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            regRegControl.DisplayChanged += regRegControl_DisplayChanged;
        }

        /// <summary>
        /// The mute at index i shares displayedOutputInfos[i] with the crosspoints of output i, so
        /// they all see the same first/last flags.
        /// </summary>
        private MatrixMixerDisplayedOutputMute CreateMutes(int index)
        {
            return new MatrixMixerDisplayedOutputMute(displayedOutputInfos[index], outputMuteViewModels[index]);
        }

        /// <summary>
        /// Builds the row for input index: one crosspoint for each displayed output, each receiving
        /// that input's name and the output's shared display info.
        /// </summary>
        private MatrixMixerSelectableCrosspointCollection CreateSelectable(int index)
        {
            return new MatrixMixerSelectableCrosspointCollection(
                inputSelectOutputViewModels[index],
                new ObservableCollection<MatrixMixerDisplayedCrosspoint>(Enumerable.Range(0, MaxNumDisplayedOutputs).Select(crosspoint => new MatrixMixerDisplayedCrosspoint(displayedOutputInfos[crosspoint], new MatrixMixerCrosspointViewModel(index, crosspoint, inputNameViewModels[index])))));
        }
    }
}
