/*
 * Lets a user edit a console's path configuration, working on view-model clones of the path pools
 * and path collections held by a ConsoleConfigBackingData and writing the edits back through
 * Apply. The constructor builds its children in a fixed order: pools are cloned, the DSP totals
 * are wired to the Full pool, collection blocks are created, then collections are cloned and
 * handed to the blocks, and only then is state loaded from the backing data. Leaving edit mode,
 * with interop mode also off, throws away local edits by reloading from the backing data unless
 * the IsCurrentlyApplyingOrRefreshing flag asks to skip that one reload. Pending-change tracking
 * combines a local path-config flag with the numbering view model's own flag. Through
 * IManagesPathConfigurations, other components can subscribe to DSP usage changes for a regularity
 * and get import or export configurators for it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.AssignerGroups;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class ConsoleConfigurationViewModel : ContainerViewModel, ILoadsInAssignerScope, IMakesInitialAssignments, IManagesPathConfigurations
    {
        /// <summary>
        /// Holds the configuration as last loaded or applied; the collections and pools shown here
        /// are clones of it, so edits reach it only through Apply.
        /// </summary>
        private readonly ConsoleConfigBackingData _backingData;
        private readonly PathCollectionSelectorViewModel _pathCollectionSelectorViewModel;
        private readonly MatricesViewModel _matricesViewModel;
        private bool _isEditable;
        private bool _isInInteropMode;
        /// <summary>
        /// Covers path collection edits only; numbering edits are tracked by PathNumberingConfig
        /// and combined in HasPendingChanges.
        /// </summary>
        private bool _hasPathConfigPendingChanges;
        private List<PathPoolViewModel> _allPathPools;
        /// <summary>
        /// Starts empty and is replaced by the cloned dictionary in
        /// InstantiatePathCollectionViewModels, keyed by path type name.
        /// </summary>
        private Dictionary<ConsoleConfigurationUtils.PathTypeName, PathCollectionViewModel> _pathCollections;
        /// <summary>
        /// The one collection whose instances are shown at the moment, or null;
        /// UpdateCollectionInstancesVisible keeps at most one visible.
        /// </summary>
        private PathCollectionViewModel _pathCollectionWithVisibleInstances;
        private ObservableCollection<PathPoolViewModel> _displayedPathPools;
        private readonly RangeEnabledObservableCollection<PathCollectionBlockViewModel> _pathCollectionsBlocks;
        private readonly PathNumberingViewModel _pathNumberingConfig;
        private readonly FormatsPagingViewModel _formatsPaging;
        /// <summary>
        /// One-shot flag read when edit and interop modes both end: if set, it is cleared and the
        /// reload from backing data is skipped.
        /// </summary>
        private bool _isCurrentlyApplyingOrRefreshing;
        private readonly ApplyProgress _applySyncProgress;
        private PathPoolUsageStatisticsViewModel _totalDspUsageStats;

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("ConsoleConfigurationViewModel", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// The optional creator is passed only to the backing data, which uses it when building
        /// path type details.
        /// </summary>
        public ConsoleConfigurationViewModel(ICreatesPathTypeDetailsViewModel pathTypeDetailsVmCreator = null)
        {
            _pathCollections = new Dictionary<ConsoleConfigurationUtils.PathTypeName, PathCollectionViewModel>();
            _applySyncProgress = new ApplyProgress();

            // Fields are assigned inside the AddChildren call so each child is stored and
            // registered in one step; the backing data receives the shared ApplySyncProgress.
            AddChildren(
                _pathCollectionSelectorViewModel = new PathCollectionSelectorViewModel(),
                _backingData = new ConsoleConfigBackingData(ApplySyncProgress, pathTypeDetailsVmCreator),
                _pathNumberingConfig = new PathNumberingViewModel());

            AddChildren(_formatsPaging = new FormatsPagingViewModel(FormatUtilities.FormatNamesList.ToArray(),
                FormatUtilities.PathFormatsPageSize));

            // Without matrices, _matricesViewModel and Matrices stay null; InitFromBackingData and
            // SubscribeToPathTypeViewModelEvents check HasMatrices before using them.
            if (Options.Options.HasMatrices)
            {
                AddChildren(_matricesViewModel = new MatricesViewModel(PathCollectionSelectorViewModel,
                    _backingData.Matrices, this));
            }

            _pathCollectionsBlocks = new RangeEnabledObservableCollection<PathCollectionBlockViewModel>();
            // Setting AllPathPools also rebuilds DisplayedPathPools, and SetupDspUsageStats below
            // depends on this list already being set.
            AddChildren(AllPathPools = _backingData.ClonePathPools());

            SetupDspUsageStats();

            foreach (var pathPool in AllPathPools)
            {
                pathPool.PathsUsageStatisticsViewModel.NumOfEngagedInUsePathsChanged += OnNumOfEngagedInUsePathsChanged;
            }

            // The class listens to its own event, so setting IsEditable runs the private handler
            // through the event rather than by a direct call.
            IsEditableChanged += OnIsEditableChanged;

            if (Options.Options.SupportsInteropMode)
            {
                IsInInteropModeChanged += OnIsInInteropModeChanged;
            }

            if (Options.Options.CanUseAlternativeInputChannelPathNumbering)
            {
                PathNumberingConfig.HasPendingChangesChanged += OnPathNumberingConfigPendingChangesChanged;
            }

            // Blocks must exist before collections, since the collections are distributed to
            // blocks as they are cloned, and the refresh needs the cloned collections for the
            // matrix output lookup.
            InstantiatePathCollectionBlockViewModels();
            InstantiatePathCollectionViewModels();
            RefreshFromBackingData();
            SubscribeToPathTypeViewModelEvents();
        }

        #region Public properties

        public List<PathPoolViewModel> AllPathPools
        {
            get => _allPathPools;
            private set
            {
                _allPathPools = value;

                // Only pools whose names are in the family's display list are shown; every pool
                // stays in AllPathPools for statistics and DSP lookups.
                var displayedPathPoolNames = Options.Options.IsLiveFamily
                    ? ConsoleConfigurationUtils.LiveDisplayedPathPools
                    : ConsoleConfigurationUtils.BroadcastDisplayedPathPools;

                // A new collection is built on each set, and no property change is raised for
                // DisplayedPathPools.
                DisplayedPathPools = new ObservableCollection<PathPoolViewModel>(_allPathPools.Where(
                    pathPool => displayedPathPoolNames.Contains(pathPool.Name)));
            }
        }

        public PathCollectionSelectorViewModel PathCollectionSelectorViewModel => _pathCollectionSelectorViewModel;

        public MatricesViewModel Matrices => _matricesViewModel;

        public ObservableCollection<PathPoolViewModel> DisplayedPathPools
        {
            get => _displayedPathPools;
            private set => _displayedPathPools = value;
        }

        public RangeEnabledObservableCollection<PathCollectionBlockViewModel> PathCollectionsBlocks =>
            _pathCollectionsBlocks;

        public PathNumberingViewModel PathNumberingConfig => _pathNumberingConfig;

        public FormatsPagingViewModel FormatsPaging => _formatsPaging;

        /// <summary>
        /// True if either path collections or the numbering scheme hold unapplied edits.
        /// </summary>
        public bool HasPendingChanges => _hasPathConfigPendingChanges || PathNumberingConfig.HasPendingChanges;

        /// <summary>
        /// Marks path collection edits as pending and notifies bindings through HasPendingChanges.
        /// </summary>
        public void SetPathConfigPendingChanges()
        {
            _hasPathConfigPendingChanges = true;
            OnPropertyChanged(nameof(HasPendingChanges));
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                // The equality check keeps a repeated assignment from raising the event again and
                // reloading or clearing edits a second time.
                if (_isEditable == value)
                {
                    return;
                }

                _isEditable = value;
                OnIsEditableChanged();
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        public bool IsInInteropMode
        {
            get => _isInInteropMode;
            set
            {
                if (value != _isInInteropMode)
                {
                    _isInInteropMode = value;
                    OnIsInInteropModeChanged();
                    OnPropertyChanged(nameof(IsInInteropMode));
                }
            }
        }

        /// <summary>
        /// Plain flag with no change notification; the mode-change handlers clear it after it has
        /// suppressed one reload.
        /// </summary>
        public bool IsCurrentlyApplyingOrRefreshing
        {
            get => _isCurrentlyApplyingOrRefreshing;
            set => _isCurrentlyApplyingOrRefreshing = value;
        }

        public ApplyProgress ApplySyncProgress => _applySyncProgress;

        public PathPoolUsageStatisticsViewModel TotalDspUsageStats
        {
            get => _totalDspUsageStats;
            private set => _totalDspUsageStats = value;
        }

        #endregion Public properties

        #region Events

        public event EventHandler ConsoleConfigChanged;

        protected virtual void OnConsoleConfigChanged() { ConsoleConfigChanged?.Invoke(this, EventArgs.Empty); }

        public event EventHandler IsEditableChanged;

        protected virtual void OnIsEditableChanged() { IsEditableChanged?.Invoke(this, EventArgs.Empty); }

        public event EventHandler IsInInteropModeChanged;

        protected virtual void OnIsInInteropModeChanged() { IsInInteropModeChanged?.Invoke(this, EventArgs.Empty); }

        public event EventHandler TotalDspUsageChanged;

        #endregion Events

        #region Event Handling

        private void OnPathNumberingConfigPendingChangesChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(HasPendingChanges));
        }
        /// <summary>
        /// A change in engaged path counts in any pool can change whether the selected collection
        /// can copy, so only that collection is re-evaluated.
        /// </summary>
        private void OnNumOfEngagedInUsePathsChanged(object sender, EventArgs e)
        {
            var selectedPathCollectionViewModel =
                PathCollectionSelectorViewModel.CurrentSelectedCollection as PathCollectionViewModel;

            if (selectedPathCollectionViewModel == null)
            {
                return;
            }

            selectedPathCollectionViewModel.UpdateCanCopy();
        }

        /// <summary>
        /// Runs only when both edit and interop modes are off; then it either consumes the skip
        /// flag or reloads, and in both cases clears every collection's list of paths to edit.
        /// </summary>
        private void OnIsEditableChanged(object sender, EventArgs e)
        {
            if (IsEditable || IsInInteropMode)
            {
                return;
            }

            if (IsCurrentlyApplyingOrRefreshing)
            {
                IsCurrentlyApplyingOrRefreshing = false;
            }
            else
            {
                RefreshFromBackingData();
            }

            foreach (var index in _pathCollections)
            {
                index.Value.ClearPathsToEdit();
            }
        }
        /// <summary>
        /// Same reload rule as the edit-mode handler, but the collections' lists of paths to edit
        /// are left as they are.
        /// </summary>
        private void OnIsInInteropModeChanged(object sender, EventArgs e)
        {
            if (IsEditable || IsInInteropMode)
            {
                return;
            }

            if (IsCurrentlyApplyingOrRefreshing)
            {
                IsCurrentlyApplyingOrRefreshing = false;
            }
            else
            {
                RefreshFromBackingData();
            }
        }
        private void OnTotalDspUsageChanged(object sender, EventArgs e)
        {
            TotalDspUsageChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Event Handling

        /// <summary>
        /// Discards local edits: pool statistics first, then collection lists and matrices, then
        /// the numbering scheme, and finally the pending flag is cleared.
        /// </summary>
        public void RefreshFromBackingData()
        {
            RefreshPathPoolsUsageStatistics();
            InitFromBackingData();
            PathNumberingConfig.ResetFromAssignerValue();
            Clear_PendingChanges();
        }

        public void RefreshPathPoolsUsageStatistics()
        {
            foreach (var pathPool in AllPathPools)
            {
                pathPool.RefreshUsageStatistics(_backingData.GetPathPool(pathPool.Name));
            }
        }

        /// <summary>
        /// The matrix output collection is taken by key from the cloned dictionary; the Dictionary
        /// indexer throws KeyNotFoundException if that type was not cloned.
        /// </summary>
        public void InitFromBackingData()
        {
            foreach (var index in PathCollectionsBlocks)
            {
                index.RefreshCollectionsPathLists();
            }

            if (Options.Options.HasMatrices)
            {
                Matrices.SetMatrixOutputPathCollection(_pathCollections[ConsoleConfigurationUtils.PathTypeName.MatrixOutputs]);
                Matrices.UpdateFromBackingData(_backingData.Matrices);
            }
        }

        /// <summary>
        /// One block is created for each entry of the family's map, passing the entry's key and
        /// value together with the shared formats paging.
        /// </summary>
        private void InstantiatePathCollectionBlockViewModels()
        {
            var pathTypesToCollectionBlockMap =
                Options.Options.IsLiveFamily
                    ? ConsoleConfigurationUtils.LivePathTypesToCollectionBlockMap
                    : ConsoleConfigurationUtils.BroadcastPathTypesToCollectionBlockMap;

            var pathCollectionBlocks = new List<PathCollectionBlockViewModel>();

            foreach (var index in pathTypesToCollectionBlockMap)
            {
                pathCollectionBlocks.Add(new PathCollectionBlockViewModel(FormatsPaging, index.Key, index.Value));
            }

            // The observable collection is filled in one range call, then its blocks are
            // registered as children.
            PathCollectionsBlocks.ClearAndAddRange(pathCollectionBlocks);
            AddChildren(PathCollectionsBlocks);
        }
        private void InstantiatePathCollectionViewModels()
        {
            _pathCollections = _backingData.ClonePathCollections(PathCollectionSelectorViewModel, this);
            AddChildren(_pathCollections.Values);

            foreach (var block in _pathCollectionsBlocks)
            {
                // A collection is added to every block whose PathTypeNames contains its type name,
                // so it may belong to several blocks or to none.
                var blockPathCollections =
                    _pathCollections.Values.Where(pathCollectionViewModel => block.PathTypeNames.Contains(
                        pathCollectionViewModel.PathsType.TypeName));

                block.AddPathCollections(blockPathCollections);
            }
        }

        private void SubscribeToPathTypeViewModelEvents()
        {
            foreach (var pathCollectionViewModel in _pathCollections.Values)
            {
                pathCollectionViewModel.PathInstancesVisibleChanged += OnPathInstancesVisibleChanged;
            }

            if (Options.Options.HasMatrices)
            {
                Matrices.MatrixOutputPathCollectionViewModel.PathInstancesVisibleChanged += OnPathInstancesVisibleChanged;
            }
        }
        /// <summary>
        /// Senders that are not PathCollectionViewModel are ignored.
        /// </summary>
        private void OnPathInstancesVisibleChanged(object sender, EventArgs e)
        {
            if (sender is PathCollectionViewModel pathCollectionViewModel)
            {
                UpdateCollectionInstancesVisible(pathCollectionViewModel);
            }
        }
        /// <summary>
        /// Example: A is visible and B turns visible, so A is set to hidden and B becomes the
        /// tracked collection; if the tracked one is hidden, the field goes back to null.
        /// </summary>
        private void UpdateCollectionInstancesVisible(PathCollectionViewModel pathCollectionViewModel)
        {
            if (pathCollectionViewModel.PathInstancesVisible)
            {
                if (_pathCollectionWithVisibleInstances != pathCollectionViewModel && _pathCollectionWithVisibleInstances != null)
                {
                    _pathCollectionWithVisibleInstances.PathInstancesVisible = false;
                }

                _pathCollectionWithVisibleInstances = pathCollectionViewModel;
            }
            else if (pathCollectionViewModel == _pathCollectionWithVisibleInstances)
            {
                _pathCollectionWithVisibleInstances = null;
            }
        }

        /// <summary>
        /// ApplyUpdates and ApplyLocalNumberingSchemeValue both run before the result is checked;
        /// if neither reports a change, the view reloads from the backing data instead of just
        /// clearing the pending flag.
        /// </summary>
        public void Apply()
        {
            var configurationChanged = _backingData.ApplyUpdates(_pathCollections, Matrices);
            var numberingChanged = PathNumberingConfig.ApplyLocalNumberingSchemeValue();

            if (configurationChanged || numberingChanged)
            {
                Clear_PendingChanges();
            }
            else
            {
                RefreshFromBackingData();
            }

            // The logged wording follows configurationChanged alone, so a numbering-only change is
            // logged as "just reset".
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                "User requested console configuration change; the console configuration was {0}",
                new object[1] {configurationChanged ? "changed" : "just reset"});
        }

        private void Clear_PendingChanges()
        {
            _hasPathConfigPendingChanges = false;
            OnPropertyChanged(nameof(HasPendingChanges));
        }

        /// <summary>
        /// Acts only when the current selection is a PathCollectionViewModel; any other selection
        /// or none does nothing.
        /// </summary>
        public void Delete()
        {
            var selectedPathCollectionViewModel =
                PathCollectionSelectorViewModel.CurrentSelectedCollection as PathCollectionViewModel;

            if (selectedPathCollectionViewModel == null)
            {
                return;
            }

            UpdateUI(selectedPathCollectionViewModel.DeleteEditPathList,
                false);
        }

        /// <summary>
        /// Same selection rule as Delete; the move itself is done by the selected collection.
        /// </summary>
        public void Move()
        {
            var selectedPathCollectionViewModel =
                PathCollectionSelectorViewModel.CurrentSelectedCollection as PathCollectionViewModel;

            if (selectedPathCollectionViewModel == null)
            {
                return;
            }

            selectedPathCollectionViewModel.Move();
        }

        /// <summary>
        /// Same selection rule as Delete; the copy itself is done by the selected collection.
        /// </summary>
        public void Copy()
        {
            var selectedPathCollectionViewModel =
                PathCollectionSelectorViewModel.CurrentSelectedCollection as PathCollectionViewModel;

            if (selectedPathCollectionViewModel == null)
            {
                return;
            }

            selectedPathCollectionViewModel.Copy();
        }

        /// <summary>
        /// The numbering control is built in the scope first, then the backing data is loaded, then
        /// all scoped children.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControl(PathNumberingConfig, "PathNumberingSchemeControl");

            _backingData.Load(assignerScope);
            LoadAllScopedChildren(assignerScope);
        }

        /// <summary>
        /// Registers the console configuration control and function groups with the shared
        /// GroupManager, then refreshes pool statistics.
        /// </summary>
        public void MakeInitialAssignments()
        {
            var controlGroupId = new ControlGroupId("ConsoleConfigurationControls",
                AssignerRegularity.Title, 0, 0);

            var functionGroupId =
                new FunctionGroupId("ConsoleConfigurationFunctions", AssignerRegularity.UserFunctions, 0, 0);

            Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);

            RefreshPathPoolsUsageStatistics();
        }

        #region IManagesPathConfigurations implementation

        #region DSP usage statistics

        /// <summary>
        /// Returns the first path type whose regularity equals the mask, in the dictionary's
        /// enumeration order, or null if none matches.
        /// </summary>
        private ConsoleConfigurationUtils.PathTypeName? GetDspUsagePathTypeName(AssignerRegularity registrationBlockMask)
        {
            var matchingPairs = ConsoleConfigurationUtils.PathTypeRegularityByName.Where(
                pair => pair.Value == registrationBlockMask);

            if (!matchingPairs.Any())
            {
                return null;
            }

            return matchingPairs.First().Key;
        }
        /// <summary>
        /// Live family only: the totals come from the pool named Full, and an exception is thrown
        /// if it is missing; for other families TotalDspUsageStats stays null.
        /// </summary>
        private void SetupDspUsageStats()
        {
            if (Options.Options.IsLiveFamily)
            {
                var fullPathPool =
                    AllPathPools.FirstOrDefault(pathPool =>
                        pathPool.Name == ConsoleConfigurationUtils.PathPoolName.Full);

                if (fullPathPool != null)
                {
                    TotalDspUsageStats = fullPathPool.PathsUsageStatisticsViewModel;
                }
                else
                {
                    throw new InvalidOperationException("SetupDspUsageStats: Invalid path pool name!");
                }

                TotalDspUsageStats.MaxAvailableDspPathsChanged += OnTotalDspUsageChanged;
                TotalDspUsageStats.NumOfEngagedInUsePathsChanged += OnTotalDspUsageChanged;
            }
        }

        /// <summary>
        /// The mask is mapped to a path type, then to the first pool containing that type; the
        /// handler is added to that pool's engaged count, the total DSP usage and the type's slave
        /// limit, then invoked once so the caller gets a first value. No matching type or pool
        /// raises ArgumentException.
        /// </summary>
        void IManagesPathConfigurations.AddDspUsageChangedEventHandler(AssignerRegularity registrationBlockMask,
            EventHandler onDspAvailablePathsChanged)
        {
            var pathTypeName = GetDspUsagePathTypeName(registrationBlockMask);

            if (pathTypeName.HasValue)
            {
                var pathPool = AllPathPools.FirstOrDefault(pool => pool.BelongingPathTypesByName.Contains(pathTypeName.Value));

                if (pathPool != null)
                {
                    pathPool.PathsUsageStatisticsViewModel.NumOfEngagedInUsePathsChanged +=
                        onDspAvailablePathsChanged;
                    TotalDspUsageChanged += onDspAvailablePathsChanged;
                    _pathCollections[pathTypeName.Value].PathsType
                        .MaximumPathSlavesAllowedChanged += onDspAvailablePathsChanged;

                    onDspAvailablePathsChanged?.Invoke(this, EventArgs.Empty);

                    return;
                }
            }

            throw new ArgumentException(@"regularity");
        }

        /// <summary>
        /// Returns a local editable collection, so imports land in unapplied state; null if no
        /// collection has the regularity.
        /// </summary>
        IImportsPathConfigurations IManagesPathConfigurations.GetImportConfiguratorForRegularity(AssignerRegularity registrationBlockMask)
        {
            return _pathCollections.Values.FirstOrDefault(pathCollection => pathCollection.PathsType.Regularity == registrationBlockMask);
        }

        /// <summary>
        /// Unlike import, export reads the backing data's collections, so it reflects the last
        /// applied state, not pending edits.
        /// </summary>
        IExportsPathConfigurations IManagesPathConfigurations.GetExportConfiguratorForRegularity(AssignerRegularity registrationBlockMask)
        {
            return _backingData.PathCollections.Values.FirstOrDefault(pathCollection => pathCollection.PathsType.Regularity == registrationBlockMask);
        }

        #endregion DSP usage statistics

        #endregion IManagesPathConfigurations implementation
    }
}
