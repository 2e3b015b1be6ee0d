/*
 * A double-valued property view model for a gain that adds nothing to its base.
 */
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.IO
{
    public class GainViewModel: PropertyViewModel<double>
    {
        public GainViewModel()
        {
        }
    }
}
