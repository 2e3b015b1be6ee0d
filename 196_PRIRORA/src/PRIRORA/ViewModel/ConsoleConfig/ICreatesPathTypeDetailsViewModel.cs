/*
 * Builds a path type details view model for a given path type name.
 */
namespace PRIRORA.ViewModel.ConsoleConfig
{
    public interface ICreatesPathTypeDetailsViewModel
    {
        PathTypeDetailsViewModel CreatePathTypeDetailsViewModel(ConsoleConfigurationUtils.PathTypeName pathType);
    }
}
