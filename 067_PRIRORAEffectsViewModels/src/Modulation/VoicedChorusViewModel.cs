/*
 * Exposes a chorus effect's mix, modulation rate, modulation depth and width as selectable
 * real-valued assigner controls, plus four LED switches for eight, six, four and two voices. All
 * of them are bound by name when loaded into an assigner scope. The rack type is passed in rather
 * than fixed, so one class can stand for more than one chorus rack variant. Optional label
 * displays cover only the four real-valued controls; the switches never get labels.
 */
#region Imports

using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.Effects.ViewModels.Modulation
{
    public class VoicedChorusViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Set once in the constructor through the private setter and read back by callers to tell
        /// which rack effect this instance represents.
        /// </summary>
        private EffectsRackType effectType;
        private SelectableRealAssignerControlData mix;
        private SelectableRealAssignerControlData modRate;
        private SelectableRealAssignerControlData modDepth;
        private SelectableRealAssignerControlData width;
        /// <summary>
        /// One switch per voice count; this class only creates and binds them, and nothing here
        /// links their states or decides which one is on.
        /// </summary>
        private LedSwitchAssignerControlViewModel voicesEight;
        private LedSwitchAssignerControlViewModel voicesSix;
        private LedSwitchAssignerControlViewModel voicesFour;
        private LedSwitchAssignerControlViewModel voicesTwo;
        private LabelDisplayViewModel mixLabel;
        private LabelDisplayViewModel modRateLabel;
        private LabelDisplayViewModel modDepthLabel;
        private LabelDisplayViewModel widthLabel;
        private readonly bool hasLabels;

        public VoicedChorusViewModel(EffectsRackType effectType, bool makeLabelViewModel = false)
        {
            // Captured before the label block and reused in LoadInScope, so labels are bound only
            // when they were also created.
            hasLabels = makeLabelViewModel;
            EffectType = effectType;
            AddChildren(
                Mix          = new SelectableRealAssignerControlData(),
                ModRate      = new SelectableRealAssignerControlData(),
                ModDepth     = new SelectableRealAssignerControlData(),
                Width        = new SelectableRealAssignerControlData(),
                VoicesEight  = new LedSwitchAssignerControlViewModel(),
                VoicesSix    = new LedSwitchAssignerControlViewModel(),
                VoicesFour   = new LedSwitchAssignerControlViewModel(),
                VoicesTwo    = new LedSwitchAssignerControlViewModel());
            // Four labels, one per real-valued control; when the flag is false these properties
            // stay null.
            if(hasLabels)
                AddChildren(
                    MixLabel     = new LabelDisplayViewModel(),
                    ModRateLabel = new LabelDisplayViewModel(),
                    ModDepthLabel = new LabelDisplayViewModel(),
                    WidthLabel   = new LabelDisplayViewModel()); 
        }
        
        public EffectsRackType EffectType
        {
            get => effectType;
            private set => effectType = value;
        }
        
        public SelectableRealAssignerControlData Mix
        {
            get => mix;
            private set => mix = value;
        }

        public SelectableRealAssignerControlData ModRate
        {
            get => modRate;
            private set => modRate = value;
        }

        public SelectableRealAssignerControlData ModDepth
        {
            get => modDepth;
            private set => modDepth = value;
        }

        public SelectableRealAssignerControlData Width
        {
            get => width;
            private set => width = value;
        }

        public LedSwitchAssignerControlViewModel VoicesEight
        {
            get => voicesEight;
            private set => voicesEight = value;
        }

        public LedSwitchAssignerControlViewModel VoicesSix
        {
            get => voicesSix;
            private set => voicesSix = value;
        }

        public LedSwitchAssignerControlViewModel VoicesFour
        {
            get => voicesFour;
            private set => voicesFour = value;
        }

        public LedSwitchAssignerControlViewModel VoicesTwo
        {
            get => voicesTwo;
            private set => voicesTwo = value;
        }

        public LabelDisplayViewModel MixLabel
        {
            get => mixLabel;
            private set => mixLabel = value;
        }

        public LabelDisplayViewModel ModRateLabel
        {
            get => modRateLabel;
            private set => modRateLabel = value;
        }

        public LabelDisplayViewModel ModDepthLabel
        {
            get => modDepthLabel;
            private set => modDepthLabel = value;
        }

        public LabelDisplayViewModel WidthLabel
        {
            get => widthLabel;
            private set => widthLabel = value;
        }

        /// <summary>
        /// The first call binds all eight controls under their property names; the scope has a
        /// method called on it directly, so a null scope throws a NullReferenceException.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix,         "Mix" },
                { ModRate,     "ModRate" },
                { ModDepth,    "ModDepth" },
                { Width,       "Width" },
                { VoicesEight, "VoicesEight" },
                { VoicesSix,   "VoicesSix" },
                { VoicesFour,  "VoicesFour" },
                { VoicesTwo,   "VoicesTwo" }
            });
            // Without labels the label properties are null, and a null Dictionary key would throw,
            // so this second call is skipped; each label is bound under its control's name with a
            // Display suffix, for example WidthLabel as WidthDisplay.
            if(hasLabels)
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel,     "MixDisplay" },
                    { ModRateLabel, "ModRateDisplay" },
                    { ModDepthLabel, "ModDepthDisplay" },
                    { WidthLabel,   "WidthDisplay" }
                });
        }
    }
}
