/*
 * Backs the full tape echo view. The constructor creates twelve controls, eight of them selectable
 * real-valued parameters, and adds them all as children. LoadInScope then passes every one of them
 * to the AssignerScope in a single name map. Unlike the small-screen panels, no control is loaded
 * individually and no units-styling flag is applied.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Delay.TapeEchoDelay
{
    public class TapeEchoDelayViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public TapeEchoDelayViewModel()
        {
            // Each assignment sets its property and hands the same instance to AddChildren, so the
            // twelve children are exactly the objects LoadInScope later maps.
            AddChildren(
                BPM = new BPMViewModel(),
                NoteValue = new EnumValueAssignerControlViewModel(),
                Mix = new SelectableRealAssignerControlData(),
                Time = new SelectableRealAssignerControlData(),
                Repeats = new SelectableRealAssignerControlData(),
                WowAndFlutter = new SelectableRealAssignerControlData(),
                Drive = new SelectableRealAssignerControlData(),
                Bass = new SelectableRealAssignerControlData(),
                Treble = new SelectableRealAssignerControlData(),
                OutputGain = new SelectableRealAssignerControlData(),
                DelayTimeTempo = new TempoButtonViewModel(),
                TempoLink = new LedSwitchAssignerControlViewModel()); 
        }

        /// <summary>
        /// Fixed rather than stored, so this view always reports TapeEcho, unlike the simple delay
        /// panel, whose rack type is settable.
        /// </summary>
        public EffectsRackType EffectType { get { return EffectsRackType.TapeEcho; } }

        public BPMViewModel BPM { get; private set; }
        public EnumValueAssignerControlViewModel NoteValue { get; private set; }
        
        public LedSwitchAssignerControlViewModel TempoLink { get; private set; }
        public TempoButtonViewModel DelayTimeTempo { get; private set; }
        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData Time { get; private set; }
        public SelectableRealAssignerControlData Repeats { get; private set; }
        public SelectableRealAssignerControlData WowAndFlutter { get; private set; }
        public SelectableRealAssignerControlData Drive { get; private set; }
        public SelectableRealAssignerControlData Bass { get; private set; }
        public SelectableRealAssignerControlData Treble { get; private set; }
        public SelectableRealAssignerControlData OutputGain { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // All twelve properties appear once. A control added in the constructor but left out
            // here would still be a child yet never reach the scope, and one listed twice would
            // make Dictionary.Add throw.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string> {
                    { BPM, "BPM" },
                    { NoteValue, "NoteValue" },
                    { Mix, "Mix" },
                    { Time, "Time" },
                    { Repeats, "Repeats" },
                    { WowAndFlutter, "WowAndFlutter" },
                    { Drive, "Drive" },
                    { Bass, "Bass" },
                    { Treble, "Treble" },
                    { OutputGain, "OutputGain" },
                    { DelayTimeTempo, "DelayTimeTempo" },
                    { TempoLink, "TempoLink" },
                });
        }
    }
}
