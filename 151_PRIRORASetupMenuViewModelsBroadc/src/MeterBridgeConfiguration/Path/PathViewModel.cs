/*
 * Holds the source of a meter path as a regularity kind plus a regular number inside that kind's
 * range. ChangeRegularity keeps the number within the new kind's Min to Max range. ResetToDefault
 * returns both values to the None kind and its minimum.
 */
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.Path
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class PathViewModel : ViewModel
    {
        private int _regular;
        private AssignerRegularity _regularity;
        internal const AssignerRegularity DefaultRegularity = AssignerRegularity.FixedSupported_None;

        public PathViewModel()
        {
            Regularity = AssignerRegularity.FixedSupported_None;
            Regular = AssignerRegularityHelper.Min(AssignerRegularity.FixedSupported_None);
        }

        public PathViewModel(AssignerRegularity regularity, int regular)
        {
            Regularity = regularity;
            Regular = regular;
        }

        public int Regular
        {
            get
            {
                return _regular;
            }
            set
            {
                _regular = value;
                OnPropertyChanged("Regular");
            }
        }

        public AssignerRegularity Regularity
        {
            get
            {
                return _regularity;
            }
            set
            {
                _regularity = value;
                OnPropertyChanged("Regularity");
            }
        }

        internal void ChangeRegularity(AssignerRegularity regularity)
        {
            // Moving from None to another kind always starts at that kind's minimum, even if the
            // old number would fit.
            if (Regularity == AssignerRegularity.FixedSupported_None && Regularity != regularity)
            {
                Regular = AssignerRegularityHelper.Min(regularity);
            }

            // Otherwise the number is kept only if it lies inside the new bounds. If the new range
            // were 1 to 64, a number of 70 would fall back to 1, while 12 would be kept.
            if(Regular < AssignerRegularityHelper.Min(regularity) || Regular > AssignerRegularityHelper.Max(regularity))
            {
                Regular = AssignerRegularityHelper.Min(regularity);
            }

            // The regularity is set last, so Regular is already in range when the Regularity
            // change is notified.
            Regularity = regularity;
        }

        internal void ResetToDefault()
        {
            Regularity = AssignerRegularity.FixedSupported_None;
            Regular = AssignerRegularityHelper.Min(AssignerRegularity.FixedSupported_None);
        }
    }
}
