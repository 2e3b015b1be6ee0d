/*
 * Holds the view models behind a small-screen tap-delay layout: fourteen children, all created and
 * registered in the constructor. LoadInScope binds them in two ways. Six value controls, from gain
 * through mod depth, are each loaded with a value name and a matching "…Display" name, and then
 * get the units flag from the constructor. The other eight, which are the tempo, note and
 * filter-type controls, are built in one BuildAssignerControls call from a map of each view model
 * to its control name.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Effects.Delay;

namespace PRIRORA.Effects.ViewModels.Delay.MultiTapDelay
{
    public class TapDelaySmallScreenVm : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The argument defaults to true. It is stored here and applied only when LoadInScope runs.
        /// </summary>
        public TapDelaySmallScreenVm(bool valueAndUnitsTextStyledTogether = true)
        {
            _includeValueUnitStrings = valueAndUnitsTextStyledTogether;
            // Each property is assigned inside the AddChildren argument list, so every child is
            // non-null and registered before LoadInScope uses it.
            AddChildren(TempoLink = new LedSwitchAssignerControlViewModel(),
                        BPM = new BPMViewModel(),
                        DelayTimeTempo = new TempoButtonViewModel(),
                        NoteValue = new EnumValueAssignerControlViewModel(),
                        Gain = new DisplayStringAndRealValueViewModel(), 
                        Delay = new DisplayStringAndRealValueViewModel(),
                        Feedback = new DisplayStringAndRealValueViewModel(),
                        FilterFrequency = new DisplayStringAndRealValueViewModel(),
                        ModRate = new DisplayStringAndRealValueViewModel(),
                        ModDepth = new DisplayStringAndRealValueViewModel(),
                        FilterTypeOff = new LedSwitchAssignerControlViewModel(),
                        FilterTypeLowPass = new LedSwitchAssignerControlViewModel(),
                        FilterTypeHighPass = new LedSwitchAssignerControlViewModel(),
                        FilterTypeBandPass = new LedSwitchAssignerControlViewModel());

        }

        public BPMViewModel BPM { get; private set; }

        public TempoButtonViewModel DelayTimeTempo { get; private set; }

        public EnumValueAssignerControlViewModel NoteValue { get; private set; }

        public DisplayStringAndRealValueViewModel Gain { get; private set; }

        public DisplayStringAndRealValueViewModel Delay { get; private set; }

        public DisplayStringAndRealValueViewModel Feedback { get; private set; }

        public DisplayStringAndRealValueViewModel FilterFrequency { get; private set; }

        public DisplayStringAndRealValueViewModel ModRate { get; private set; }

        public DisplayStringAndRealValueViewModel ModDepth { get; private set; }

        public LedSwitchAssignerControlViewModel TempoLink { get; private set; }

        public LedSwitchAssignerControlViewModel FilterTypeOff { get; private set; }

        public LedSwitchAssignerControlViewModel FilterTypeLowPass { get; private set; }

        public LedSwitchAssignerControlViewModel FilterTypeHighPass { get; private set; }

        public LedSwitchAssignerControlViewModel FilterTypeBandPass { get; private set; }

        /// <summary>
        /// This is written once in the constructor and read in LoadInScope, where it sets
        /// InputTextIncludesUnits on all six display strings.
        /// </summary>
        private bool _includeValueUnitStrings;

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each call passes the scope, a value control name and a display control name, which
            // is the value name with "Display" appended.
            Gain.LoadInScope(assignerScope, "Gain", "GainDisplay");
            Delay.LoadInScope(assignerScope, "Delay", "DelayDisplay");
            Feedback.LoadInScope(assignerScope, "Feedback", "FeedbackDisplay");
            FilterFrequency.LoadInScope(assignerScope, "FilterFrequency", "FilterFrequencyDisplay");
            ModRate.LoadInScope(assignerScope, "ModRate", "ModRateDisplay");
            ModDepth.LoadInScope(assignerScope, "ModDepth", "ModDepthDisplay");

            // The units flag is set after the six LoadInScope calls, and all six display strings
            // get the same value.
            Gain.DisplayString.InputTextIncludesUnits = _includeValueUnitStrings;
            Delay.DisplayString.InputTextIncludesUnits = _includeValueUnitStrings;
            Feedback.DisplayString.InputTextIncludesUnits = _includeValueUnitStrings;
            FilterFrequency.DisplayString.InputTextIncludesUnits = _includeValueUnitStrings;
            ModRate.DisplayString.InputTextIncludesUnits = _includeValueUnitStrings;
            ModDepth.DisplayString.InputTextIncludesUnits = _includeValueUnitStrings;

            // The keys are the view model instances themselves, so each must be a distinct object.
            // A repeated key would make the dictionary initializer throw before
            // BuildAssignerControls is called.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { TempoLink, "TempoLink" },
                    { BPM, "BPM" },
                    { DelayTimeTempo, "DelayTimeTempo" },
                    { NoteValue, "NoteValue" },
                    { FilterTypeOff, "FilterTypeOff" },
                    { FilterTypeLowPass, "FilterTypeLowPass" },
                    { FilterTypeHighPass, "FilterTypeHighPass" },
                    { FilterTypeBandPass, "FilterTypeBandPass" }
                });
        }
    }
}
