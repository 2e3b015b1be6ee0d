namespace PRIRORA.ViewModel.ConsoleConfig
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Linq;
   using System.Windows;
   using System.Windows.Threading;
   using ConfigImportExport;
   using DisplayUtils.ConsoleConfig;
   using Options;
   using Severity;
   using PRIRORA.NetworkTypes;
   using NetworkTypes.Enums;
   using UIConfig;
   using UIFramework;

   /// <summary>
   /// Manages a collection of paths of a particular type.
   /// </summary>
   public class PathCollectionViewModel : PathCollectionBaseViewModel, IInterCancellingSelectedPathCollection, IImportsPathConfigurations
   {
      #region private fields
      /// <summary>
      /// Trace source
      /// </summary>
      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathCollectionViewModel", SourceLevels.Warning);

      private bool m_backingDataHandlersAdded;

      private bool m_suppressNotificationsOfChangesToBackingDataCollection;

      private PathNumberingViewModel m_numberingViewModel;

      private int m_numOfEngagedDspSlaves;

      private bool m_configuredPathsMatchOrExceedCapacity;

      /// <summary>
      /// Collection view model of the path counters
      /// </summary>
      private readonly PathTypeFormatsCounterStatsViewModel m_pathTypeFormatsCounterStatsCollection;

      private readonly BackingDataPathCollectionViewModel m_backingDataPathCollectionViewModel;

      private readonly FormatsPagingViewModel m_formatsPaging;

      /// <summary>
      /// Contains a list of all formats currently being edited, or that have been edited.
      /// </summary>
      private List<PathInstanceViewModel> m_pathsToEdit;

      private PathInstanceViewModel m_selectedPathInstance;

      private string m_displayName;

      private string m_displayNameSingular;

      private RangeEnabledObservableCollection<PathInstanceViewModel> m_orderedVisiblePathsCollection;

      private bool m_expandedStatisticsVisible;

      private bool m_pathInstancesVisible;

      private bool m_hasPathsToEdit;

      private bool m_isCollectionSelected;

      private bool m_movingInProgress;

      private bool m_copyingInProgress;

      private string m_keyboardTitle;

      private bool m_canCopy;

      private bool m_canCreatePaths;

      private bool m_canEditSeparatePaths;

      private PathCollectionSelectorViewModel m_pathCollectionSelectorViewModel;

      private ConsoleConfigurationViewModel m_theConsoleConfigurationViewModel;
      #endregion

      #region constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="PathCollectionViewModel"/> class.
      /// </summary>
      /// <param name="backingDataPathCollectionViewModel">The backing for this.</param>
      /// <param name="pathCollectionSelectorViewModel">The path collection selector view model.</param>
      /// <param name="consoleConfigVm">The console configuration vm.</param>
      public PathCollectionViewModel(BackingDataPathCollectionViewModel backingDataPathCollectionViewModel, PathCollectionSelectorViewModel pathCollectionSelectorViewModel, ConsoleConfigurationViewModel consoleConfigVm)
      {
         m_backingDataPathCollectionViewModel = backingDataPathCollectionViewModel;
         TheConsoleConfigurationViewModel = consoleConfigVm;
         PathCollectionSelectorViewModel = pathCollectionSelectorViewModel;
         m_formatsPaging = consoleConfigVm.FormatsPaging;
         PathsList = new List<PathInstanceViewModel>();
         PathsType = m_backingDataPathCollectionViewModel.PathsType;
         var displayNameStrings = Options.IsLiveFamily ? ConsoleConfigurationUtils.LivePathTypesByNameToDisplayNameMap : ConsoleConfigurationUtils.BroadcastPathTypesByNameToDisplayNameMap;
         DisplayName = displayNameStrings[PathsType.TypeName];
         displayNameStrings = Options.IsLiveFamily ? ConsoleConfigurationUtils.LivePathTypesByNameToDisplayNameSingularMap : ConsoleConfigurationUtils.BroadcastPathTypesByNameToDisplayNameMap;
         DisplayNameSingular = displayNameStrings[PathsType.TypeName];
         // The num map is copied, so local changes do not alter the backing collection's map.
         NumMap = new List<int>(m_backingDataPathCollectionViewModel.NumMap);
         NumberingViewModel = TheConsoleConfigurationViewModel.PathNumberingConfig;
         StatisticsManager = new PathCollectionStatisticsManager(this, m_backingDataPathCollectionViewModel.StatisticsManager);
         m_pathTypeFormatsCounterStatsCollection = new PathTypeFormatsCounterStatsViewModel(this);
         CanCreatePaths = ConsoleConfigurationUtils.TypeCollectionsCanCreatePaths.Contains(PathsType.TypeName);
         CanEditSeparatePaths = ConsoleConfigurationUtils.TypeCollectionsCanEditSeparatePaths.Contains(PathsType.TypeName);
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="PathCollectionViewModel"/> class
      /// for use as a clone.
      /// </summary>
      /// <param name="pathCollectionToClone">The path collection to clone.</param>
      public PathCollectionViewModel(PathCollectionViewModel pathCollectionToClone)
      {
         // The clone shares the num map list, the numbering view model and the statistics manager
         // with its source. Only the path instances are copied.
         NumMap = pathCollectionToClone.NumMap;
         PathsType = pathCollectionToClone.PathsType;
         NumberingViewModel = pathCollectionToClone.NumberingViewModel;

         PathsList = new List<PathInstanceViewModel>(pathCollectionToClone.PathsList.Count);
         foreach (var instance in pathCollectionToClone.PathsList)
         {
            PathsList.Add(new PathInstanceViewModel(instance));
         }

         StatisticsManager = pathCollectionToClone.StatisticsManager;
      }
      #endregion

      #region public properties
      /// <summary>
      /// Gets the console config view model.
      /// </summary>
      public ConsoleConfigurationViewModel TheConsoleConfigurationViewModel
      {
         get
         {
            return m_theConsoleConfigurationViewModel;
         }

         private set
         {
            m_theConsoleConfigurationViewModel = value;
         }
      }

      /// <summary>
      /// Gets the formats paging.
      /// </summary>
      /// <value>The formats paging.</value>
      public FormatsPagingViewModel FormatsPaging
      {
         get
         {
            return m_formatsPaging;
         }
      }

      /// <summary>
      /// Gets the formats counter view model.
      /// </summary>
      /// <value>The formats counter view model.</value>
      public PathTypeFormatsCounterStatsViewModel FormatsCounter
      {
         get { return m_pathTypeFormatsCounterStatsCollection; }
      }

      /// <summary>
      /// Gets or sets the display name for the collection of path instances this object holds
      /// </summary>
      public string DisplayName
      {
         get
         {
            return m_displayName;
         }

         set
         {
            m_displayName = value;
            OnPropertyChanged("DisplayName");
         }
      }

      /// <summary>
      /// Gets or sets the singular name.
      /// </summary>
      /// <value>The singular name.</value>
      public string DisplayNameSingular
      {
         get
         {
            return m_displayNameSingular;
         }

         set
         {
            m_displayNameSingular = value;
            OnPropertyChanged("DisplayNameSingular");
         }
      }

      /// <summary>
      /// Gets or sets the expanded statistics.
      /// </summary>
      /// <value>The expanded statistics.</value>
      public bool ExpandedStatisticsVisible
      {
         get
         {
            return m_expandedStatisticsVisible;
         }

         set
         {
            if (value != m_expandedStatisticsVisible)
            {
               m_expandedStatisticsVisible = value;
               OnPropertyChanged("ExpandedStatisticsVisible");
            }
         }
      }

      /// <summary>
      /// Occurs when the visibility of the path instances changes.
      /// </summary>
      public event EventHandler PathInstancesVisibleChanged;

      /// <summary>
      /// Occurs when the number of engaged DSP paths of the local path pool changes.
      /// </summary>
      public event EventHandler LocalPathPoolNumOfEngagedDspPathsChanged;

      /// <summary>
      /// Gets a value indicating whether <see cref="PathInstanceViewModel"/>s should be drawn.  Will initially be false so that
      /// the statistics row in the table can be initialized before the path instances are created.
      /// </summary>
      public bool PathInstancesVisible
      {
         get
         {
            return m_pathInstancesVisible;
         }

         set
         {
            if (value != m_pathInstancesVisible)
            {
               m_pathInstancesVisible = value;
               OnPropertyChanged("PathInstancesVisible");
               if (PathInstancesVisibleChanged != null)
               {
                  PathInstancesVisibleChanged(this, EventArgs.Empty);
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether this collection is selected.
      /// </summary>
      public bool IsCollectionSelected
      {
         get { return m_isCollectionSelected; }
         set
         {
            if (m_isCollectionSelected == value)
            {
               return;
            }

            m_isCollectionSelected = value;

            // Deselecting clears the selected path and stops listening for editability changes.
            // Selecting subscribes again and refreshes the editability of every path.
            if (!m_isCollectionSelected)
            {
               if (null != m_selectedPathInstance)
               {
                  m_selectedPathInstance.SetSelected(false);
                  m_selectedPathInstance = null;
               }
               TheConsoleConfigurationViewModel.IsEditableChanged -= OnConsoleEditableChanged;
            }
            else
            {
               TheConsoleConfigurationViewModel.IsEditableChanged += OnConsoleEditableChanged;
               UpdateUiIsEditableOfPathInstances();

            }

            OnPropertyChanged("IsCollectionSelected");

            // Any change of selection cancels a pending copy or move.
            CopyingInProgress = false;
            MovingInProgress = false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether [has paths to edit].  It is basically just a property binding stand in for
      /// a non-empty list of paths to edit.
      /// </summary>
      public bool HasPathsToEdit
      {
         get
         {
            return m_hasPathsToEdit;
         }

         set
         {
            if (value != m_hasPathsToEdit)
            {
               m_hasPathsToEdit = value;
               OnPropertyChanged("HasPathsToEdit");
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether [moving in progress].
      /// </summary>
      public bool MovingInProgress
      {
         get
         {
            return m_movingInProgress;
         }

         set
         {
            if (m_movingInProgress != value)
            {
               m_movingInProgress = value;
               OnPropertyChanged("MovingInProgress");
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether [copying in progress].
      /// </summary>
      public bool CopyingInProgress
      {
         get
         {
            return m_copyingInProgress;
         }

         set
         {
            if (value != m_copyingInProgress)
            {
               m_copyingInProgress = value;
               OnPropertyChanged("CopyingInProgress");
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether this instance can copy.
      /// </summary>
      public bool CanCopy
      {
         get
         {
            return m_canCopy;
         }

         set
         {
            if (value != m_canCopy)
            {
               m_canCopy = value;
               OnPropertyChanged("CanCopy");
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether can create paths.
      /// </summary>
      public bool CanCreatePaths
      {
         get
         {
            return m_canCreatePaths;
         }

         set
         {
            m_canCreatePaths = value;
            OnPropertyChanged("CanCreatePaths");
         }
      }


      /// <summary>
      /// Gets or sets a value indicating whether can edit separate paths.
      /// </summary>
      public bool CanEditSeparatePaths
      {
         get
         {
            return m_canEditSeparatePaths;
         }

         set
         {
            m_canEditSeparatePaths = value;
            OnPropertyChanged("CanEditSeparatePaths");
         }
      }

      /// <summary>
      /// Gets or sets the num of engaged DSP paths.
      /// </summary>
      public int NumOfEngagedDspSlaves
      {
         get
         {
            return m_numOfEngagedDspSlaves;
         }

         set
         {
            if (m_numOfEngagedDspSlaves != value)
            {
               m_numOfEngagedDspSlaves = value;
               OnPropertyChanged("NumOfEngagedDspSlaves");
            }
         }
      }

      /// <summary>
      /// Gets a value indicating whether the configured paths meet or exceed the capacity of the system.
      /// </summary>
      public bool ConfiguredPathsMatchOrExceedCapacity
      {
         get
         {
            return m_configuredPathsMatchOrExceedCapacity;
         }

         set
         {
            if (value != m_configuredPathsMatchOrExceedCapacity)
            {
               m_configuredPathsMatchOrExceedCapacity = value;
               OnPropertyChanged("ConfiguredPathsMatchOrExceedCapacity");
            }
         }
      }

      /// <summary>
      /// Gets or sets the numbering view model.
      /// </summary>
      public PathNumberingViewModel NumberingViewModel
      {
         get
         {
            return m_numberingViewModel;
         }

         set
         {
            m_numberingViewModel = value;
            // The numbering scheme handler is only attached for types that ResolveTreeNode
            // accepts. RemoveNumberingSchemeHandlers detaches it under the same test.
            if (ConsoleConfigurationUtils.ResolveTreeNode(PathsType.TypeName))
            {
               m_numberingViewModel.NumberingSchemeServerValueChanged += OnNumberingSchemeServerValueChanged;
            }
         }
      }

      /// <summary>
      /// Gets or sets the selected path instance.
      /// </summary>
      public PathInstanceViewModel SelectedPathInstance
      {
         get { return m_selectedPathInstance; }
         private set { m_selectedPathInstance = value; }
      }

      /// <summary>
      /// Gets the ordered visible paths collection.  It does not have named setter because the collection, not
      /// the collection reference, is always observed.
      /// </summary>
      public RangeEnabledObservableCollection<PathInstanceViewModel> OrderedVisiblePathsCollection
      {
         get
         {
            // The collection is created on first use and the same instance is kept, so bindings
            // observe its contents rather than the property.
            return m_orderedVisiblePathsCollection ?? (m_orderedVisiblePathsCollection = new RangeEnabledObservableCollection<PathInstanceViewModel>());
         }
      }

      /// <summary>
      /// Gets or sets the path collection selector view model.
      /// </summary>
      public PathCollectionSelectorViewModel PathCollectionSelectorViewModel
      {
         get { return m_pathCollectionSelectorViewModel; }
         private set { m_pathCollectionSelectorViewModel = value; }
      }

      /// <summary>
      /// Gets or sets the paths to edit list.  These are the paths that are being selected for Move or Copy or Edit operations.
      /// </summary>
      public List<PathInstanceViewModel> PathsToEdit
      {
         get { return m_pathsToEdit; }
         set { m_pathsToEdit = value; }
      }

      /// <summary>
      /// Gets the displayable paths.
      /// </summary>
      public List<PathInstanceViewModel> DisplayablePaths
      {
         get
         {
            // A new list is built on each call, so callers get a snapshot.
            return PathsList.Where(instance => instance.IsFormatted && instance.IsDisplayable).ToList();
         }
      }

      /// <summary>
      /// Gets or sets the keyboard title.
      /// </summary>
      public string KeyboardTitle
      {
         get { return m_keyboardTitle; }
         set
         {
            if (m_keyboardTitle != value)
            {
               m_keyboardTitle = value;
               OnPropertyChanged("KeyboardTitle");
            }
         }
      }
      #endregion

      #region public methods

      /// <summary>
      /// Called when the editability of the console changes.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="System.EventArgs"/> instance to hold event data.</param>
      private void OnConsoleEditableChanged(object sender, EventArgs args)
      {
         UpdateUiIsEditableOfPathInstances();
      }

      /// <summary>
      /// Called when [apply progress event].
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="ApplyProgressEventArgs"/> instance containing the event data.</param>
      private void OnApplySyncProgressEvent(object sender, ApplyProgressEventArgs e)
      {
         UpdateUI(() =>
         {
            if (!e.Complete)
            {
               // Change notifications of the visible collection are held off while an apply is in
               // progress and turned back on when it completes. This avoids redrawing for every
               // intermediate change.
               OrderedVisiblePathsCollection.DisableCollectionChangedNotifications();
            }
            else
            {
               OrderedVisiblePathsCollection.EnableCollectionChangedNotifications();
            }
         },
         false);
      }

      /// <summary>
      /// Updates the UI is editable  of path instances.
      /// </summary>
      private void UpdateUiIsEditableOfPathInstances()
      {
         PathsList.ForEach(item => item.ParentUiIsEditable = TheConsoleConfigurationViewModel.IsEditable);
      }

      /// <summary>
      /// Resets the paths list, clearing the visible paths collection and reconstituting it from the current paths list.
      /// </summary>
      public void ResetPathsList()
      {
         // The view models are rebuilt from the backing data, and the num map is copied rather
         // than shared. Local edits therefore do not reach the backing collection until it is
         // applied.
         PathsList.Clear();
         foreach (var path in m_backingDataPathCollectionViewModel.PathsList)
         {
            var modifiedPath = new PathInstanceViewModel(path, PathsType);
            modifiedPath.ParentUiIsEditable = TheConsoleConfigurationViewModel.IsEditable;
            PathsList.Add(modifiedPath);
         }

         NumMap = new List<int>(m_backingDataPathCollectionViewModel.NumMap);

         AddEventListeners();
         AddBackingDataHandlers();

         // A new edit list is made here, so PathsToEdit is null until this method runs.
         m_pathsToEdit = new List<PathInstanceViewModel>();
         SortPathsListPreservingOnInvalidSort();
         RedrawUiAndUpdateCounters();
         UpdateNumOfEngagedDspSlaves();
         UpdateSelectableFormats();
         UpdateFormattedPathsCounter();

         // Only types other than VCA and Osc take the backing Total counter. For VCA and Osc the
         // total comes from the recounted formats.
         if (!HideFormat(PathsType.TypeName))
         {
            StatisticsManager.CollectionStatistics.SetCounter(ConsoleConfigurationUtils.CounterType.Total, m_backingDataPathCollectionViewModel.StatisticsManager.CollectionStatistics.TotalInstancesCounter);
         }

         // The instances start hidden so the statistics row can be set up before the paths are
         // drawn.
         UpdateUI(() => PathInstancesVisible = false, false);
      }

      /// <summary>
      /// Adds handlers for the important events from all paths.
      /// </summary>
      private void AddEventListeners()
      {
         foreach (var item in PathsList)
         {
            item.LocalFormatChanged += OnLocalPathAssignedFormatChanged;
            item.FormatChanged += OnPathAssignedFormatChanged;
            item.FeedTypeChanged += OnPathFeedTypeChanged;
            item.LocalHasNoDspChanged += OnLocalPathHasNoDspChanged;
            item.HasNoDspChanged += OnPathHasNoDspChanged;
            item.ToEditChanged += OnPathToEditChanged;
            item.HasLocalPendingChanges += OnLocalPendingChanges;
         }
      }

      /// <summary>
      /// Adds the handlers for the backing data, the path type, the statistics and the formats paging.
      /// </summary>
      private void AddBackingDataHandlers()
      {
         // The flag keeps repeated ResetPathsList calls from subscribing these handlers more than
         // once.
         if (m_backingDataHandlersAdded)
         {
            return;
         }

         m_backingDataHandlersAdded = true;
         TheConsoleConfigurationViewModel.ApplySyncProgress.MeasureProgress += OnApplySyncProgressEvent;
         PathsType.AvailableFeedPointsChanged += OnPathsTypeAvailableFeedPointsChanged;
         PathsType.MaximumPathSlavesAllowedChanged += OnStatisticsManagerEngagedDspPathsChanged;
         m_backingDataPathCollectionViewModel.NumMapChanged += OnNumberingMapChanged;

         // Types other than VCA and Osc track the Total counter through OnAffectingCounterChanged.
         // VCA and Osc add or remove formatted paths through StatisticsManager_CounterChanged
         // instead.
         if (!HideFormat(PathsType.TypeName))
         {
            StatisticsManager.CounterChanged += OnAffectingCounterChanged;
            StatisticsManager.CollectionStatistics.TotalInstancesCounterChanged += OnTotalInstancesCounterChanged;
         }
         else
         {
            StatisticsManager.CounterChanged += StatisticsManager_CounterChanged;
         }

         FormatsPaging.CurrentPageContentsChanged += OnCurrentPageContentsChanged;
      }

      /// <summary>
      /// Called when the contents of the current formats page change.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnCurrentPageContentsChanged(object sender, EventArgs args)
      {
         UpdateSelectableFormats();
      }

      /// <summary>
      /// Updates the selectable formats of each path and the format counters from the current formats page.
      /// </summary>
      private void UpdateSelectableFormats()
      {
         var formatIds = FormatsPaging.CurrentPageContents.Select(item => item.IdFromFormatName).ToList();
         foreach (var path in PathsList)
         {
            path.UpdateSelectableFormats(formatIds);
         }

         FormatsCounter.SetCountersFromFormatDataList(FormatsPaging.CurrentPageContents);
      }

      /// <summary>
      /// Handles the HasNoDsp changed event for an instance.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnPathHasNoDspChanged(object sender, EventArgs args)
      {
         UpdateNumOfEngagedDspSlaves();
      }

      /// <summary>
      /// Handles the path format changed event for an instance.  This is triggered by the PathInstanceViewModel
      /// responding to the backing data being updated by having its own value updated via an event handler set up
      /// on the path instance view models created by this collection.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnPathAssignedFormatChanged(object sender, EventArgs args)
      {
         // Skipped while a batch add or remove is running. UpdateTotalOfTypeToApply refreshes the
         // counters once when the batch ends.
         if (!m_suppressNotificationsOfChangesToBackingDataCollection)
         {
            UpdateFormattedPathsCounter();
            if (PathsType.IsDspApplicable)
            {
               UpdateNumOfEngagedDspSlaves();
            }
         }
         
      }

      /// <summary>
      /// Handles the Local Format Changed event, adjusting the in use counters of the path pools by the change
      /// in the number of components.  If the path uses DSP, the DSP counters are adjusted as well.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnLocalPathAssignedFormatChanged(object sender, EventArgs args)
      {
         var intValueEventArgs = args as IntValueEventArgs;
         if (null == intValueEventArgs)
         {
            return;
         }

         var navigableFormat = intValueEventArgs.IntValue;

         var changedPathInstance = sender as PathInstanceViewModel;

         if (null == changedPathInstance)
         {
            return;
         }

         // The event carries the component count of the old format. Delta is new minus old: a
         // change from 1 to 2 components adds 1 to the pool in-use count.
         var deltaNav = changedPathInstance.Format.NumComponents - navigableFormat;

         AdjustTrackedNumInPoolInUseBy(deltaNav);

         // If the old format had no components (the path had no format), the DSP pool counts are
         // left alone. Otherwise the DSP pool counts are adjusted by the same delta only when the
         // path uses DSP.
         if (navigableFormat != FormatId.NoFormatId.NumComponents)
         {
            if (changedPathInstance.HasNoDsp.HasValue)
            {
               if(!changedPathInstance.HasNoDsp.Value)
               {
                  AdjustTrackedNumInPoolDspBy(deltaNav);

                  // Under bus-number numbering, a change in component count moves every later
                  // number, so all formatted, displayable paths are renumbered.
                  if (GetCurrentNumberingScheme() == PathNumberingScheme.UseBusNumbersForGroups)
                  {
                     RenumberAndDisplayOrderAllPathsAccordingToNumber(false, true);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Called when the feed type of a path instance changes, updating the format counters.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnPathFeedTypeChanged(object sender, EventArgs args)
      {
         UpdateFormattedPathsCounter();
      }

      /// <summary>
      /// Handles the local HasNoDsp property change event for an instance, adjusting the DSP counters of the path pools.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnLocalPathHasNoDspChanged(object sender, EventArgs args)
      {
         var changedPathInstance = sender as PathInstanceViewModel;

         if (null == changedPathInstance)
         {
            return;
         }

         // An unformatted path counts as one component when the DSP pool counts are adjusted.
         var format = changedPathInstance.IsFormatted ? changedPathInstance.Format.NumComponents : 1;
         if (changedPathInstance.HasNoDsp.HasValue)
         {
            // While copying, switching a path to no DSP does not decrease the pool DSP count. The
            // copy keeps the count it already reserved.
            if (changedPathInstance.HasNoDsp.Value && !CopyingInProgress)
            {
               AdjustTrackedNumInPoolDspBy(-format);
               return;
            }
         }

         if (changedPathInstance.HasNoDsp.HasValue)
         {
            if (!changedPathInstance.HasNoDsp.Value)
            {
               AdjustTrackedNumInPoolDspBy(format);
            }
         }
      }

      private void OnPathToEditChanged(object sender, EventArgs args)
      {
         var changedPathInstance = sender as PathInstanceViewModel;

         if (null == changedPathInstance)
         {
            return;
         }

         // Paths cannot be added to the edit list while a copy or move is in progress. The path is
         // taken out of edit mode again instead.
         if (changedPathInstance.IsInEdit)
         {
            if (CopyingInProgress || MovingInProgress)
            {
               changedPathInstance.Edit(false);
               return;
            }

            // The Contains checks keep PathsToEdit free of duplicates. CanCopy is only recomputed
            // when the list actually changes.
            if (!PathsToEdit.Contains(changedPathInstance))
            {
               PathsToEdit.Add(changedPathInstance);
               UpdateHasPathsToEdit();
               UpdateCanCopy();
            }
         }
         else if (PathsToEdit.Contains(changedPathInstance))
         {
            PathsToEdit.Remove(changedPathInstance);
            UpdateHasPathsToEdit();
            UpdateCanCopy();
         }
      }

      /// <summary>
      /// Called when [local pending changes].
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
      private void OnLocalPendingChanges(object sender, EventArgs args)
      {
         SetDirtyDataFlag();
      }

      /// <summary>
      /// Handles the UI-relevant changes in PathCollectionStatisticsManager counters.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data, which is expected to be an instance of <see cref="IntListValueEventArgs"/> whose IntListValue has ConsoleConfigurationUtils.CounterType as index 0 and proposed value in index 1.</param>
      public void StatisticsManager_CounterChanged(object sender, EventArgs e)
      {
         var stats = sender as PathCollectionStatistics;

         if (null == stats)
         {
            return;
         }

         var args = e as IntListValueEventArgs;

         if (null == args)
         {
            return;
         }

         // The event arguments carry the counter type at index 0 and the requested value at index
         // 1. Delta is the requested value minus the current counter value.
         var counterType = (ConsoleConfigurationUtils.CounterType)args.IntListValue[0];
         var currentValue = stats.GetCounterByType(counterType);
         var newValue = args.IntListValue[1];
         var delta = newValue - currentValue;
         // The format filter applies only to types that have formats. For other types a null
         // format is passed on to AddPath and RemovePath.
         var filterFormatId = PathsType.HasFormat ? stats.FormatId : null;
         var limitToFeedType = BusFeedPoint.UNDEFINED;

         if (PathsType.HasFeedPoint)
         {
            switch (counterType)
            {
               // A Total increase adds paths on the first available feed point. A Total decrease
               // leaves the feed type UNDEFINED, so removal may take a path of any feed type.
               case ConsoleConfigurationUtils.CounterType.Total:
                  {
                     if (delta > 0)
                     {
                        limitToFeedType = PathsType.AvailableFeedPoints[0];
                     }

                     break;
                  }

               case ConsoleConfigurationUtils.CounterType.Pre:
                  {
                     // Master and dry master paths count their pre-fader share on the
                     // after-master-fader point. Every other type uses pre-fader.
                     // RepopulateFormatData classifies paths by the same rule.
                     var isMasterPath = PathsType.TypeName == ConsoleConfigurationUtils.PathTypeName.Master || PathsType.TypeName == ConsoleConfigurationUtils.PathTypeName.DryMaster;
                     limitToFeedType = isMasterPath ? BusFeedPoint.AFTER_MASTER_FADER : BusFeedPoint.PRE_FADER;
                     break;
                  }

               case ConsoleConfigurationUtils.CounterType.Post:
               {
                     limitToFeedType = BusFeedPoint.POST_FADER;
                  break;
               }
            }
            
         }

         // The add or remove work is queued on the dispatcher of the current thread, so it runs
         // after this handler returns rather than inside the counter change.
         Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
         {
            UpdateTotalOfTypeToApply(delta, filterFormatId, limitToFeedType);
         }));
      }

      /// <summary>
      /// Handles the CounterChanged event of the StatisticsManager control.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnAffectingCounterChanged(object sender, EventArgs args)
      {
         var stats = sender as PathCollectionStatistics;

         if (null == stats)
         {
            return;
         }

         var intListValueEventArgs = args as IntListValueEventArgs;

         if (null == intListValueEventArgs)
         {
            return;
         }

         UpdateNumOfEngagedDspSlaves();

         var counterType = (ConsoleConfigurationUtils.CounterType)intListValueEventArgs.IntListValue[0];
         var currentValue = stats.GetCounterByType(counterType);
         var newValue = intListValueEventArgs.IntListValue[1];
         var delta = newValue - currentValue;

         // The allowed total is the system slave limit plus the current instance total, minus the
         // engaged DSP slaves. Example: limit 64, total 20, engaged 30 gives 54. That figure is
         // then capped at the in-use limit.
         var effectiveMaxslaves = PathsType.MaximumPathSlavesAllowed + StatisticsManager.CollectionStatistics.TotalInstancesCounter - GetEngagedDspSlaveCount();
         if (effectiveMaxslaves > PathsType.MaximumInUsePathSlavesAllowed)
         {
            effectiveMaxslaves = PathsType.MaximumInUsePathSlavesAllowed;
         }

         // A request above the effective maximum is clamped, and the Total counter is stored with
         // the clamped value. Delta is recomputed, so the loops below only touch paths that fit.
         if (newValue > effectiveMaxslaves)
         {
            newValue = effectiveMaxslaves;
            StatisticsManager.CollectionStatistics.SetCounter(ConsoleConfigurationUtils.CounterType.Total, effectiveMaxslaves);
            delta = newValue - currentValue;
         }
         else
         {
            StatisticsManager.CollectionStatistics.SetCounter(ConsoleConfigurationUtils.CounterType.Total, newValue);
         }

         StatisticsManager.UpdateTotalPathsInUseCounters();

         // Growing configures paths from the old count up to the new one, numbering each path as
         // its index + 1. Shrinking walks back from the old count and sets each number to -1. Both
         // directions keep the num map in step with the paths.
         if (delta > 0)
         {
            for (var i = currentValue; i < newValue; i++)
            {
               // PathsList must hold at least newValue entries. The clamp above only bounds
               // newValue by the capacity values, not by the list length.
               PathsList[i].ConfigureForUse(null, null, i + 1, false, null);
               UpdateLocalDisplayEntryInNumMap(i, PathsList[i].DisplayNumber);
            }
         }
         else
         {
            for (var i = currentValue - 1; i >= newValue; i--)
            {
               PathsList[i].DisplayNumber = -1;
               UpdateLocalDisplayEntryInNumMap(i, PathsList[i].DisplayNumber);
            }
         }

         // The in-use counters are refreshed again because the loops above changed which paths
         // carry display numbers.
         StatisticsManager.UpdateTotalPathsInUseCounters();
         
         RedrawUiFromController();
         SetDirtyDataFlag();
         UpdateNumOfEngagedDspSlaves();
      }

      /// <summary>
      /// Called when the maximum number of path slaves allowed for the path type changes.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnStatisticsManagerEngagedDspPathsChanged(object sender, EventArgs args)
      {
         UpdateNumOfEngagedDspSlaves();
      }

      /// <summary>
      /// Called when the total instances counter of the collection statistics changes.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnTotalInstancesCounterChanged(object sender, EventArgs args)
      {
         UpdateNumOfEngagedDspSlaves();
      }

      /// <summary>
      /// Called when the available feed points of the path type change, prompting re-display of the path type.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnPathsTypeAvailableFeedPointsChanged(object sender, EventArgs args)
      {
         // Raising a change for PathsType makes bindings read the type's feed points again.
         OnPropertyChanged("PathsType");
      }
      
      /// <summary>
      /// Called when the back reference reports a change to its numbering data.  This will re-seat the numbers and update the 
      /// display.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnNumberingMapChanged(object sender, EventArgs args)
      {
         var backer = sender as BackingDataPathCollectionViewModel;

         if (null == backer)
         {
            return;
         }

         s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateNumMap Called for {0}", ToString());

         NumMap = new List<int>(backer.NumMap);
         // A new num map from the backing data is applied to the paths before the view is redrawn.
         SortPathsListPreservingOnInvalidSort();
         RedrawUiAndUpdateCounters();
         
         if (!HideFormat(PathsType.Regularity))
         {
            UpdateNumOfEngagedDspSlaves();
         }
      }

      /// <summary>
      /// Called when the path type's numbering scheme changes, prompting renumbering of all paths.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
      private void OnNumberingSchemeServerValueChanged(object sender, EventArgs args)
      {
         s_trace.TraceEvent(TraceEventType.Information, 0, "OnNumberingSchemeChanged set to {0} for {1}", NumberingViewModel.NumberingScheme, PathsType);
         RenumberAndDisplayOrderAllPathsAccordingToNumber(true, true);
      }

      /// <summary>
      /// Removes the backing data handlers, to be used to detach from the backing data prior to applying changes.
      /// </summary>
      public void RemoveBackingDataHandlers()
      {
         // Any exception during removal is traced and the remaining removals in the block are
         // skipped.
         if (m_backingDataHandlersAdded)
         {
            try
            {
               if (PathsList != null)
               {
                  foreach (var item in PathsList)
                  {
                     item.RemoveHandlers();
                  }
               }

               if (!HideFormat(PathsType.TypeName))
               {
                  StatisticsManager.CounterChanged -= OnAffectingCounterChanged;
               }
               else
               {
                  StatisticsManager.CounterChanged -= StatisticsManager_CounterChanged;
               }

               m_backingDataPathCollectionViewModel.NumMapChanged -= OnNumberingMapChanged;
               TheConsoleConfigurationViewModel.ApplySyncProgress.MeasureProgress -= OnApplySyncProgressEvent;
               PathsType.AvailableFeedPointsChanged -= OnPathsTypeAvailableFeedPointsChanged;
               PathsType.MaximumPathSlavesAllowedChanged -= OnStatisticsManagerEngagedDspPathsChanged;
               TheConsoleConfigurationViewModel.FormatsPaging.CurrentPageContentsChanged -= OnCurrentPageContentsChanged;

               RemoveNumberingSchemeHandlers();
            }
            catch (Exception e)
            {
               s_trace.TraceEvent(TraceEventType.Error, 0, "RemoveHandlers: threw {0}", e);
            }
         }
      }

      /// <summary>
      /// Removes the numbering scheme handlers, separate to be called if changing back to No Numbers without shutting down this collection.
      /// </summary>
      public void RemoveNumberingSchemeHandlers()
      {
         try
         {
            if (ConsoleConfigurationUtils.ResolveTreeNode(PathsType.TypeName))
            {
               m_numberingViewModel.NumberingSchemeServerValueChanged -= OnNumberingSchemeServerValueChanged;
            }
         }
         catch (Exception e)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "RemoveHandlers: threw {0}", e);
         }
      }

      /// <summary>
      /// Gets the current numbering scheme.
      /// </summary>
      /// <returns></returns>
      public PathNumberingScheme GetCurrentNumberingScheme()
      {
         // Types that ResolveTreeNode rejects always use NoNumbers, whatever the numbering view
         // model holds.
         if (!ConsoleConfigurationUtils.ResolveTreeNode(PathsType.TypeName))
         {
            return PathNumberingScheme.NoNumbers;
         }

         return NumberingViewModel.NumberingScheme;
      }

      /// <summary>
      /// Assigns each path the display number held for it in the num map.
      /// </summary>
      private void SortPathsListPreservingOnInvalidSort()
      {
         // An empty num map leaves every path's current display number untouched, rather than
         // reading past the end.
         if (NumMap.Count <= 0)
         {
            return;
         }

         for (var i = 0; i < PathsList.Count; i++)
         {
            // NumMap is offset by one: entry i + 1 holds the display number of PathsList[i]. Every
            // loop over the map starts at 1, or adds 1 to the path index, for this reason.
            PathsList[i].DisplayNumber = NumMap[i + 1];
         }
      }

      /// <summary>
      /// Updates the local display entry in the local num map to the new supplied value.
      /// </summary>
      /// <param name="x">The path index of the display number to change.</param>
      /// <param name="displayNumber">The new display number.</param>
      private void UpdateLocalDisplayEntryInNumMap(int x, int displayNumber)
      {
         s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateLocalNumMapping: adding {0} to pos {1} for collection {2}", displayNumber, x + 1, ToString());
         // An index outside the num map is only traced and the map is left unchanged, so callers
         // may pass -1 from IndexOf without an exception.
         if ((x >= 0) && (x < NumMap.Count))
         {
            // The path index x is written at x + 1, matching the one-slot offset of the num map.
            // Writing -1 marks the path as having no display number.
            NumMap[x + 1] = displayNumber;
         }
         else
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateLocalNumMapping: regular was out of range");
         }
      }

      /// <summary>
      /// Adds a path to the collection by configuring the first unformatted path instance with the given format and the first free
      /// display number, and inserting it into the visible paths collection.
      /// </summary>
      /// <param name="feedType">The feed type the path will be assigned.</param>
      /// <param name="localFormatId">The format identifier the path will be assigned.</param>
      /// <param name="hasNoDsp">Signifies that the path being added uses no DSP.</param>
      /// <param name="forceAdd">if set to <c>true</c> the path is inserted after the given index.</param>
      /// <param name="name">The name of the path.</param>
      /// <param name="forceDisplayNumber">The index after which to insert the path when forced.</param>
      /// <returns>True if path was successfully added</returns>
      private bool AddPath(BusFeedPoint feedType, FormatId localFormatId, bool hasNoDsp = false, bool forceAdd = false, string name = null, int forceDisplayNumber = -1)
      {
         var usedDisplayNums = GetUsedDisplayNums();
         var firstFreeDisplayNumber = GetFirstFreeDisplayNumber(usedDisplayNums);
         // A free path is one with no format or a zero-component format. The first such path in
         // PathsList order is reused, not a newly created instance.
         var freePath = PathsList.FirstOrDefault(instance => instance.Format == null || instance.Format.NumComponents == 0);

         var freePathIndex = PathsList.IndexOf(freePath);

         // A path is added only if there is a free path and the new components fit every
         // allowance. A no-DSP path asks for zero DSP components. On failure the suppression flag
         // is cleared and the format counts are rebuilt before returning false.
         if (ExceedsAllowance(localFormatId.NumComponents, hasNoDsp ? 0 : localFormatId.NumComponents, true) || freePath == null)
         {
            m_suppressNotificationsOfChangesToBackingDataCollection = false;
            RepopulateFormatData();
            return false;
         }

         #region Ensure requested display number is where things need to go
         // Any other num map entry already holding the chosen number is reset to -1, so the new
         // path does not share a display number.
         CheckForInvalidDisplayNumbers(firstFreeDisplayNumber);

         #endregion

         // A forced add goes just after forceDisplayNumber in the visible collection, which is why
         // it is incremented. A normal add is appended at the end.
         if (forceAdd)
         {
            freePath.ConfigureForUse(localFormatId, feedType, firstFreeDisplayNumber, hasNoDsp, name);
            forceDisplayNumber++;
            FakeInsertCollectionChanged(forceDisplayNumber, freePath);
         }
         else
         {
            // The last displayed instance is only used for the trace message.
            var lastInstance = GetLastDisplayedPathInstance(usedDisplayNums);
            freePath.ConfigureForUse(localFormatId, feedType, firstFreeDisplayNumber, hasNoDsp, name);
            s_trace.TraceEvent(TraceEventType.Information, 0, "AddPath: adding new path \"{0}\" after instance \"{1}\" at index {2}", freePath, lastInstance?.ToString() ?? "null", freePathIndex);
            FakeInsertCollectionChanged(OrderedVisiblePathsCollection.Count, freePath);
         }
         return true;
      }

      /// <summary>
      /// Returns a GetNumMap display positions StepSize that is used to determine the slot in the num map.
      /// </summary>
      /// <param name="path">PathInstance to use to determine step size.</param>
      /// <returns>The Number of slots to step over.</returns>
      private int GetNumMapDisplayEntryStepSize(PathInstanceViewModel path)
      {
         // A null or unformatted path is traced and counted as one step, so renumbering continues
         // past it.
         if ((null == path) || !path.IsFormatted)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "GetNumMapDisplayEntryStepSize: unset format data for {0}", (null == path) ? "null" : path.ToString());
            return 1;
         }

         // The step equals the component count only when a numbering scheme is active. Otherwise
         // every path takes a single number.
         return (GetCurrentNumberingScheme() != PathNumberingScheme.NoNumbers) ? path.Format.NumComponents : 1;
      }

      /// <summary>
      /// Deletes the Display number entry in the NumMap for the given path instance.
      /// </summary>
      /// <param name="firstSelectedPath">The first selected path.</param>
      private void DeleteDisplayEntryInNumMap(PathInstanceViewModel firstSelectedPath)
      {
         // A path with no display number is only traced, so deleting it leaves the num map
         // unchanged.
         if (firstSelectedPath.DisplayNumber == -1)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "DeleteDisplayEntryInNumMap: bad selected VM");
            return;
         }

         UpdateLocalDisplayEntryInNumMap(PathsList.IndexOf(firstSelectedPath), -1);
      }

      /// <summary>
      /// Recalculates the display numbers in the numMap and, optionally, in the path instances.
      /// </summary>
      /// <param name="conditionList">if set to <c>true</c> the path instances are given their new display numbers.</param>
      /// <param name="usePathFormat">if set to <c>true</c> only formatted, displayable paths are renumbered.</param>
      private void RenumberAndDisplayOrderAllPathsAccordingToNumber(bool conditionList = true, bool usePathFormat = false)
      {
         // Display numbers start at 1 and advance by the step size of each path. Under a numbering
         // scheme, a two-component path at number 1 makes the next path number 3. With NoNumbers
         // every path advances by 1.
         var displayNumber = 1;
         List<PathInstanceViewModel> pathList;

         // With usePathFormat set, unformatted or hidden entries still in the visible collection
         // are skipped and get no number.
         if (usePathFormat)
         {
            pathList = OrderedVisiblePathsCollection.Where(path => path.IsFormatted && path.IsDisplayable).ToList();
         }
         else
         {
            pathList = OrderedVisiblePathsCollection.ToList();
         }

         var currentNumberingScheme = GetCurrentNumberingScheme();

         s_trace.TraceEvent(TraceEventType.Information, 0, "RemakeDisplayMapping called for {0} with {1} paths using scheme {2}", PathsType, pathList.Count, currentNumberingScheme);
         foreach (var path in pathList)
         {
            // The visible collection holds the same instances as PathsList, so IndexOf finds the
            // slot of each path in the num map.
            var pathIndex = PathsList.IndexOf(path);
            UpdateLocalDisplayEntryInNumMap(pathIndex, displayNumber);
            // When conditionList is false, only the num map is rewritten. The paths keep their old
            // DisplayNumber until the map is applied to them again.
            if (conditionList)
            {
               path.DisplayNumber = displayNumber;
            }

            displayNumber += GetNumMapDisplayEntryStepSize(path);
         }
      }

      /// <summary>
      /// Gets a list of the current used display numbers from the num Map
      /// </summary>
      private List<int> GetUsedDisplayNums()
      {
         var list = new List<int>();

         // Starts at 1 because entry 0 of the num map does not belong to any path. Entry x maps to
         // PathsList[x - 1].
         for (var x = 1; x < NumMap.Count; x++)
         {
            // A path counts as using its number only when the map entry is set (not -1) and the
            // path has a format with at least one component. A stale number on an unformatted path
            // is therefore ignored.
            if (NumMap[x] != -1 &&
                PathsList[x - 1].Format != null &&
                PathsList[x - 1].Format.NumComponents > 0)
            {
               list.Add(NumMap[x]);
            }
         }

         return list;
      }

      /// <summary>
      /// Gets the path instance holding the highest used display number.
      /// </summary>
      /// <param name="usedDisplayNumbers">The list of used display numbers.</param>
      private PathInstanceViewModel GetLastDisplayedPathInstance(List<int> usedDisplayNumbers)
      {
         PathInstanceViewModel returnPath = null;
         if (usedDisplayNumbers.Count > 0)
         {
            var lastPopulatedDisplayNumber = usedDisplayNumbers.Max();

            returnPath = PathsList.FirstOrDefault(instance => instance.DisplayNumber.Equals(lastPopulatedDisplayNumber));
         }

         return returnPath;
      }

      /// <summary>
      /// Gets a free display number.
      /// </summary>
      /// <param name="usedDisplayNumbers">The list of used display numbers, in case a search for the first free display number is needed.</param>
      private int GetFirstFreeDisplayNumber(IEnumerable<int> usedDisplayNumbers)
      {
         // Any number from 1 to the path count that is absent from the used list is free, and the
         // lowest one wins. With four paths using 1, 2 and 4, Range(1, 4).Except gives {3}, so 3
         // is returned. When nothing is free the array is empty and a warning is traced.
         var numList = usedDisplayNumbers.ToArray();
         // Except also removes duplicates, so a number used twice in the num map is still treated
         // as used once.
         var firstFreeDisplayNumber = Enumerable.Range(1, PathsList.Count).Except(numList).ToArray();
         int retVal;

         if (0 != firstFreeDisplayNumber.Length)
         {
            retVal = firstFreeDisplayNumber[0];
         }
         else
         {
            retVal = firstFreeDisplayNumber.Length + 1;
            s_trace.TraceEvent(TraceEventType.Warning, 0, "GetFirstFreeDisplayNumber: no free display numbers, but returning {0}", retVal);
         }

         return retVal;
      }

      /// <summary>
      /// Clears any num map entry that duplicates the given display number.
      /// </summary>
      /// <param name="firstFreeDisplayNumber">The first free display number.</param>
      private bool CheckForInvalidDisplayNumbers(int firstFreeDisplayNumber)
      {
         var redrawNeeded = false;

         for (var x = 0; x < PathsList.Count; x++)
         {
            if (NumMap[x + 1] == firstFreeDisplayNumber)
            {
               s_trace.TraceEvent(TraceEventType.Warning, 0, "CheckForInvalidDisplayNumbers: {0} was a duplicate of the new {1}", NumMap[x + 1], firstFreeDisplayNumber);
               NumMap[x + 1] = -1;
               redrawNeeded = true;
            }
         }

         return redrawNeeded;
      }

      /// <summary>
      /// Gets the number of free DSP paths, limited by the path pools and the system capacity.
      /// </summary>
      /// <returns>The number of free paths in the pool if all fed.</returns>
      int IImportsPathConfigurations.GetFreeDspPathCount()
      {
         var totalFreeDspPath = 0;
         bool first = true;
         // The free DSP count is the smallest free count among the pools holding this type. With
         // pools of 10 free and 4 free, the pool part is 4. It is further limited by the system
         // capacity.
         foreach (var pathPoolViewModel in TheConsoleConfigurationViewModel.AllPathPools.Where(PoolContainsType))
         {
            var totalDspPath = pathPoolViewModel?.PathsUsageStatisticsViewModel.MaxAvailableInUsePaths ?? 0;
            var usedDspPath = pathPoolViewModel?.PathsUsageStatisticsViewModel.NumOfEngagedInUsePaths ?? 0;
            var freeDspPath = totalDspPath - usedDspPath;

            if (first || freeDspPath < totalFreeDspPath)
            {
               first = false;
               totalFreeDspPath = freeDspPath;
            }
         }

         var freeSystemCapacity = PathsType.MaximumPathSlavesAllowed - GetEngagedDspSlaveCount();

         // When no pool holds this type, only the system capacity left is returned.
         return first ? freeSystemCapacity : Math.Min(totalFreeDspPath, freeSystemCapacity);
      }

      /// <summary>
      /// Interface wrapper for GetEngagedDspSlaveCount
      /// </summary>
      /// <returns> The number of used DSP paths.</returns>
      int IImportsPathConfigurations.GetUsedDspPathCount()
      {
         return GetEngagedDspSlaveCount();
      }

      /// <summary>
      /// Interface wrapper to get the DSP counts.
      /// </summary>
      /// <returns></returns>
      DspStats IImportsPathConfigurations.GetDspCounts()
      {
         return new DspStats { FreeDspCount = ((IImportsPathConfigurations)this).GetFreeDspPathCount(), UsedDspCount = ((IImportsPathConfigurations)this).GetUsedDspPathCount() };
      }

      /// <summary>
      /// Gets the engaged dsp slave count.
      /// </summary>
      /// <param name="includePathsWithNoDsp">if set to <c>true</c> [include paths with no DSP].</param>
      /// <returns>The total of engaged DSP slaves by either number or length of format.</returns>
      public int GetEngagedDspSlaveCount(bool includePathsWithNoDsp = false)
      {
         // Types outside Osc and Undefined count one slave per enabled, displayable path. Osc and
         // Undefined count the sum of components of formatted paths instead.
         if (!HideFormat(PathsType.Regularity))
         {
            return GetPathsForDsp(includePathsWithNoDsp).Count();
         }

         return GetFormattedPathsForDsp(includePathsWithNoDsp).Sum(item => item.Format.NumComponents);
      }

      /// <summary>
      /// Finds all the enabled displayable paths using local DSP with the option to include paths using no dsp.
      /// </summary>
      /// <param name="includePathsNoDsp">if set to <c>true</c> include paths with no DSP assigned.</param>
      /// <returns>The IEnumerator of PathInstanceViewModel.</returns>
      private IEnumerable<PathInstanceViewModel> GetPathsForDsp(bool includePathsNoDsp = false)
      {
         var totalInstances = StatisticsManager.CollectionStatistics.TotalInstancesCounter;
         // A path is enabled only when its display number does not exceed the total instance
         // counter. Paths set to -1 always pass this test when they are displayable.
         var enabledPaths = PathsList.Where(item => item.IsDisplayable && item.DisplayNumber <= totalInstances);
         return includePathsNoDsp ? enabledPaths : enabledPaths.Where(item => !item.HasNoDspAssigned);
      }

      /// <summary>
      /// Gets all the formatted paths using local DSP with the option to include paths using no dsp.
      /// </summary>
      /// <param name="includePathsNoDsp">if set to <c>true</c> include paths no DSP assigned.</param>
      /// <returns>The IEnumerator of PathInstanceViewModel.</returns>
      private IEnumerable<PathInstanceViewModel> GetFormattedPathsForDsp(bool includePathsNoDsp = false)
      {
         var formattedPaths = PathsList.Where(item => item.IsFormatted);
         return includePathsNoDsp ? formattedPaths : formattedPaths.Where(item => !item.HasNoDspAssigned);
      }

      /// <summary>
      /// Redraws the visible paths and updates the formatted paths counters.
      /// </summary>
      private void RedrawUiAndUpdateCounters()
      {
         RedrawUiFromController();
         UpdateFormattedPathsCounter();
      }

      /// <summary>
      /// Updates the formatted paths counter.
      /// </summary>
      private void UpdateFormattedPathsCounter()
      {
         RepopulateFormatData();
         StatisticsManager.UpdateTotalPathsInUseCounters();
      }

      /// <summary>
      /// Determines whether the path pool holds this collection's path type.
      /// </summary>
      /// <param name="pathPoolViewModel">The path pool view model.</param>
      private bool PoolContainsType(PathPoolViewModel pathPoolViewModel)
      {
         return pathPoolViewModel.BelongingPathTypesByName.Contains(PathsType.TypeName);
      }

      /// <summary>
      /// Adjusts the number of engaged in use paths of the path pools holding this path type.
      /// </summary>
      /// <param name="delta">The change in paths.</param>
      private void AdjustTrackedNumInPoolInUseBy(int delta)
      {
         foreach (var pathPoolViewModel in TheConsoleConfigurationViewModel.AllPathPools.Where(PoolContainsType))
         {
            pathPoolViewModel.PathsUsageStatisticsViewModel.NumOfEngagedInUsePaths += delta;
         }
      }

      /// <summary>
      /// Adjusts the number of engaged DSP paths of the path pools holding this path type.
      /// </summary>
      /// <param name="delta">The change in DSP paths.</param>
      private void AdjustTrackedNumInPoolDspBy(int delta)
      {
         UpdateNumOfEngagedDspSlaves();
         foreach (var pathPoolViewModel in TheConsoleConfigurationViewModel.AllPathPools.Where(PoolContainsType))
         {
            pathPoolViewModel.PathsUsageStatisticsViewModel.NumOfEngagedDspPaths += delta;
         }
      }

      /// <summary>
      /// Recounts the format usage of the formatted, displayable paths and updates the individual format counters.
      /// </summary>
      private void RepopulateFormatData()
      {
         if (!PathsType.HasFormat)
         {
            return;
         }

         var formatDictionaryByName = new FormatUsageTotals();

         // Counting happens inside a lock on PathsList, the same lock UpdateTotalOfTypeToApply
         // holds while adding and removing paths.
         lock (PathsList)
         {
            foreach (var pathInstanceViewModel in PathsList.Where(item => item.IsFormatted && item.IsDisplayable).ToList())
            {
               var formatName = FormatUtilities.GetFormatName(pathInstanceViewModel.Format);
               formatDictionaryByName.IncrementPathCountForCounterType(formatName, ConsoleConfigurationUtils.CounterType.Total);
               if (PathsType.HasFeedPoint)
               {
                  var allowsMasterFeedPoint = PathsType.TypeName == ConsoleConfigurationUtils.PathTypeName.Master || PathsType.TypeName == ConsoleConfigurationUtils.PathTypeName.DryMaster;

                  // Pre-fader paths, plus after-master-fader paths on master types, count as Pre.
                  // Every other feed point counts as Post.
                  if (pathInstanceViewModel.FeedType == BusFeedPoint.PRE_FADER || (allowsMasterFeedPoint && pathInstanceViewModel.FeedType == BusFeedPoint.AFTER_MASTER_FADER))
                  {
                     formatDictionaryByName.IncrementPathCountForCounterType(formatName, ConsoleConfigurationUtils.CounterType.Pre);
                  }
                  else
                  {
                     formatDictionaryByName.IncrementPathCountForCounterType(formatName, ConsoleConfigurationUtils.CounterType.Post);
                  }
               }
            }

            UpdateAllIndividualCounters(formatDictionaryByName);
         }
      }

      /// <summary>
      /// Updates all individual counters.
      /// </summary>
      /// <param name="formatUsageDictionary">The format usage dictionary.</param>
      private void UpdateAllIndividualCounters(FormatUsageTotals formatUsageDictionary)
      {
         // Every known format name is written on each pass, so a format no longer in use has its
         // counters set from the fresh totals.
         foreach (var formatName in FormatUtilities.FormatNamesList)
         {
            var collectionStatistics = StatisticsManager.CollectionFormatsManagerViewModel.GetStatisticsByFormatName(formatName);
            var pathCounts = formatUsageDictionary.GetPathCounts(formatName);
            foreach (var item in Enum.GetValues(typeof(ConsoleConfigurationUtils.CounterType)).Cast<ConsoleConfigurationUtils.CounterType>())
            {
               collectionStatistics.SetCounter(item, pathCounts.GetCountsForCounterType(item));
            }
         }
      }


      /// <summary>
      /// Sets the local dirty data flag prompting a sync when it is time.
      /// </summary>
      private void SetDirtyDataFlag()
      {
         TheConsoleConfigurationViewModel.SetPathConfigPendingChanges();
      }

      /// <summary>
      /// Determines whether [the specified slave difference] [exceeds Bus Slave allowance].
      /// </summary>
      /// <param name="slaveDifference">The slave difference.</param>
      /// <param name="dspSlaveDifference">The DSP slave difference.</param>
      /// <param name="addNewPath">Signifies that the path being added is a completely new path.</param>
      /// <returns></returns>
      public bool ExceedsAllowance(int slaveDifference, int dspSlaveDifference, bool addNewPath = false)
      {
         if (PathRegularityConfig.IsFormattedPath(PathsType.Regularity) || !HideFormat(PathsType.Regularity))
         {
            UpdateNumOfEngagedDspSlaves();

            var isPathOverAllowance = false;

            if (Options.IsLiveFamily)
            {
               // For live consoles, the total of formatted paths plus the change must stay within
               // the in-use limit. The engaged DSP slaves plus the DSP change must stay within the
               // slave limit. For example, 60 in-use paths plus 8 new components against a limit
               // of 64 is over.
               var totalPaths = StatisticsManager.CollectionFormatsManagerViewModel != null ? StatisticsManager.CollectionFormatsManagerViewModel.GetTotalPathsByCounterType(ConsoleConfigurationUtils.CounterType.Total, true) + slaveDifference : StatisticsManager.CollectionStatistics.TotalInstancesCounter + slaveDifference;
               var dspPaths = NumOfEngagedDspSlaves + dspSlaveDifference;
               isPathOverAllowance = totalPaths > PathsType.MaximumInUsePathSlavesAllowed || dspPaths > PathsType.MaximumPathSlavesAllowed;
            }
            else if (Options.IsBroadcastFamily && addNewPath)
            {
               // For broadcast consoles only new paths are checked. Adding one path must keep the
               // formatted total within the formatted-masters limit.
               isPathOverAllowance = StatisticsManager.CollectionFormatsManagerViewModel.GetTotalPathsByCounterType(ConsoleConfigurationUtils.CounterType.Total, false) + 1 > PathsType.MaximumFormattedMastersAllowed;
            }

            var isPathPoolOverAllowance = false;
            // Every pool that holds this path type must also have room, for both in-use and DSP
            // paths. The first pool that is full ends the check.
            foreach (var pathPoolViewModel in TheConsoleConfigurationViewModel.AllPathPools.Where(PoolContainsType))
            {
               var totalLocalIn = pathPoolViewModel.PathsUsageStatisticsViewModel.NumOfEngagedInUsePaths + slaveDifference;
               var totalLocalDsp = pathPoolViewModel.PathsUsageStatisticsViewModel.NumOfEngagedDspPaths + dspSlaveDifference;
               isPathPoolOverAllowance = totalLocalIn > pathPoolViewModel.PathsUsageStatisticsViewModel.MaxAvailableInUsePaths || totalLocalDsp > pathPoolViewModel.PathsUsageStatisticsViewModel.MaxAvailableDspPaths;
               if (isPathPoolOverAllowance)
               {
                  break;
               }
            }

            return isPathOverAllowance || isPathPoolOverAllowance;
         }

         // Path types that fall outside both conditions above are never limited here.
         return false;
      }

      /// <summary>
      /// for all paths, set the isNew and wasDeleted flags to false
      /// </summary>
      public void ClearEditModeFlags()
      {
         foreach (var pathInstanceViewModel in PathsList.Where(item => item.IsNew || item.WasDeleted))
         {
            pathInstanceViewModel.IsNew = false;
            pathInstanceViewModel.WasDeleted = false;
         }
      }

      /// <summary>
      /// Adds or removes paths of the given format and feed type until the requested change is applied.
      /// </summary>
      /// <param name="delta">The number of paths to add, or to remove if negative.</param>
      /// <param name="formatId">The format of the paths.</param>
      /// <param name="feedType">The feed type of the paths.</param>
      private void UpdateTotalOfTypeToApply(int delta, FormatId formatId, BusFeedPoint feedType)
      {
         lock (PathsList)
         {
            // While this flag is set, OnPathAssignedFormatChanged skips its counter updates. Every
            // add or remove would otherwise recount the formats. The counts are refreshed once
            // after the loop.
            m_suppressNotificationsOfChangesToBackingDataCollection = true;
            if (delta > 0)
            {
               for (var i = 0; i < delta; i++)
               {
                  // Adding stops at the first failure, so a positive delta may be only partly
                  // applied when capacity or free paths run out.
                  if (!AddPath(feedType, formatId))
                  {
                     break;
                  }
               }
            }
            else
            {
               // A negative delta removes one path per step until the delta is used up or no
               // matching path is left.
               for (var i = delta; i < 0; i++)
               {
                  if (!RemovePath(feedType, formatId))
                  {
                     break;
                  }
               }
            }

            RenumberAndDisplayOrderAllPathsAccordingToNumber();
            UpdateFormattedPathsCounter();

            if (PathsType.IsDspApplicable)
            {
               UpdateNumOfEngagedDspSlaves();
            }
            // The flag is cleared here and also inside a failing AddPath or RemovePath, so it
            // never stays set after this method.
            m_suppressNotificationsOfChangesToBackingDataCollection = false;
         }
      }

      /// <summary>
      /// Adds a single path with the specified preferences.
      /// </summary>
      /// <param name="feedType">The feed type of the new path.</param>
      /// <param name="formatId">The format of the new path.</param>
      /// <returns>The success of the operation.</returns>
      public bool AddSinglePath(BusFeedPoint feedType, FormatId formatId)
      {
         var returnVal = AddPath(feedType, formatId);
         RenumberAndDisplayOrderAllPathsAccordingToNumber();

         UpdateFormattedPathsCounter();

         return returnVal;
      }

      /// <summary>
      /// Reset the PathsToEdit until you are editing or copying/moving again.
      /// </summary>
      public void ClearPathsToEdit()
      {
         if (PathsToEdit.Count > 0)
         {
            // The list is copied first because Edit(false) removes each path from PathsToEdit
            // through OnPathToEditChanged.
            foreach (var selectedFormat in new List<PathInstanceViewModel>(PathsToEdit))
            {
               selectedFormat.Edit(false);
            }
         }
      }

      /// <summary>
      /// Removes the displayed path with the highest display number matching the given format and feed type.
      /// </summary>
      /// <param name="feedType">The feed type of the requested path, or undefined for any feed type.</param>
      /// <param name="formatId">The format type to find.</param>
      private bool RemovePath(BusFeedPoint feedType, FormatId formatId)
      {
         // UNDEFINED matches paths of any feed type. Otherwise both the format and the feed type
         // must match.
         var pathArray = feedType == BusFeedPoint.UNDEFINED ? PathsList.Where(path => path.IsDisplayable && path.IsFormatted && path.Format.Equals(formatId)).Select(item => item).ToArray() : PathsList.Where(path => path.IsDisplayable && path.IsFormatted && path.Format.Equals(formatId) && path.FeedType.Equals(feedType)).Select(item => item).ToArray();

         if (pathArray.Length == 0)
         {
            return false;
         }

         // The matching path with the highest display number is removed, so removal works back
         // from the end of the list.
         var selectedPath = pathArray.OrderByDescending(path => path.DisplayNumber).FirstOrDefault();

         // A candidate without a display number stops the removal and clears the batch suppression
         // flag.
         if (null == selectedPath || selectedPath.DisplayNumber == -1)
         {
            m_suppressNotificationsOfChangesToBackingDataCollection = false;
            return false;
         }

         DeleteDisplayPath(selectedPath);
         return true;
      }

      /// <summary>
      /// Clears all the local data of each format instance, which results in the format instances
      /// being hidden from the GUI unless and until remapping the displayed paths.
      /// </summary>
      private void ClearAllPaths()
      {
         // Every path is freed and its map entry set to -1, so after this no path has a display
         // number.
         foreach (var pathInstanceViewModel in PathsList)
         {
            var i = PathsList.IndexOf(pathInstanceViewModel);
            pathInstanceViewModel.ConfigureForFreeing();
            UpdateLocalDisplayEntryInNumMap(i, -1);
            FakeRemoveCollectionChanged(pathInstanceViewModel);
         }

         UpdateFormattedPathsCounter();
      }

      /// <summary>
      /// Deletes the edit format list.
      /// </summary>
      public void DeleteEditPathList()
      {
         // Iterates a copy because deleting a path may change PathsToEdit while the loop runs.
         foreach (var pathInstanceViewModel in new List<PathInstanceViewModel>(PathsToEdit))
         {
            DeleteDisplayPath(pathInstanceViewModel);
         }

         UpdateHasPathsToEdit();

         // Only the num map is renumbered here. The remaining paths keep their DisplayNumber until
         // the map is applied to them.
         RenumberAndDisplayOrderAllPathsAccordingToNumber(false);
         UpdateFormattedPathsCounter();
      }

      /// <summary>
      /// Deletes the display path specified in the path instance view model passed in.
      /// </summary>
      /// <param name="pathInstanceViewModel">The path instance view model.</param>
      private void DeleteDisplayPath(PathInstanceViewModel pathInstanceViewModel)
      {
         s_trace.TraceEvent(TraceEventType.Information, 0, "DeletePathInstance called for {0} ", pathInstanceViewModel);
         DeleteDisplayEntryInNumMap(pathInstanceViewModel);
         pathInstanceViewModel.ConfigureForFreeing();
         FakeRemoveCollectionChanged(pathInstanceViewModel);
      }

      /// <summary>
      /// Used to switch State between Move and not moving.
      /// </summary>
      public void Move()
      {
         // Copy and move exclude each other: turning one on turns the other off.
         MovingInProgress = !MovingInProgress;

         if (MovingInProgress && CopyingInProgress)
         {
            CopyingInProgress = false;
         }
      }


      /// <summary>
      /// Used to switch state between Copy and not Copying.
      /// </summary>
      public void Copy()
      {
         CopyingInProgress = !CopyingInProgress;

         if (CopyingInProgress && MovingInProgress)
         {
            MovingInProgress = false;
         }
      }

      /// <summary>
      /// Called when an object wants the path collection to start copying or moving things.
      /// </summary>
      private void StartEdit()
      {
         // Nothing happens with an empty edit list. The copy or move mode stays as it was.
         if (PathsToEdit.Count == 0)
         {
            return;
         }

         if (CopyingInProgress)
         {
            // Copies are made from the highest display number down. Each one is inserted at the
            // same target slot, so the copies end up in ascending order after the target.
            var orderedPaths = PathsToEdit.OrderByDescending(item => NumMap[PathsList.IndexOf(item) + 1]);
            var targetIndex = OrderedVisiblePathsCollection.IndexOf(SelectedPathInstance);
            var lastSelectedIndex = OrderedVisiblePathsCollection.IndexOf(orderedPaths.Last());
            // When the target lies above the selection, it is moved back one slot before
            // inserting.
            if (lastSelectedIndex != -1 && targetIndex != -1 && targetIndex < lastSelectedIndex)
            {
               targetIndex--;
            }

            // TakeWhile is lazy. Each copy is added inside the foreach below, and copying stops at
            // the first path that does not fit. Paths that were not copied stay in the edit list.
            var copiedPaths = orderedPaths.TakeWhile(instance => AddPath(instance.FeedType, instance.Format, instance.HasNoDsp.HasValue && instance.HasNoDsp.Value, true, null, targetIndex));

            foreach (var item in copiedPaths)
            {
               // Edit(false) removes the path from PathsToEdit through OnPathToEditChanged. The
               // LINQ ordering has already buffered the list, so this loop is not disturbed.
               item.Edit(false);
            }

            CopyingInProgress = false;
         }
         else if (MovingInProgress)
         {
            // Moves go in ascending display order. After each move the index is set to where the
            // moved path landed, so the next path follows it.
            var selectedPaths = PathsToEdit.OrderBy(item => NumMap[PathsList.IndexOf(item) + 1]);
            var index = OrderedVisiblePathsCollection.IndexOf(SelectedPathInstance);
            var firstSelectedIndex = OrderedVisiblePathsCollection.IndexOf(selectedPaths.First());
            if (firstSelectedIndex != -1 && index != -1 && index < firstSelectedIndex)
            {
               index--;
            }
            foreach (var path in selectedPaths)
            {
               firstSelectedIndex = OrderedVisiblePathsCollection.IndexOf(path);
               // Moving an item from below the target shifts the target down, so the index is
               // advanced to keep each path after the one moved before it.
               if (firstSelectedIndex > index)
               {
                  index++;
               }

               MovePathWithinVisibleCollection(firstSelectedIndex, index);
               index = OrderedVisiblePathsCollection.IndexOf(path);
               path.Edit(false);
            }

            MovingInProgress = false;
         }

         // After copying or moving, the edit list and counts are refreshed, the num map is
         // renumbered (the paths keep their numbers), and the configuration is marked as having
         // pending changes.
         UpdateHasPathsToEdit();
         UpdateFormattedPathsCounter();
         RenumberAndDisplayOrderAllPathsAccordingToNumber(false);
         SetDirtyDataFlag();
      }

      /// <summary>
      /// Updates the has paths to edit.
      /// </summary>
      public void UpdateHasPathsToEdit()
      {
         HasPathsToEdit = (PathsToEdit != null) && (PathsToEdit.Count > 0);

         // An empty edit list ends any copy or move in progress.
         if (!HasPathsToEdit)
         {
            if (CopyingInProgress || MovingInProgress)
            {
               CopyingInProgress = false;
               MovingInProgress = false;
            }
         }
      }

      /// <summary>
      /// Updates the can copy.
      /// </summary>
      public void UpdateCanCopy()
      {
         // When separate paths cannot be edited, CanCopy keeps whatever value it had before.
         if (!CanEditSeparatePaths)
         {
            return;
         }

         var numComponents = 0;
         var dspNumComponents = 0;
         foreach (var instance in PathsToEdit)
         {
            // Every path in the edit list must have a format here, because its component count is
            // read without a check.
            numComponents += instance.Format.NumComponents;
            if (instance.HasNoDsp.HasValue)
            {
               if (!instance.HasNoDsp.Value)
               {
                  dspNumComponents += instance.Format.NumComponents;
               }
            }
         }

         CanCopy = !ExceedsAllowance(numComponents, dspNumComponents);
      }


      /// <summary>
      /// Updates the num of engaged dsp slaves.
      /// </summary>
      public void UpdateNumOfEngagedDspSlaves()
      {
         NumOfEngagedDspSlaves = GetEngagedDspSlaveCount();
         var configuredSlaves = GetEngagedDspSlaveCount(true);
         // The capacity flag counts no-DSP paths too, so it can turn on while the engaged DSP
         // count is still below the limit.
         ConfiguredPathsMatchOrExceedCapacity = configuredSlaves >= PathsType.MaximumPathSlavesAllowed;
      }

      /// <summary>
      /// Rebuilds the ordered visible paths collection on the dispatcher thread.
      /// </summary>
      private void RedrawUiFromController()
      {
         s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateOrderedVisiblePathsList called with {PathsList.Count(t => t.IsDisplayable)} paths for {PathsType}");
         // The rebuild runs later on the application dispatcher at Background priority. Code right
         // after this call still sees the old visible collection.
         Application.Current.Dispatcher.BeginInvoke(new Action(
            () =>
            {
               // Paths whose num map entry is -1 but still carry a format are stripped of it
               // before the rebuild. This keeps the visible list and the counters from showing
               // paths with no number.
               for (var index = 1; index < NumMap.Count; index++)
               {
                  if (NumMap[index] != -1)
                  {
                     continue;
                  }

                  if (!PathsType.HasFormat || !PathsList[index - 1].IsFormatted)
                  {
                     continue;
                  }

                  PathsList[index - 1].SetLocalFormat(FormatId.NoFormatId);
               }

               // The visible collection is rebuilt in display-number order from every displayable
               // path, replacing any insertions or moves made directly on it.
               var orderedPaths = PathsList.Where(item => item.IsDisplayable).OrderBy(item => item.DisplayNumber);
               OrderedVisiblePathsCollection.ClearAndAddRange(orderedPaths);
            }), DispatcherPriority.Background);
      }

      /// <summary>
      /// Inserts a path instance to the ordered visible paths collection.
      /// </summary>
      /// <param name="index">The index.</param>
      /// <param name="pathInstance">The path instance.</param>
      private void FakeInsertCollectionChanged(int index, PathInstanceViewModel pathInstance)
      {
         // An index past the end is traced. Such an index, or a negative one, appends the path
         // instead of throwing.
         if (index > OrderedVisiblePathsCollection.Count)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "InsertOrAddPathToVisibleCollection: index {0} was out of range", index);
         }

         if (index < 0 || index > OrderedVisiblePathsCollection.Count)
         {
            OrderedVisiblePathsCollection.Add(pathInstance);
         }
         else
         {
            OrderedVisiblePathsCollection.Insert(index, pathInstance);
         }
      }

      /// <summary>
      /// Removes a path instance from the ordered visible paths collection.
      /// </summary>
      /// <param name="pathInstance">The path instance.</param>
      private void FakeRemoveCollectionChanged(PathInstanceViewModel pathInstance)
      {
         OrderedVisiblePathsCollection.Remove(pathInstance);
      }

      /// <summary>
      /// Moves a path instance within the ordered visible paths collection.
      /// </summary>
      /// <param name="fromPos">From position.</param>
      /// <param name="toPos">The target position.</param>
      private void MovePathWithinVisibleCollection(int fromPos, int toPos)
      {
         // Count itself is accepted for both positions. Passing it still reaches Move, which only
         // takes indices below Count.
         if (fromPos < 0 || fromPos > OrderedVisiblePathsCollection.Count)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "MovePathWithinVisibleCollection: fromPos {0} was out of range", fromPos);
            return;
         }

         if (toPos < 0 || toPos > OrderedVisiblePathsCollection.Count)
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "MovePathWithinVisibleCollection: toPos {0} was out of range", toPos);
            return;
         }

         if (fromPos != toPos)
         {
            OrderedVisiblePathsCollection.Move(fromPos, toPos);
         }
      }

      /// <summary>
      /// Returns this object's PathsType as a string.
      /// </summary>
      /// <returns>String of this object's PathsType.</returns>
      public override string ToString()
      {
         return PathsType.ToString();
      }

      /// <summary>
      /// Sets the currently selected instance of the collection.
      /// </summary>
      /// <param name="pathInstanceViewModel">The path instance view model.</param>
      public void SetSelectedPathInstance(PathInstanceViewModel pathInstanceViewModel)
      {
         // Selecting the already selected path while copying or moving starts the operation on
         // that path as the target.
         if (SelectedPathInstance == pathInstanceViewModel)
         {
            if (CopyingInProgress || MovingInProgress)
            {
               StartEdit();
            }

            return;
         }

         if (null != SelectedPathInstance)
         {
            SelectedPathInstance.SetSelected(false);
         }

         SelectedPathInstance = pathInstanceViewModel;

         if (null != SelectedPathInstance)
         {
            SelectedPathInstance.SetSelected(true);
         }

         // A click in the collection that is already current acts as the copy or move target.
         // Otherwise the collection is made current.
         if (PathCollectionSelectorViewModel.CurrentSelectedCollection == this)
         {
            if (CopyingInProgress || MovingInProgress)
            {
               StartEdit();
               return;
            }
         }

         SetAsCurrentSelectedPathCollection();
      }

      /// <summary>
      /// Sets as current selected path collection.
      /// </summary>
      public void SetAsCurrentSelectedPathCollection()
      {
         PathCollectionSelectorViewModel.SetCurrentSelectedPathCollection(this);
      }

      /// <summary>
      /// Raises the <see cref="LocalPathPoolNumOfEngagedDspPathsChanged"/> event.
      /// </summary>
      /// <param name="dspSlaveDifference">The DSP slave difference.</param>
      protected virtual void OnLocalPathPoolNumOfEngagedDspPathsChanged(int dspSlaveDifference)
      {
         // The handler is copied to a local first, so a handler removed on another thread between
         // the check and the call does not cause a null call.
         var handler = LocalPathPoolNumOfEngagedDspPathsChanged;
         if (handler != null)
         {
            handler(this, new IntValueEventArgs(dspSlaveDifference));
         }
      }
      #endregion

      #region Private Methods

      /// <summary>
      /// Determines whether the specified path type is neither VCA nor Osc.
      /// </summary>
      /// <param name="pathTypeName">Name of the path type.</param>
      /// <returns>
      /// <c>true</c> if the specified path type is neither VCA nor Osc; otherwise, <c>false</c>.
      /// </returns>
      private static bool HideFormat(ConsoleConfigurationUtils.PathTypeName pathTypeName)
      {
         // True for every path type except VCA and Osc.
         return pathTypeName != ConsoleConfigurationUtils.PathTypeName.VCA && pathTypeName != ConsoleConfigurationUtils.PathTypeName.Osc;
      }

      /// <summary>
      /// Determines whether the specified regularity is neither Osc nor undefined.
      /// </summary>
      /// <param name="regularity">The regularity.</param>
      /// <returns>
      /// <c>true</c> if the specified regularity is neither Osc nor undefined; otherwise, <c>false</c>.
      /// </returns>
      private static bool HideFormat(AssignerRegularity regularity)
      {
         // True for every regularity except Osc and Undefined.
         return (regularity != AssignerRegularity.Osc) && (regularity != AssignerRegularity.Undefined);
      }

      #endregion

      #region IImportsPathConfigurations Methods
      /// <summary>
      /// Gets the regularity of this collection
      /// </summary>
      AssignerRegularity IImportsPathConfigurations.Regularity
      {
         get { return PathsType.Regularity; }
      }

      /// <summary>
      /// Used to import path configurations in from a file.
      /// </summary>
      /// <param name="configurationData">The configuration data.</param>
      /// <param name="clearConfigsFirst">if set to <c>true</c> the existing paths are overwritten in order.</param>
      void IImportsPathConfigurations.ImportPathConfigurations(List<PathData> configurationData, bool clearConfigsFirst)
      {
         if (0 < configurationData.Count)
         {
            // Importing makes the console editable before any path is changed. An empty import is
            // only traced.
            TheConsoleConfigurationViewModel.IsEditable = true;

            // With clearConfigsFirst, the imported entries overwrite the displayable paths in
            // order. Otherwise every entry is added as a new path.
            if (clearConfigsFirst)
            {
               SetPathsFromImport(configurationData);
            }
            else
            {
               configurationData.ForEach(AddNewImportedPath);
            }

            RenumberAndDisplayOrderAllPathsAccordingToNumber(true);
            UpdateFormattedPathsCounter();
         }
         else
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, "ImportPathConfigurations: no paths supplied.");
         }
      }

      /// <summary>
      /// Applies the imported data to the displayable paths in order, adding paths where there are not enough.
      /// </summary>
      /// <param name="configurationData">The imported path data.</param>
      private void SetPathsFromImport(IEnumerable<PathData> configurationData)
      {
         var displayablePaths = DisplayablePaths.ToArray();

         var i = 1;
         foreach (var pathData in configurationData)
         {
            if (i <= displayablePaths.Length)
            {
               // An entry with a zero-component format keeps the path's current format, but its
               // name is still applied.
               if (pathData.FormatIdData.NumComponents > 0)
               {
                  displayablePaths[i - 1].SetLocalFormat(pathData.FormatIdData);
               }
               displayablePaths[i - 1].ConfigureOrResetName(pathData.Name);
            }
            else
            {
               // Entries beyond the existing displayable paths are added as new paths. An add that
               // fails for capacity is dropped without notice.
               AddPath(BusFeedPoint.UNDEFINED, pathData.FormatIdData, false, false, pathData.Name);
            }

            i++;
         }
      }

      /// <summary>
      /// Adds the path based on imported data to the path collection.
      /// </summary>
      /// <param name="importedData">The path data.</param>
      private void AddNewImportedPath(PathData importedData)
      {
         AddPath(BusFeedPoint.UNDEFINED, importedData.FormatIdData, false, false, importedData.Name);
      }
      #endregion
   }
}
