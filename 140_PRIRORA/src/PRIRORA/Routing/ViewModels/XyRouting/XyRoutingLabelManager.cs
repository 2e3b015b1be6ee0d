using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UIFramework;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    /// <summary>
    /// Manages the set of labels in the manual routing panel.
    /// </summary>
    public class XyRoutingLabelManager : PRIRORA.UIFramework.ViewModel
    {
        readonly RoutedDomainsQueryViewModel _sourceRoutedDomainsQuery;
        readonly RoutedDomainsQueryViewModel _destinationRoutedDomainsQuery;
        string _subjectDisplayNameContents;
        Tuple<IoStyle, int> _filterInstance;
        ObservableCollection<string> _routedDomainsStrings;
        Dictionary<string, string> _sourceLabelsMap;
        Dictionary<string, string> _destinationLabelsMap;
        IEnumerable<int> _indicesOfSubjectsRoutedToMultipleDestinations;
        ObservableCollection<string> _sourceLabels;
        XyRoutingDestinationLabel[] _destinationLabels;
        EventHandler _routeChanged;

        public XyRoutingLabelManager()
        {
            _filterInstance = new Tuple<IoStyle, int>(IoStyle.Unknown, 0);
            _sourceLabels = new ObservableCollection<string>();
            _destinationLabels = new XyRoutingDestinationLabel[0];

            var defaultContextProvider = new ServiceClientContextProvider(GetType().ToString());
            this.AddChildren(_sourceRoutedDomainsQuery = new RoutedDomainsQueryViewModel(defaultContextProvider),
                             _destinationRoutedDomainsQuery = new RoutedDomainsQueryViewModel(defaultContextProvider));
            RoutedDomainsStrings = new ObservableCollection<string>();
            _sourceRoutedDomainsQuery.ResultsStringsChanged += updateIndicesOfMultiRoutedSubjectsAndRaiseEvent;
        }

        /// <summary>
        /// Subject display name indicating the subject to which the currently
        /// displayed query results are applicable.
        /// </summary>
        public string RoutedQuerySubjectDisplayName
        {
            get
            {
                return _subjectDisplayNameContents;
            }
            set
            {
                _subjectDisplayNameContents = value;
                OnPropertyChanged("RoutedQuerySubjectDisplayName");
            }
        }

        /// <summary>
        /// Query results for the subject currently selected.
        /// </summary>
        public ObservableCollection<string> RoutedDomainsStrings
        {
            get
            {
                return _routedDomainsStrings;
            }
            private set
            {
                _routedDomainsStrings = value;
            }
        }

        /// <summary>
        /// Maps from the source labels being shown to the full versions.
        /// </summary>
        public Dictionary<string, string> SourceLabelToFullVersionMap
        {
            get
            {
                return _sourceLabelsMap;
            }
            private set
            {
                _sourceLabelsMap = value;
            }
        }

        /// <summary>
        /// Maps from the destination labels being shown to the full versions.
        /// </summary>
        public Dictionary<string, string> DestinationLabelToFullVersionMap
        {
            get
            {
                return _destinationLabelsMap;
            }
            private set
            {
                _destinationLabelsMap = value;
            }
        }

        /// <summary>
        /// Indices of sources which have been routed to multiple destinations.
        /// </summary>
        public IEnumerable<int> IndicesOfSubjectsRoutedToMultipleDestinations
        {
            get
            {
                return _indicesOfSubjectsRoutedToMultipleDestinations;
            }
            private set
            {
                _indicesOfSubjectsRoutedToMultipleDestinations = value;
            }
        }

        public ObservableCollection<string> SourceLabels
        {
            get
            {
                return _sourceLabels;
            }
            private set
            {
                _sourceLabels = value;
            }
        }

        public int SourceCount
        {
            get
            {
                return SourceLabels.Count;
            }
        }

        public XyRoutingDestinationLabel[] DestinationLabels
        {
            get
            {
                return _destinationLabels;
            }
            private set
            {
                _destinationLabels = value;
            }
        }

        public int DestinationCount
        {
            get
            {
                return DestinationLabels.Length;
            }
        }

        public event EventHandler RouteChanged
        {
            add
            {
                var initial = _routeChanged;
                EventHandler updated;
                do
                {
                    updated = initial;
                    EventHandler set = updated + value;
                    initial = System.Threading.Interlocked.CompareExchange(ref _routeChanged, set, updated);
                }
                while (initial != updated);
            }
            remove
            {
                var initial = _routeChanged;
                EventHandler updated;
                do
                {
                    updated = initial;
                    EventHandler set = updated - value;
                    initial = System.Threading.Interlocked.CompareExchange(ref _routeChanged, set, updated);
                }
                while (initial != updated);
            }
        }

        void updateIndicesOfMultiRoutedSubjectsAndRaiseEvent(object sender, EventArgs e)
        {
            IndicesOfSubjectsRoutedToMultipleDestinations = arrangeIndicesOfSourcesRoutedToMultipleDestinations();
            ReselectRoutedDomainsStrings(_filterInstance.Item1, _filterInstance.Item2);
            _routeChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged("RoutedDomainsStrings");
        }

        /// <summary>
        /// Asynchronously runs the source routed-domain query for the specified subjects.
        /// </summary>
        public void RunSourceQuery(IEnumerable<AddressedSubject> subjects)
        {
            _sourceRoutedDomainsQuery.Run(new SubjectCollection(subjects,
                                                                IoStyle.NormalizedSubjectIndexedOnOutput,
                                                                SubjectStyle.FullName,
                                                                0,
                                                                false,
                                                                GroupingMode.CommonPathPrefix));
        }

        /// <summary>
        /// Asynchronously runs the destination routed-domain query for the specified subjects.
        /// </summary>
        public void RunDestinationQuery(IEnumerable<AddressedSubject> subjects)
        {
            _destinationRoutedDomainsQuery.Run(new SubjectCollection(subjects,
                                                                     IoStyle.NormalizedSubjectIndexedOnInput,
                                                                     SubjectStyle.FullName,
                                                                     0,
                                                                     false,
                                                                     GroupingMode.CommonPathPrefix));
        }

        /// <summary>
        /// Stops all queries.
        /// </summary>
        public void StopQueries()
        {
            _sourceRoutedDomainsQuery.Stop();
            _destinationRoutedDomainsQuery.Stop();
        }

        public int UpdateSourceLabels(IList<string> labels)
        {
            SourceLabelToFullVersionMap = new Dictionary<string, string>();
            foreach (string label in labels)
            {
                string processed = NormalizeLabel(label, SourceLabelToFullVersionMap.Keys);
                SourceLabelToFullVersionMap[RoutingHelpers.ShortenDisplayString(processed, 30)] = processed;
            }

            SourceLabels = new ObservableCollection<string>(SourceLabelToFullVersionMap.Keys);
            return SourceLabels.Count;
        }

        public int UpdateDestinationLabels(XyRoutingDestinationLabel[] labels)
        {
            DestinationLabelToFullVersionMap = new Dictionary<string, string>();
            for (int i = 0; i < labels.Length; ++i)
            {
                string processed = NormalizeLabel(labels[i].Label, DestinationLabelToFullVersionMap.Keys);
                DestinationLabelToFullVersionMap[RoutingHelpers.ShortenDisplayString(processed, 30)] = processed;
                labels[i].Label = processed;
            }

            DestinationLabels = labels;
            return DestinationLabelToFullVersionMap.Count;
        }

        /// <summary>
        /// Returns the routed-domain query results for the source subject at the specified index.
        /// </summary>
        public ObservableCollection<string> GetSourceRoutedDomainsStrings(int index)
        {
            if (_sourceRoutedDomainsQuery.ShortenedResultsStrings.Count > index)
                return _sourceRoutedDomainsQuery.ShortenedResultsStrings[index];
            else
                return null;
        }

        /// <summary>
        /// Returns the routed-domain query results for the destination subject at the specified index.
        /// </summary>
        public ObservableCollection<string> GetDestinationRoutedDomainsStrings(int index)
        {
            if (_destinationRoutedDomainsQuery.ShortenedResultsStrings.Count > index)
                return _destinationRoutedDomainsQuery.ShortenedResultsStrings[index];
            else
                return null;
        }

        /// <summary>
        /// Sets the label that is currently selected.
        /// </summary>
        public void SetSelectedLabelId(IoStyle style, int index)
        {
            _filterInstance = new Tuple<IoStyle, int>(style, index);
        }

        /// <summary>
        /// Clear the currently shown query results.
        /// </summary>
        public void ClearRoutedQueryStrings()
        {
            RoutedDomainsStrings = new ObservableCollection<string>();
            RoutedQuerySubjectDisplayName = string.Empty;
            ClearSelectedLabelId();
            OnPropertyChanged("RoutedDomainsStrings");
        }

        /// <summary>
        /// Help function to reselect the query results of the specific subject.
        /// </summary>
        public void ReselectRoutedDomainsStrings(IoStyle style, int index)
        {
            switch (style)
            {
                case IoStyle.NormalizedSubjectIndexedOnOutput:
                    {
                        RoutedDomainsStrings = GetSourceRoutedDomainsStrings(index);
                    }
                    break;

                case IoStyle.NormalizedSubjectIndexedOnInput:
                    {
                        RoutedDomainsStrings = GetDestinationRoutedDomainsStrings(index);
                    }
                    break;
                default:
                    {
                        ClearRoutedQueryStrings();
                    }
                    return;
            }

            OnPropertyChanged("RoutedDomainsStrings");
        }

        void ClearSelectedLabelId()
        {
            SetSelectedLabelId(IoStyle.Unknown, 0);
        }

        int[] arrangeIndicesOfSourcesRoutedToMultipleDestinations()
        {
            ResultsIndices queryIndices = new ResultsIndices();
            queryIndices.queryStrings = _sourceRoutedDomainsQuery.ResultsStrings.ToArray();
            return queryIndices.queryStrings.Where(set => set.Count > 1).Select(queryIndices.IndexOf).ToArray();
        }

        string NormalizeLabel(string label, ICollection<string> existingLabels)
        {
            PriroraAssert.Assert(label != null);
            PriroraAssert.Assert(existingLabels != null);

            return RoutingHelpers.EnsureUniqueWithinCollection(RoutingHelpers.RemoveTrailingSpaces(label), existingLabels);
        }

        sealed class ResultsIndices
        {
            public ObservableCollection<string>[] queryStrings;

            public int IndexOf(ObservableCollection<string> pathSet)
            {
                return Array.IndexOf(queryStrings, pathSet);
            }
        }
    }
}
