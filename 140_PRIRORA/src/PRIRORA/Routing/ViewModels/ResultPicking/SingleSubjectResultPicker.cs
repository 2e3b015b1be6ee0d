using System.Collections.Generic;
using System.Linq;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels.ResultPicking
{
    /// <summary>
    /// Picks the results selected for the one subject of a routing view model (196's
    /// SingleSubjectRoutingViewModel); a single route only is the first of them.
    /// </summary>
    public class SingleSubjectResultPicker : IPicksQueryResults
    {
        private readonly SubjectRoutingViewModel routingViewModel;

        public SingleSubjectResultPicker(SubjectRoutingViewModel routingViewModel)
        {
            this.routingViewModel = routingViewModel;
        }

        public IEnumerable<RoutingQueryResult> PickResults(PickResultsOptions options)
        {
            using (var picker = new global::Routing.ViewModels.SelectedQueryResultsPicker(routingViewModel.SelectedResults))
            {
                var results = picker.PickResults(options);
                return options.SingleRouteOnly ? results.Take(1).ToList() : results.ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
