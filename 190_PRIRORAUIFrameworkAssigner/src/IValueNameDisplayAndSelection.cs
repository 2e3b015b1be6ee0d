/*
 * Exposes the current value name, the valid names to choose from and whether selection is enabled,
 * and requests a new value by name.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.UIFramework.Assigner
{
    public interface IValueNameDisplayAndSelection
    {
        string ValueName { get; }
        ReadOnlyObservableCollection<string> ValidValueNames { get; }
        bool SelectionEnabled { get; }
        void RequestSetValue(string stringValueName);
    }
}
