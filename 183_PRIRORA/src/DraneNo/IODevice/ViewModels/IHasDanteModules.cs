using System.Collections.ObjectModel;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Implemented by devices that hold Dante modules.
    /// </summary>
    public interface IHasDanteModules
    {
        IDanteModulesVm DanteModules { get; }
    }

    public interface IDanteModulesVm
    {
        ReadOnlyObservableCollection<IDanteModuleVm> Modules { get; }
    }

    /* Interface for a Dante Module without SRC*/
    public interface IDanteModuleVm
    {
        int Number { get; }
        /// <summary>
        /// Shows whether the module slot is populated.
        /// </summary>
        LedAssignerControlViewModel IsFitted { get; }
    }

    /* Interface for a Dante Module with SRC*/
    public interface IDanteModuleWithSrcVm : IDanteModuleVm
    {
        /// <summary>
        /// Only modules with SRC expose this switch.
        /// </summary>
        LedSwitchAssignerControlViewModel SrcEnabled { get; }
    }
}
