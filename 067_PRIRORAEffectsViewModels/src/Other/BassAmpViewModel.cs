using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the bass amp: drive, presence, blend, a three-band tone and the post gain. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class BassAmpViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public BassAmpViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Drive = new SelectableRealAssignerControlData(),
                Presence = new SelectableRealAssignerControlData(),
                Blend = new SelectableRealAssignerControlData(),
                Bass = new SelectableRealAssignerControlData(),
                Mid = new SelectableRealAssignerControlData(),
                Treble = new SelectableRealAssignerControlData(),
                PostGain = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    DriveLabel = new LabelDisplayViewModel(),
                    PresenceLabel = new LabelDisplayViewModel(),
                    BlendLabel = new LabelDisplayViewModel(),
                    BassLabel = new LabelDisplayViewModel(),
                    MidLabel = new LabelDisplayViewModel(),
                    TrebleLabel = new LabelDisplayViewModel(),
                    PostGainLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.BassAmp; } }

        public SelectableRealAssignerControlData Drive { get; private set; }
        public SelectableRealAssignerControlData Presence { get; private set; }
        public SelectableRealAssignerControlData Blend { get; private set; }
        public SelectableRealAssignerControlData Bass { get; private set; }
        public SelectableRealAssignerControlData Mid { get; private set; }
        public SelectableRealAssignerControlData Treble { get; private set; }
        public SelectableRealAssignerControlData PostGain { get; private set; }

        public LabelDisplayViewModel DriveLabel { get; private set; }
        public LabelDisplayViewModel PresenceLabel { get; private set; }
        public LabelDisplayViewModel BlendLabel { get; private set; }
        public LabelDisplayViewModel BassLabel { get; private set; }
        public LabelDisplayViewModel MidLabel { get; private set; }
        public LabelDisplayViewModel TrebleLabel { get; private set; }
        public LabelDisplayViewModel PostGainLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Drive, "Drive" },
                { Presence, "Presence" },
                { Blend, "Blend" },
                { Bass, "Bass" },
                { Mid, "Mid" },
                { Treble, "Treble" },
                { PostGain, "PostGain" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { DriveLabel, "DriveLabel" },
                    { PresenceLabel, "PresenceLabel" },
                    { BlendLabel, "BlendLabel" },
                    { BassLabel, "BassLabel" },
                    { MidLabel, "MidLabel" },
                    { TrebleLabel, "TrebleLabel" },
                    { PostGainLabel, "PostGainLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
