/*
 * Backs a small-screen delay panel. The constructor builds four tempo controls and seven
 * real-valued parameter controls, stores each one in a property, and adds them all as children.
 * LoadInScope later binds them to an AssignerScope by name. Each parameter control is loaded on
 * its own with a control name and a display name, then gets the units-styling flag captured at
 * construction. The tempo controls go to the scope together as one name map. LoadInScope
 * dereferences every property without checks, so it relies on the constructor having filled them.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Delay.SimpleDelay
{
    public class SimpleDelaySmallScreenVm : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Written only in the constructor and read only by LoadInScope, which copies it onto every
        /// parameter's DisplayString.
        /// </summary>
        private bool _valueAndUnitsTextStyledTogether;

        /// <summary>
        /// The rack type is stored as given, with no check. When the second argument is omitted it
        /// defaults to true, so value and units text are styled together.
        /// </summary>
        public SimpleDelaySmallScreenVm(EffectsRackType delType, bool valueAndUnitsTextStyledTogether = true)
        {
            DelayType = delType;
            _valueAndUnitsTextStyledTogether = valueAndUnitsTextStyledTogether;

            // Each assignment expression both sets its property and yields that same instance to
            // AddChildren, so the child list and the properties refer to identical objects.
            AddChildren(
                Bpm = new BPMViewModel(),
                NoteValue = new EnumValueAssignerControlViewModel(),
                TempoLink = new LedSwitchAssignerControlViewModel(),
                DelayTimeTempo = new TempoButtonViewModel(),
                Mix = new DisplayStringAndRealValueViewModel(),
                DelayTime = new DisplayStringAndRealValueViewModel(),
                Feedback = new DisplayStringAndRealValueViewModel(),
                LowPass = new DisplayStringAndRealValueViewModel(),
                HighPass = new DisplayStringAndRealValueViewModel(),
                ModRate = new DisplayStringAndRealValueViewModel(),
                ModDepth = new DisplayStringAndRealValueViewModel()
                );
        }

        public BPMViewModel Bpm { get; private set; }
        public EnumValueAssignerControlViewModel NoteValue { get; private set; }
        public LedSwitchAssignerControlViewModel TempoLink { get; private set; }
        public TempoButtonViewModel DelayTimeTempo { get; private set; }
        public DisplayStringAndRealValueViewModel Mix { get; private set; }
        public DisplayStringAndRealValueViewModel DelayTime { get; private set; }
        public DisplayStringAndRealValueViewModel Feedback { get; private set; }
        public DisplayStringAndRealValueViewModel LowPass { get; private set; }
        public DisplayStringAndRealValueViewModel HighPass { get; private set; }
        public DisplayStringAndRealValueViewModel ModRate { get; private set; }
        public DisplayStringAndRealValueViewModel ModDepth { get; private set; }
        /// <summary>
        /// Unlike the controls, this has a public setter, so the rack type given at construction
        /// can be replaced later.
        /// </summary>
        public EffectsRackType DelayType { get; set; }

        /// <summary>
        /// Both image properties return fixed relative paths; the doubled backslashes are C#
        /// escapes for single separators in the resulting string.
        /// </summary>
        public string SimpleDelayImage { get { return "Delay\\EchoDelay\\EchDel-L-57.png"; } }
        public string ShortSimpleDelayImage { get { return "Delay\\EchoDelay\\EchDel-S-57.png"; } }

        public void LoadInScope(AssignerScope assignerScope)
        {
            Mix.LoadInScope(assignerScope, "Mix", "MixDisplay");
            DelayTime.LoadInScope(assignerScope, "DelayTime", "DelayTimeDisplay");
            Feedback.LoadInScope(assignerScope, "Feedback", "FeedbackDisplay");
            LowPass.LoadInScope(assignerScope, "LowPass", "LowPassDisplay");
            HighPass.LoadInScope(assignerScope, "HighPass", "HighPassDisplay");
            ModRate.LoadInScope(assignerScope, "ModRate", "ModRateDisplay");
            ModDepth.LoadInScope(assignerScope, "ModDepth", "ModDepthDisplay");

            // These writes follow all the LoadInScope calls, so the constructor flag is the value
            // left in InputTextIncludesUnits whatever those calls set.
            Mix.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            DelayTime.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            Feedback.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            LowPass.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            HighPass.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            ModRate.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            ModDepth.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;

            // The collection initializer calls Dictionary.Add once per entry, so listing the same
            // control twice would throw before the scope is reached; each control is paired with
            // the name string passed to the scope.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string> {
                    { Bpm, "BPM" },
                    { NoteValue, "NoteValue" },
                    { TempoLink, "TempoLink" },
                    { DelayTimeTempo, "DelayTimeTempo" },
                });
        }
    }
}
