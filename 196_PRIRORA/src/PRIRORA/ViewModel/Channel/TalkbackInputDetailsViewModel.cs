/*
 * Holds two talkback input sections, numbered 1 and 2, and loads both into an assigner scope
 * through the container's scoped-children loading, adding no controls of its own.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    public sealed class TalkbackInputDetailsViewModel :
        ContainerViewModel, ILoadsInAssignerScope
    {
        public TalkbackInputDetailsViewModel()
        {
            // Number becomes the index of each section's own scope, which keeps the two sections'
            // same-named controls apart.
            AddChildren(SectionA = new TalkbackInputSectionDetailsViewModel { Number = 1 },
                        SectionB = new TalkbackInputSectionDetailsViewModel { Number = 2 });
        }

        #region Controls
        public TalkbackInputSectionDetailsViewModel SectionA { get; private set; }
        public TalkbackInputSectionDetailsViewModel SectionB { get; private set; }
        #endregion

        #region ILoadsInAssignerScope Implementation
        public void LoadInScope(
            AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
        }
        #endregion
    }
}
