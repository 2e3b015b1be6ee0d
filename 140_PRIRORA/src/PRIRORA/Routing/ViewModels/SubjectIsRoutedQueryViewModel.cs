/*
 * Tracks whether any subject in the routed-query results has at least one routing result, and
 * exposes this as SubjectIsRouted together with a change event. Results are kept in a dictionary
 * keyed by subject: BuildResults replaces it, RefreshInResults overwrites or adds entries, and
 * RemoveFromResults deletes them. Each of these recomputes the flag afterwards. The event fires
 * only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels
{
    public class SubjectIsRoutedQueryViewModel : QueryViewModel<IRoutesQueryService>
    {
        private Dictionary<Subject, RoutingQueryResult[]> _results;
        private bool _isRouted;

        public SubjectIsRoutedQueryViewModel()
            : base(QueryServiceClientProvider.Instance.RoutedServiceClient)
        {            
        }

        public bool SubjectIsRouted
        {
            get { return _isRouted; }
            // Equal values return early, so SubjectIsRoutedChanged is raised only on real
            // transitions.
            private set
            {
                if (_isRouted == value)
                {
                    return;
                }
                _isRouted = value;
                OnSubjectIsRoutedChanged();
            }
        }

        public event EventHandler SubjectIsRoutedChanged;
        
        public override void BuildResults(SubjectCollection subjects, SubjectAndQueryResults[] subjectAndQuery)
        {
            // The flag is reset to false only when there were no earlier results, and then
            // recomputed. ToDictionary throws an ArgumentException if subjectAndQuery contains the
            // same Subject twice.
            if(_results == null || _results.Count == 0)
            {
                SubjectIsRouted = false;
            }
            _results = subjectAndQuery.ToDictionary(result => result.Subject, result => result.QueryResults);
            UpdateSubjectIsRouted();
        }

        /// <summary>
        /// Does nothing before BuildResults has run; subjects not yet present are added rather than
        /// rejected.
        /// </summary>
        public override void RefreshInResults(SubjectAndQueryResults[] refreshedResults)
        {
            if(_results == null)
            {
                return;
            }
            foreach (var refreshedResult in refreshedResults)
            {
                _results[refreshedResult.Subject] = refreshedResult.QueryResults;
            }
            UpdateSubjectIsRouted();
        }

        public override void RemoveFromResults(SubjectAndQueryResults[] removedResults)
        {
            if (_results == null)
            {
                return;
            }
            foreach (var removedResult in removedResults)
            {
                Subject subject = removedResult.Subject;
                // Subjects not in the results are skipped.
                if (_results.ContainsKey(subject))
                {
                    _results.Remove(subject);
                }
            }
            UpdateSubjectIsRouted();
        }

        /// <summary>
        /// Subject and busy-state refreshes do not affect this flag, so both are no-ops.
        /// </summary>
        public override void RefreshSubjects(SubjectCollection subjects)
        {
        }

        public override void RefreshIsSessionBusy(bool isSessionBusy)
        {
        }

        private void OnSubjectIsRoutedChanged()
        {
            var handler = SubjectIsRoutedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void UpdateSubjectIsRouted()
        {
            // Example: {A: [], B: [r1]} gives true; an empty dictionary or only empty arrays give
            // false.
            SubjectIsRouted = _results.Values.Any(results => results.Length != 0);
        }
    }
}
