/*
 * Groups two pan folddown settings, a default and an alternative. Each is a
 * PanSingleFolddownViewModel created and registered as a child in the constructor and exposed
 * through a property with a private setter. LoadInScope loads both into the scope with
 * ExtendAndLoad.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public sealed class PanFolddownsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private PanSingleFolddownViewModel defaultPanFolddownViewModel;
        private PanSingleFolddownViewModel alternativePanFolddownViewModel;

        public PanFolddownsViewModel()
        {
            AddChildren(
                DefaultPanFolddownViewModel = new PanSingleFolddownViewModel(),
                AlternativePanFolddownViewModel = new PanSingleFolddownViewModel());
        }

        public PanSingleFolddownViewModel DefaultPanFolddownViewModel
        {
            get { return defaultPanFolddownViewModel; }
            private set { defaultPanFolddownViewModel = value; }
        }

        public PanSingleFolddownViewModel AlternativePanFolddownViewModel
        {
            get { return alternativePanFolddownViewModel; }
            private set { alternativePanFolddownViewModel = value; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Both children use identical internal names, so the prefixes "Default." and
            // "Alternative." are all that distinguishes their two entries here; each prefix ends
            // with a dot.
            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope>
            {
                {"Default.", DefaultPanFolddownViewModel},
                {"Alternative.", AlternativePanFolddownViewModel},
            });
        }
    }
}
