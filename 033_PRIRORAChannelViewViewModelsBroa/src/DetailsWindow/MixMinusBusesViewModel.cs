/*
 * Creates 48 mix-minus bus detail view models numbered 1 to 48 and loads them under a root
 * assigner scope with an empty prefix and index 1. Each bus carries the one-based Number it was
 * given at creation.
 */
using System.Linq;
using PRIRORA.ViewModel.Channel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class MixMinusBusesViewModel : ContainerViewModel
    {
        public MixMinusBusesViewModel()
        {
            ChangeComponentAndDeleteImage();
        }
        
        public ObservableCollection<MixMinusBusDetailsViewModel> Buses { get; private set; }

        public int Count
        {
            // Fixed bus count; the constructor reads it once.
            get { return 48; }
        }

        private void ChangeComponentAndDeleteImage()
        {
            // Range(1, 48) gives 1 through 48; the same collection is stored in Buses and added as
            // a child.
            AddChildren(Buses = new ObservableCollection<MixMinusBusDetailsViewModel>(Enumerable.Range(1, Count).Select(captionSet => new MixMinusBusDetailsViewModel
            {
                Number = captionSet
            })));
        }
        public override void Load()
        {
            base.Load();

            // Root scope with an empty prefix and index 1; each bus is loaded under it.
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
