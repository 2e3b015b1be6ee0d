/*
 * Shows the logical device slots that match the last applied tag filter and the selected IO style.
 * The constructor waits for imported components; OnImportsReady then subscribes to the query
 * service and the domains cache and runs the first refresh. Registrations, deregistrations,
 * subscription changes, filter applies and IO style changes all call RefreshResults, while a cache
 * invalidation empties the results. Each result view model is subscribed to its domain's tag
 * changes so the filter can offer a reapply when the tags drift away from it.
 */
using IONet.ViewModels;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Tagging;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    public class LogicalDevicesQueryViewModel : ViewModel
    {
        private ReadOnlyObservableCollection<LogicalDeviceViewModel> _results;
        private RoutingAssignerArgs.IoStyle _ioStyleFilter;
        /// <summary>
        /// Set once imports are ready; RefreshResults does nothing until then.
        /// </summary>
        private bool _initialized;
        private TagFiltersViewModel _tagFilters;
        /// <summary>
        /// The filter most recently applied, not what is being edited in the filter UI; it starts
        /// as FilterArguments.Empty.
        /// </summary>
        private FilterArguments _lastTagFilters = FilterArguments.Empty;
        private NetQueryServiceCallback _queryService;
        private DomainsCache _domains;

        public LogicalDevicesQueryViewModel(TaggingContextViewModel taggingContext)
        {
            // The child filter is registered with AddChildren, and its Applied event is removed
            // again in Dispose.
            AddChildren(TagsFilter = new TagFiltersViewModel(taggingContext, true));
            TagsFilter.Applied += OnTagsFilterApplied;

            Imports.Instance.CallWhenReady(OnImportsReady);
        }


        public RoutingAssignerArgs.IoStyle IoStyleFilter
        {
            get { return _ioStyleFilter; }
            set
            {
                if (_ioStyleFilter == value)
                {
                    return;
                }
                _ioStyleFilter = value;
                OnPropertyChanged("IoStyleFilter");
                RefreshResults();
            }
        }

        public TagFiltersViewModel TagsFilter
        {
            get { return _tagFilters; }
            private set { _tagFilters = value; }
        }

        public ReadOnlyObservableCollection<LogicalDeviceViewModel> Results
        {
            get
            {
                return _results;
            }
            private set
            {
                _results = value;
                OnPropertyChanged("Results");
            }
        }

        /// <summary>
        /// Gets the slots for the applied tags and the IO style, and replaces the results only when
        /// they differ.
        /// </summary>
        private void RefreshResults()
        {
            if (!_initialized)
            {
                return;
            }

            var tagFilters = _lastTagFilters;
            PriroraAssert.Assert(tagFilters != null, "tagFilters is null");
            var newAddresses = Imports.Instance.GetLogicalDeviceSlots(tagFilters, IoStyleFilter);
            // With results for slots A, B and C and new slots A, B and D, the lengths match but
            // IsNewSlot(D) is true, so the collection is rebuilt.
            if ((Results == null) || (newAddresses.Length != Results.Count) || 
                newAddresses.Any(IsNewSlot))
            {
                // IP-4494 - Recreate the viewmodels, because the entire collection can change without the list 
                // length changing (which would prevent the UI collection from updating).
                var newResults = LogicalsImportsExtensions.CreateLogicalDeviceViewModels(newAddresses).Select(SubscribeToTagsChanged).ToArray();
                SetResults(newResults);
            }
        }

        private void ClearResults()
        {
            SetResults(new LogicalDeviceViewModel[] { });
        }

        /// <summary>
        /// Inside the UpdateUI callback, each old view model loses its tag handler and is disposed
        /// before the new collection replaces it.
        /// </summary>
        private void SetResults(LogicalDeviceViewModel[] newResults)
        {
            PriroraAssert.Assert(newResults != null, "newResults is null");

            this.UpdateUI(() =>
                {
                    var results = Results;
                    if (results != null)
                    {
                        foreach (var result in results)
                        {
                            result.Domain.Domain.TagsChanged -= OnDomainTagsChanged;
                            result.Dispose();
                        }
                    }
                    Results = newResults.BuildReadOnlyObservableCollection();
                }, false);
        }

        /// <summary>
        /// Only flags the filter for reapplying and leaves the results as they are.
        /// </summary>
        private void OnDomainTagsChanged(object sender, TagsEventArgs<Address> e)
        {
            var domain = sender as Domain;
            if (domain != null)
            {
                // The flag is set when exactly one of the filter tags and the domain tags is null,
                // or when the domain lacks a filter tag; with filter tags {x} and domain tags
                // changed to {y}, HasTags fails and CanBeReapplied becomes true.
                if ((_lastTagFilters.Tags == null != (domain.Tags == null)) ||
                    ((_lastTagFilters.Tags != null) && !domain.HasTags(_lastTagFilters.Tags.Select(tag => tag.Value))))
                {
                    // Start showing a "Reapply" button for filters that no longer match the results.
                    TagsFilter.CanBeReapplied = true;
                }
            }

        }

        private void OnImportsReady(Container importedComponents)
        {
            PriroraAssert.Assert(importedComponents != null, "importedComponents is null");

            // The services are kept in fields so that Dispose can detach from them.
            var queryService = _queryService = importedComponents.Get<NetQueryServiceCallback>();
            queryService.SubscriptionStateChanged += OnSubscriptionStateChanged;
            queryService.LogicalDeviceRegistered += OnLogicalDeviceRegistered;
            queryService.LogicalDeviceDeregistered += OnLogicalDeviceDeregistered;

            var domains = _domains = importedComponents.Get<DomainsCache>();
            PriroraAssert.Assert(domains != null, "domainsCache is null");
            domains.Invalidated += OnDomainsCacheInvalidated;

            // The flag is set before the refresh because RefreshResults returns at once while it
            // is false.
            _initialized = true;
            RefreshResults();
        }

        private void OnDomainsCacheInvalidated(object sender, EventArgs e)
        {
            ClearResults();
        }

        private void OnSubscriptionStateChanged(object sender, EventArgs e)
        {
            var queryService = (NetQueryServiceCallback) sender;
            // Only refreshes when the subscription becomes active.
            if (queryService.IsSubscribed)
            {
                RefreshResults();
            }
        }

        private void OnLogicalDeviceRegistered(object sender, RegistrationEventArgs<Address> e)
        {
            RefreshResults();
        }

        private void OnLogicalDeviceDeregistered(object sender, RegistrationEventArgs<Address> e)
        {
            RefreshResults();
        }

        private void OnTagsFilterApplied(object sender, FilterEventArgs e)
        {
            _lastTagFilters = e.FilterArguments;
            RefreshResults();
        }

        /// <summary>
        /// Detaches from every event source; the result view models themselves are disposed only in
        /// SetResults.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    TagsFilter.Applied -= OnTagsFilterApplied;
                    if (_queryService != null)
                    {
                        _queryService.SubscriptionStateChanged -= OnSubscriptionStateChanged;
                        _queryService.LogicalDeviceRegistered -= OnLogicalDeviceRegistered;
                        _queryService.LogicalDeviceDeregistered -= OnLogicalDeviceDeregistered;
                    }
                    if (_domains != null)
                    {
                        _domains.Invalidated -= OnDomainsCacheInvalidated;
                    }
                    var results = Results;
                    if (results != null)
                    {
                        foreach (var result in results)
                        {
                            result.Domain.Domain.TagsChanged -= OnDomainTagsChanged;
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Linear scan over Results for each slot, comparing each result's Domain.Domain to the
        /// slot with Equals.
        /// </summary>
        private bool IsNewSlot(Slot slot)
        {
            return Results.FirstOrDefault(deviceViewModel => deviceViewModel.Domain.Domain.Equals(slot)) == null;
        }
        /// <summary>
        /// Returns the same instance so it can be used inside the Select that builds the results.
        /// </summary>
        private LogicalDeviceViewModel SubscribeToTagsChanged(LogicalDeviceViewModel deviceViewModel)
        {
            deviceViewModel.Domain.Domain.TagsChanged += OnDomainTagsChanged;
            return deviceViewModel;
        }
    }
}
