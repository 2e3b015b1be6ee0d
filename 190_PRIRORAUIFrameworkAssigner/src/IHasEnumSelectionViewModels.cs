using System.Collections.Generic;
using System.ComponentModel;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Anything that contains a collection of switch view models that need to e.g. be loaded in scope
    /// </summary>
    public interface IHasEnumSelectionViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Each selection is expected to be loaded into the owner's scope.
        /// </summary>
        IEnumerable<GenericEnumValueNameAssignerControlViewModel> EnumSelections { get; }
    }
}
