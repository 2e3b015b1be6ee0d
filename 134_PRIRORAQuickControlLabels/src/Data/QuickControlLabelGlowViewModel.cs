/*
 * Assigner control view model for the glow control that adds no behaviour of its own.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.QuickControlLabels.Data {
    public class QuickControlLabelGlowViewModel : AssignerControlViewModel
    {
        public QuickControlLabelGlowViewModel()
            : base()
        {

        }
        
    }
}
