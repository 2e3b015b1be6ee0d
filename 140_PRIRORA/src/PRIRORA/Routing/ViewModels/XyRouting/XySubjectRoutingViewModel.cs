using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels.ResultPicking;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.Utils;
using Routing.ViewModels;


namespace PRIRORA.Routing.ViewModels.XyRouting
{
    public class XySubjectRoutingViewModel :
        SubjectRoutingViewModel,
        ManualRoutingViewModel.IProvidesQueryResults
    {
        static readonly SeverityTraceSource _trace = new SeverityTraceSource("XySubjectRoutingViewModel");
        EventHandler _refreshed;
        readonly IoStyle _ioStyle = IoStyle.NormalizedSubjectIndexedOnOutput;
        AddressedSubject[] _subjects;
        static readonly RoutingQueryResultViewModel[] _emptyArray = new RoutingQueryResultViewModel[0];
        readonly IEnumerable<RoutingQueryResultViewModel> _allResults;
        readonly IEnumerable<RoutingQueryResultViewModel> _selectedResults;

        public event EventHandler FinishedRefreshingResults
        {
            add
            {
                var initial = _refreshed;
                EventHandler updated;
                do
                {
                    updated = initial;
                    EventHandler set = updated + value;
                    initial = System.Threading.Interlocked.CompareExchange(ref _refreshed, set, updated);
                }
                while (initial != updated);
            }
            remove
            {
                var initial = _refreshed;
                EventHandler updated;
                do
                {
                    updated = initial;
                    EventHandler set = updated - value;
                    initial = System.Threading.Interlocked.CompareExchange(ref _refreshed, set, updated);
                }
                while (initial != updated);
            }
        }

        void OnRoutableDomainsQueryFinishedRefreshingResults(object sender, EventArgs e)
        {
            _refreshed?.Invoke(this, EventArgs.Empty);
        }

        public XySubjectRoutingViewModel(QueryResultsXyRoutingViewModel queryResults, IServiceClientContextProvider contextProvider)
            : base(queryResults, contextProvider)
        {
            _allResults = _emptyArray;
            _selectedResults = _emptyArray;

            this.AddChildren(RoutableDomainsQuery     = new XyDataRoutableDomainsQueryViewModel(queryResults),
                             Router                   = new ManualRoutingViewModel(this, contextProvider));
            RoutableDomainsQuery.RefreshedIsSessionBusy += RoutableDomainsQuery_RefreshedIsSessionBusy;
            ((XyDataRoutableDomainsQueryViewModel)RoutableDomainsQuery).FinishedRefreshingResults += OnRoutableDomainsQueryFinishedRefreshingResults;
        }

        /// <summary>
        /// Subject-IO style.
        /// </summary>
        public IoStyle SubjectIoStyle { get { return _ioStyle; } }

        /// <summary>
        /// Sets or gets the addressed subjects.
        /// </summary>
        public AddressedSubject[] AddressedSubjects
        {
            get
            {
                return _subjects;
            }
            set
            {
                _subjects = value;
            }
        }

        protected override SubjectCollection GetSubjects()
        {
            if (AddressedSubjects == null)
            {
                return new SubjectCollection((Subject)null, SubjectIoStyle, 0, DomainGroupingMode);
            }
            else
            {
                if (AddressedSubjects.Length > 1)
                {
                    return new SubjectCollection(AddressedSubjects, SubjectIoStyle, SubjectStyle.FullName, 0, false, DomainGroupingMode);
                }
                else if (AddressedSubjects.Length == 0)
                {
                    return SubjectCollection.Empty;
                }
                else
                {
                    return new SubjectCollection(AddressedSubjects[0], SubjectIoStyle, 0, DomainGroupingMode);
                }
            }
        }

        public void RunQueries()
        {
            if (SubjectIoStyle != IoStyle.Unknown &&
                AddressedSubjects != null)
            {
                ReRunQueries();
            }
            else
            {
                _trace.TraceEvent(TraceEventType.Verbose, 0, "Insufficient arguments to run queries.");
            }
        }

        public void StopQuery()
        {
            RoutableDomainsQuery.Clear();
        }

        public IEnumerable<RoutingQueryResultViewModel> AllQueryResults { get { return _allResults; } }

        public IEnumerable<RoutingQueryResultViewModel> SelectedQueryResults { get { return SelectedResults; } }

        public IEnumerable<RoutingQueryResultViewModel> SelectedQueryResultsRange { get { return _selectedResults; } }

        public IEnumerable<RoutingQueryResult> GetQueryResultsForRouting(bool exhaustive)
        {
            SelectedQueryResultsPicker resultContext = new SelectedQueryResultsPicker(SelectedResults);
            return resultContext.PickResults(new PickResultsOptions { Exhaustive = exhaustive, Routable = true, SingleRouteOnly = false });
        }
    }
}
