/*
 * A string property view model that displays an empty string when it is constructed.
 */
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.IO
{
    public sealed class NameViewModel : PropertyViewModel<string>
    {
        public NameViewModel()
        {
            Display(string.Empty);
        }
    }
}
