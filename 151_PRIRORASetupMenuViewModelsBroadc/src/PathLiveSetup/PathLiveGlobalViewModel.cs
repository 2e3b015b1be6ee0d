/*
 * Global variant of the path-live settings. It fixes the regularity to studio ID and global, and
 * creates its own tag, trigger and bus children from the shared tagging context. When loaded, it
 * extends the scope with "Global." before running the base loading.
 */
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    public class PathLiveGlobalViewModel : PathLiveViewModel
    {
        public PathLiveGlobalViewModel(TaggingContextViewModel taggingContextViewModel)
            : base(AssignerRegularity.StudioIdAndGlobal, taggingContextViewModel)
        {
            // The base constructor has already set AssignerRegularity and TaggingContextViewModel,
            // which these children read.
            AddChildren(
                SourceTags = new PathLiveTriggerTagsViewModel(TaggingContextViewModel),
                SourcePaths = new PathLiveTriggersViewModel(AssignerRegularity),
                DestPaths = new PathLiveBussesViewModel(AssignerRegularity));
        }

        /// <summary>
        /// Sealed, so no subclass can replace the instances assigned in the constructor.
        /// </summary>
        public override sealed PathLiveTriggerTagsViewModel SourceTags { get; protected set; }

        public override sealed PathLiveTriggersViewModel SourcePaths { get; protected set; }

        public override sealed PathLiveBussesViewModel DestPaths { get; protected set; }

        public override void LoadInScope(AssignerScope assignerScope)
        {
            var extendedScope = assignerScope.Extend("Global.");
            // Set explicitly on the extended scope, so base loading uses studio ID and global
            // regularity whatever the incoming scope held.
            extendedScope.Regularity = AssignerRegularity.StudioIdAndGlobal;
            base.LoadInScope(extendedScope);
        }
    }
}
