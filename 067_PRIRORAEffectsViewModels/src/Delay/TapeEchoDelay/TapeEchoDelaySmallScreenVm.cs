/*
 * Backs the small-screen tape echo panel in the same way as the simple delay panel. The
 * constructor creates four tempo controls and eight real-valued parameter controls and adds them
 * as children, and LoadInScope binds them to an AssignerScope. Each parameter is loaded with a
 * control name ending in Bar and a matching Display name, then receives the units-styling flag.
 * The tempo controls are passed to the scope as one name map. No rack type is stored here, unlike
 * the simple delay panel.
 */
using PRIRORA.Effects.ViewModels.Delay.SimpleDelay;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Delay.TapeEchoDelay
{
    public class TapeEchoDelaySmallScreenVm : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Only written in the constructor; LoadInScope copies it onto the DisplayString of all
        /// eight parameters.
        /// </summary>
        private bool _valueAndUnitsTextStyledTogether;

        /// <summary>
        /// Defaults to true when omitted, keeping value and units text styled together.
        /// </summary>
        public TapeEchoDelaySmallScreenVm(bool valueAndUnitsTextStyledTogether = true)
        {
            _valueAndUnitsTextStyledTogether = valueAndUnitsTextStyledTogether;

            // Each assignment expression sets its property and passes the same object to
            // AddChildren, so properties and children match one to one.
            AddChildren(
                Bpm = new BPMViewModel(),
                NoteValue = new EnumValueAssignerControlViewModel(),
                TempoLink = new LedSwitchAssignerControlViewModel(),
                DelayTimeTempo = new TempoButtonViewModel(),
                Mix = new DisplayStringAndRealValueViewModel(),
                Time = new DisplayStringAndRealValueViewModel(),
                Repeats = new DisplayStringAndRealValueViewModel(),
                WowAndFlutter = new DisplayStringAndRealValueViewModel(),
                Drive = new DisplayStringAndRealValueViewModel(),
                Bass = new DisplayStringAndRealValueViewModel(),
                Treble = new DisplayStringAndRealValueViewModel(),
                OutputGain = new DisplayStringAndRealValueViewModel()
            );
        }

        /// <summary>
        /// A single fixed relative path; the escaped backslashes become single separators in the
        /// resulting string.
        /// </summary>
        public string TapeEchoDelayImage { get { return "Delay\\TapeEcho\\TapEch-5_7.png"; } }

        public BPMViewModel Bpm { get; private set; }
        public EnumValueAssignerControlViewModel NoteValue { get; private set; }
        public LedSwitchAssignerControlViewModel TempoLink { get; private set; }
        public TempoButtonViewModel DelayTimeTempo { get; private set; }
        public DisplayStringAndRealValueViewModel Mix { get; private set; }
        public DisplayStringAndRealValueViewModel Time { get; private set; }
        public DisplayStringAndRealValueViewModel Repeats { get; private set; }
        public DisplayStringAndRealValueViewModel WowAndFlutter { get; private set; }
        public DisplayStringAndRealValueViewModel Drive { get; private set; }
        public DisplayStringAndRealValueViewModel Bass { get; private set; }
        public DisplayStringAndRealValueViewModel Treble { get; private set; }
        public DisplayStringAndRealValueViewModel OutputGain { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // These control names carry a Bar suffix, whereas the simple delay panel passes bare
            // names such as Mix; each pair is a control name followed by its display name.
            Mix.LoadInScope(assignerScope, "MixBar", "MixDisplay");
            Time.LoadInScope(assignerScope, "TimeBar", "TimeDisplay");
            Repeats.LoadInScope(assignerScope, "RepeatsBar", "RepeatsDisplay");
            WowAndFlutter.LoadInScope(assignerScope, "WowAndFlutterBar", "WowAndFlutterDisplay");
            Drive.LoadInScope(assignerScope, "DriveBar", "DriveDisplay");
            Bass.LoadInScope(assignerScope, "BassBar", "BassDisplay");
            Treble.LoadInScope(assignerScope, "TrebleBar", "TrebleDisplay");
            OutputGain.LoadInScope(assignerScope, "OutputGainBar", "OutputGainDisplay");

            // Applied after all eight LoadInScope calls, so the constructor flag is the value left
            // in place whatever those calls set.
            Mix.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            Time.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            Repeats.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            WowAndFlutter.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            Drive.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            Bass.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            Treble.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;
            OutputGain.DisplayString.InputTextIncludesUnits = _valueAndUnitsTextStyledTogether;

            // Only the four tempo controls go through BuildAssignerControls; a duplicate key in
            // this initializer would make Dictionary.Add throw ArgumentException.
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
