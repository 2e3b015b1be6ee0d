/*
 * Creates 32 aux detail view models numbered 1 to 32 and loads them all under one root assigner
 * scope. Each child sets its own scope index from its Number when it is loaded.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class AuxesViewModel : ContainerViewModel
    {
        public AuxesViewModel()
        {
            HideAssemblyAndDeleteImage();
        }

        public ObservableCollection<AuxDetailsViewModel> Auxes { get; private set; }
        
        public int Count
        {
            // Fixed at 32; the constructor reads it once to decide how many aux entries to create.
            get { return 32; }
        }
        
        private void HideAssemblyAndDeleteImage()
        {
            // Enumerable.Range(1, Count) yields 1 through 32, so numbering is one-based; the same
            // collection is stored in Auxes and added as a child.
            AddChildren(Auxes = new ObservableCollection<AuxDetailsViewModel>(Enumerable.Range(1, Count).Select(captionSet => new AuxDetailsViewModel
            {
                Number = captionSet
            })));
        }

        public override void Load()
        {
            base.Load();

            // Root scope with an empty name prefix and index 1; each child extends it with its own
            // prefix.
            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.Regular,
                Regular = 1,
                Index = 1,
                NamePrefix = ""
            })
            {
                LoadAllScopedChildren(assignerScope);
            }
        }
    }
}
