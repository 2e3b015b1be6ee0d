using System.Collections.Generic;
using System.ComponentModel;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Anything that contains a collection of switch view models that need to e.g. be loaded in scope
    /// </summary>
    public interface IHasLedSwitchViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Switches that the owner loads into its assigner scope.
        /// </summary>
        IEnumerable<LedSwitchAssignerControlViewModel> Switches { get; }
    }
}
