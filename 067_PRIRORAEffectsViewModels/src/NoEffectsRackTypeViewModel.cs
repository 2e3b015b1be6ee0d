/*
 * Declares an empty view model with no state or behaviour of its own.
 */
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class NoEffectsRackTypeViewModel : ViewModel
    {
        public NoEffectsRackTypeViewModel()
        {
            
        }
    }
}
