using System;
using System.Collections.Generic;
using PRIRORA.Routing.Remote.Querying;


namespace PRIRORA.Routing.ViewModels.ResultPicking
{
    public interface IPicksQueryResults : IDisposable
    {
        IEnumerable<RoutingQueryResult> PickResults(PickResultsOptions options);
    }
}
