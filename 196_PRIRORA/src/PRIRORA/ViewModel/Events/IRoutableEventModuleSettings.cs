/*
 * Gives event settings a settable single-subject routing view model and a routed domains query
 * view model, with methods to start and stop the query.
 */
using PRIRORA.Routing.ViewModels;
using PRIRORA.ViewModel.Routing;

namespace PRIRORA.ViewModel.Events
{
    public interface IRoutableEventModuleSettings
    {
        SingleSubjectRoutingViewModel Routing { get; set; }
        RoutedDomainsQueryViewModel RoutedDomainsQueryViewModel { get; set; }

        void StartQuery();
        void StopQuery();
    }
}
