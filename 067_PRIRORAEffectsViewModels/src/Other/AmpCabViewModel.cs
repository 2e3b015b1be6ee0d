/*
 * Builds the amp-cabinet effect container with eight SelectableRealAssignerControlData parameters
 * and, when requested at construction, eight matching LabelDisplayViewModel labels. The
 * constructor flag is kept in _includeLabelViewModel and read again in LoadInScope, so labels are
 * created and bound only when the flag was true. With the default, new AmpCabViewModel() has 8
 * children and makes one BuildAssignerControls call; new AmpCabViewModel(true) has 16 children and
 * makes two.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Other
{
    public class AmpCabViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The flag defaults to false, so callers that pass nothing get no label children.
        /// </summary>
        public AmpCabViewModel(bool makeLabelViewModel = false)
        {
            // Stored before any children are created; it is readonly, so the choice cannot change
            // after construction.
            _includeLabelViewModel = makeLabelViewModel;

            AddChildren(
                PreGain = new SelectableRealAssignerControlData(),
                Buzz = new SelectableRealAssignerControlData(),
                Punch = new SelectableRealAssignerControlData(),
                Crunch = new SelectableRealAssignerControlData(),
                Drive = new SelectableRealAssignerControlData(),
                Low = new SelectableRealAssignerControlData(),
                High = new SelectableRealAssignerControlData(),
                PostGain = new SelectableRealAssignerControlData());

            if (_includeLabelViewModel)
            {
                AddChildren(
                    PreGainLabel = new LabelDisplayViewModel(),
                    BuzzLabel = new LabelDisplayViewModel(),
                    PunchLabel = new LabelDisplayViewModel(),
                    CrunchLabel = new LabelDisplayViewModel(),
                    DriveLabel = new LabelDisplayViewModel(),
                    LowLabel = new LabelDisplayViewModel(),
                    HighLabel = new LabelDisplayViewModel(),
                    PostGainLabel = new LabelDisplayViewModel());
            }
        }

        /// <summary>
        /// Constant value that does not depend on the label flag.
        /// </summary>
        public EffectsRackType EffectType { get { return EffectsRackType.AmpCabinet; } }

        public SelectableRealAssignerControlData PreGain { get; private set; }
        public SelectableRealAssignerControlData Buzz { get; private set; }
        public SelectableRealAssignerControlData Punch { get; private set; }
        public SelectableRealAssignerControlData Crunch { get; private set; }
        public SelectableRealAssignerControlData Drive { get; private set; }
        public SelectableRealAssignerControlData Low { get; private set; }
        public SelectableRealAssignerControlData High { get; private set; }
        public SelectableRealAssignerControlData PostGain { get; private set; }

        /// <summary>
        /// These stay null unless the constructor flag was true.
        /// </summary>
        public LabelDisplayViewModel PreGainLabel { get; private set; }
        public LabelDisplayViewModel BuzzLabel { get; private set; }
        public LabelDisplayViewModel PunchLabel { get; private set; }
        public LabelDisplayViewModel CrunchLabel { get; private set; }
        public LabelDisplayViewModel DriveLabel { get; private set; }
        public LabelDisplayViewModel LowLabel { get; private set; }
        public LabelDisplayViewModel HighLabel { get; private set; }
        public LabelDisplayViewModel PostGainLabel { get; private set; }

        readonly bool _includeLabelViewModel;

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The eight parameters always bind, and each scope name equals its property name.
            assignerScope.BuildAssignerControls
                (
                new Dictionary<IBuildsAssignerControl, string>
                {
                   {PreGain, "PreGain"},
                   {Buzz, "Buzz"},
                   {Punch, "Punch"},
                   {Crunch, "Crunch"},
                   {Drive, "Drive"},
                   {Low, "Low"},
                   {High, "High"},
                   {PostGain, "PostGain"}
                }
                );

            // This check is required: without labels every key below is null, and adding a null
            // key to a Dictionary throws ArgumentNullException.
            if (_includeLabelViewModel)
            {
               // Each label binds under its own property name, for example BuzzLabel as
               // "BuzzLabel".
               assignerScope.BuildAssignerControls(
                   new Dictionary<IBuildsAssignerControl, string>
                    {
                       {PreGainLabel, "PreGainLabel"},
                       {BuzzLabel, "BuzzLabel"},
                       {PunchLabel, "PunchLabel"},
                       {CrunchLabel, "CrunchLabel"},
                       {DriveLabel, "DriveLabel"},
                       {LowLabel, "LowLabel"},
                       {HighLabel, "HighLabel"},
                       {PostGainLabel, "PostGainLabel"}
                    }
                   );
            }
        }
    }
}
