/*
 * Exposes an operating level as an integer-valued control together with the integer values the
 * device supports.
 */
using System.Collections.ObjectModel;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasOperatingLevel
    {
        IOperatingLevel OperatingLevel { get; }
    }

    public interface IOperatingLevel
    {
        RealAsIntAssignerControlViewModel Value { get; }
        ReadOnlyObservableCollection<int> SupportedValues { get;}
    }
}
