/*
 * Defines a contract for view models that expose their tags as an observable collection.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    public interface IHasTags
    {
        ObservableCollection<TagViewModel> Tags { get; }
    }
}
