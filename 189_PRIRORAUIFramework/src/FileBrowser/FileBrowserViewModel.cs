using PRIRORA.Severity;
using PRIRORA.UIFramework.Sorter.FileBrowser;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.UtilsLib;


namespace PRIRORA.UIFramework.FileBrowser
{
   public class FileBrowserViewModel : ViewModel
   {
      public event EventHandler CurrentDirContentsChanged;

      public BrowserViewChangeDelegate ChangeToSubDirHandler;
      public BrowserNodeListChangeDelegate BrowserCheckedNodesChanged;
      public BrowserNodeListChangeDelegate BrowserHighlightNodesChanged;

      private static readonly SeverityTraceSource _traceSource = new GuiSeverityTraceSource ("FileBrowserViewModel", System.Diagnostics.SourceLevels.Warning);

      // Constructor
      public FileBrowserViewModel (BrowserPaneType paneType, bool isSortingPersisted = false, string persistedCfgKey = "")
      {
         PaneType = paneType;

         DiskBrowser = new DiskBrowserViewModel (PaneType)
         {
            InputEnabled = true
         };
         NewDirectory = new FileOperationViewModel (FileOperation.MakeNewDir, PaneType, "New Folder")
         {
            Enabled = true
         };
         GoToParentDir = new FileOperationViewModel (FileOperation.GoToParentDir, PaneType, "⮤");

         // To start, this view model presents an empty browsing session for the root directory
         _currentDirectoryNode = new FileSystemNodeViewModel ();

         // Commands are created before any nodes exist, so every node assigned later receives the
         // same non-null command instances.
         SetupCommands ();

         // By default, we exclude the invalid characters used on Windows file systems
         SetPathNameValidationRules (null, null);

         // We also start with a file-based sorter by default, which will sort nodes accordingly via a list presenter
         SetNodeSorter (new FileSorter (isSortingPersisted, persistedCfgKey));
      }

      public BrowserPaneType PaneType { get; }

      public SelectionMode UiSelectionMode { get; set; }

      public DiskBrowserViewModel DiskBrowser { get; }
      public FileOperationViewModel NewDirectory { get; }
      public FileOperationViewModel GoToParentDir { get; }

      public IFileSystemTreeNodeFilter NodeFilter { get; private set; }

      public IFileSystemTreeNodeSorter NodeSorter { get; set; }

      public FileSystemNodeViewModel CurrentDirectoryNode
      {
         get { return _currentDirectoryNode; }
         private set
         {
            _currentDirectoryNode = value;
            // Both validation rules track the displayed directory, so name conflicts are checked
            // against the folder being shown.
            NewFolderValidation.ParentDirectory = RenameValidation.ParentDirectory = _currentDirectoryNode;

            OnPropertyChanged (nameof (CurrentDirectoryNode));
         }
      }

      // This is the main list of file system nodes presented by the file browser. Collection is clear-able
      // (for updating directory contents) and provides event when collection changes.
      public RangeEnabledObservableCollection<FileSystemNodeViewModel> CurrentDirContents
      {
         get { return _currentDirContents; }
      }

      // This separate list holds the current directory view model's full list of directory contents, prior to filtering.
      public IEnumerable<FileSystemNodeViewModel> CurrentUnfilteredDirContents
      {
         get
         {
            return _currentUnfilteredDirContents;
         }
         set
         {
            // Null is ignored, and so is a list with the same nodes in the same order. In both
            // cases the validation rules keep their previous contents and
            // CurrentDirContentsChanged is not raised.
            if (value != null &&
               (_currentUnfilteredDirContents == null ||
               !_currentUnfilteredDirContents.SequenceEqual (value)))
            {
               _currentUnfilteredDirContents = value;
               RenameValidation.ParentDirContents = NewFolderValidation.ParentDirContents = _currentUnfilteredDirContents;

               // Raise event if there are subscribers
               CurrentDirContentsChanged?.Invoke (this, EventArgs.Empty);
            }
         }
      }

      public string NewDirectoryName
      {
         get { return newDirName; }
         set
         {
            newDirName = value;
            OnPropertyChanged (nameof (NewDirectoryName));
         }
      }

      public bool AllChecked
      {
         get { return _allChecked; }
         private set
         {
            if (value != _allChecked)
            {
               _allChecked = value;
               OnPropertyChanged (nameof (AllChecked));
            }
         }
      }

      public bool IsSystemTemplateActive  // True if any nodes in the current directory are system templates
      {
         get { return _isSystemTemplateActive; }
         private set
         {
            if (value != _isSystemTemplateActive)
            {
               _isSystemTemplateActive = value;
               OnPropertyChanged (nameof (IsSystemTemplateActive));
            }
         }
      }

      public bool IsSystemTemplateEditable     // True if any checkable nodes in the current directory have their toggle check enabled
      {
         get { return _isSystemTemplateEditable; }
         private set
         {
            if (value != _isSystemTemplateEditable)
            {
               _isSystemTemplateEditable = value;
               OnPropertyChanged (nameof (IsSystemTemplateEditable));
            }
         }
      }
      public bool IsAllCheckedAvailable      // True when the toggle check controls of the nodes are enabled
      {
         get { return _isAllCheckedAvailable; }
         set
         {
            if (value != _isAllCheckedAvailable)
            {
               _isAllCheckedAvailable = value;
               // The notification is raised before the toggles are changed, so listeners see the
               // new value before any checks are cleared.
               OnPropertyChanged (nameof (IsAllCheckedAvailable));

               // Call the method that actually enables/disables toggle check buttons
               EnableDisableAllCheckControls (_isAllCheckedAvailable);
            }
         }
      }

      public FileSystemNodeViewModel CurrentHighlightedNode       //used by UI to determine target for single node highlighting, etc.
      {
         get
         {
            // This is recomputed from the selection list on every read. A null list yields null.
            return GetCurrentHighlightedNodes ().FirstOrDefault ();
         }
      }

      public IList<object> CurrentHighlightedNodeList       //updated from file browser UI when selection changes; calls SendHighlightedNodesChangedEvent
      {
         get { return _currentHighlightedNodeList; }
         set
         {
            _currentHighlightedNodeList = value;
            List<FileSystemNodeViewModel> highlightedNodes = GetCurrentHighlightedNodes ();
            // The first highlighted node is cached here so ApplySortingAndFiltering can restore
            // scrolling after the contents change.
            currentHighlightedNode = highlightedNodes.FirstOrDefault ();
            SendHighlightedNodesChangedEvent (highlightedNodes);
         }
      }

      public FileSystemNodeViewModel CurrentScrollViewNode     // references node that browser pane will attempt to scroll into view; then reset to null
      {
         get { return _currentScrollViewNode; }
         set
         {
            _currentScrollViewNode = value;
            OnPropertyChanged (nameof (CurrentScrollViewNode));
         }
      }

      public IEnumerable<CheckableFileSystemNodeViewModel> CurrentCheckedItems
      {
         get       // matching nodes in the main contents collection that are also currently checked (but not considering what is HighlightedByUser)
         {
            return CurrentCheckableItems.Where (x => x.IsChecked);
         }
      }

      public IEnumerable<CheckableFileSystemNodeViewModel> CurrentCheckableItems
      {
         get { return CurrentDirContents.OfType<CheckableFileSystemNodeViewModel> (); }
      }

      public RenameValidationRule RenameValidation
      {
         get { return _renameValidation; }
         private set { _renameValidation = value; }
      }

      public NewFolderValidationRule NewFolderValidation
      {
         get { return _newFolderValidation; }
         private set { _newFolderValidation = value; }
      }

      public List<ValidationRule> RenameValidationRulesList
      {
         get { return _renameValidationRulesList; }
         private set { _renameValidationRulesList = value; }
      }

      public List<ValidationRule> NewFoldeValidationRulesList
      {
         get { return _newFoldeValidationRulesList; }
         private set { _newFoldeValidationRulesList = value; }
      }

      public void SetPathNameValidationRules (RenameValidationRule renameRule, NewFolderValidationRule newDirRule)
      {
         // A null argument falls back to a default rule. Each call builds new rule lists, so
         // bindings must read the list properties again to pick up the new rules.
         RenameValidation = renameRule ?? new RenameValidationRule ();
         RenameValidationRulesList = new List<ValidationRule> { RenameValidation };

         NewFolderValidation = newDirRule ?? new NewFolderValidationRule ();
         NewFoldeValidationRulesList = new List<ValidationRule> { NewFolderValidation };
      }

      public void SetExtraInvalidChars (string myExtraChars)
      {
         // Rename and new-folder validation always share the same extra invalid characters.
         RenameValidation.ExtraInvalidChars = NewFolderValidation.ExtraInvalidChars = myExtraChars;
      }

      public void SetNodeFilter (IFileSystemTreeNodeFilter filter)
      {
         // Unsubscribe from existing filter perparameter changed events, if any
         if (NodeFilter != null)
         {
            // The old filter is unsubscribed before it is replaced. Otherwise a discarded filter
            // could still trigger re-filtering of this pane.
            NodeFilter.FilterParametersChanged -= NodeFilter_FilterParamsChanged;

            // and then clear it
            NodeFilter = null;
         }

         if (filter != null)
         {
            NodeFilter = filter;

            // Subscribe to filter perparameter changed events from NodeFilter, so that Filtered/Unfiltered can be applied/cleared
            NodeFilter.FilterParametersChanged += NodeFilter_FilterParamsChanged;
         }
      }

      public void SetNodeSorter (IFileSystemTreeNodeSorter sorter)
      {
         // Unsubscribe from existing sorter perparameter changed events, if any
         if (NodeSorter != null)
         {
            // The old sorter is unsubscribed for the same reason. Passing null leaves the pane
            // unsorted, and contents are then shown in the filtered order.
            NodeSorter.SorterParametersChanged -= NodeSorter_SortingParamsChanged;

            // and then clear it
            NodeSorter = null;
         }

         if (sorter != null)
         {
            NodeSorter = sorter;

            // Subscribe to sorter perparameter changed events from NodeSorter, so that sorting can be reapplied
            NodeSorter.SorterParametersChanged += NodeSorter_SortingParamsChanged;
         }
      }

      public void SetDiskBrowserEnabled (bool enabled)
      {
         DiskBrowser.InputEnabled = enabled;
      }

      // Update current directory is not database sensitive - we will related all properties back to CurrentUnfilteredDirContents,
      // listw we got from the browser pane.
      public void Update (FileSystemNodeViewModel newDirNode, List<FileSystemNodeViewModel> dirNodeContents)
      {
         // The directory node is set before the contents. Its setter gives both validation rules
         // their ParentDirectory, and the contents setter then gives them ParentDirContents, so
         // name checks always run against the new directory.
         CurrentDirectoryNode = newDirNode;
         CurrentUnfilteredDirContents = dirNodeContents;

         // All nodes in the current directory should have a reference to the shared DoubleClickCommand view model that handles changing directories
         CurrentUnfilteredDirContents.ToList ().ForEach (SetNodeDoubleClickCommand);

         // And we should determine if the current directory is the browse limit path, and if so disable the 'GoToParentDirectory' button
         GoToParentDir.Enabled = (newDirNode.Path != newDirNode.BrowseLimitPath);

         // Now sort and as needed filter this new set of directory contents into the browser's current directory area
         ApplySortingAndFiltering (CurrentUnfilteredDirContents);

         // Finally, update the 'new folder' text box to have the next available default directory name of the form "NewFolderX"
         NewDirectoryName = DisplayConversion.GetNextUniqueFolderName (CurrentUnfilteredDirContents);
      }

      // Version of Update for update current directory for CheckableFileSystemNodeViewModels list, used on database-sensitive pages like Post & Validate
      public void Update (CheckableFileSystemNodeViewModel newDirNode, List<CheckableFileSystemNodeViewModel> dirNodeContents)
      {
         // The checkable list is copied into a new base-typed list before the shared Update runs.
         // The check status is then recomputed, because the new contents may change which items
         // are checked.
         Update (newDirNode, dirNodeContents.Cast<FileSystemNodeViewModel> ().ToList ());

         // Enabling/Disabling Post/Validate buttons depends on the checked status of the selected files, which may have been affected by this update
         CallCheckStatusChanged ();
      }

      private void ApplySortingAndFiltering (IEnumerable<FileSystemNodeViewModel> nodes)
      {
         // Determine if the list of nodes includes any system templates
         IsSystemTemplateActive = nodes.Any (x => x.Metadata.IsSystemTemplate);

         // Determine if the list of nodes includes any Checkable nodes that are eligible to be checked
         IsSystemTemplateEditable = nodes.Any (y => y is CheckableFileSystemNodeViewModel checkable && checkable.ToggleCheckEnabled);

         // Filter and sort the nodes as any rules are in place
         List<FileSystemNodeViewModel> nodeList = CallHighlightedNodeWithDefaultSorting (nodes);

         // Loop through all the Checkable nodes and adjust the node's common options
         nodeList.OfType<CheckableFileSystemNodeViewModel> ().ForEach (z =>
         {
            // First, make sure that all nodes have this particular ICommand assigned
            z.ToggleCheckCommand = ToggleItemCheckStatusCommand;

            // Newly listed nodes take the pane's current check availability, so a directory change
            // keeps toggles enabled or disabled as they were.
            z.ToggleCheckEnabled = IsAllCheckedAvailable;
         });

         // The highlighted node is captured before the collection is replaced. The fallback below
         // can then still find the node that was highlighted in the old contents.
         FileSystemNodeViewModel highlightedNode = currentHighlightedNode;

         // If we have new content, replace the old directory contents with a new set of items
         if (!CurrentDirContents.SequenceEqual (nodeList))
         {
            CurrentDirContents.ClearAndAddRange (nodeList);

            // Scroll to the highlighted node, or else to the node with the path of the last highlighted node
            FileSystemNodeViewModel scrollNode = CurrentDirContents.FirstOrDefault (x => x.IsHighlighted);
            // If nothing is highlighted now and nothing was highlighted before, scrollNode stays
            // null and no scroll is requested.
            if (scrollNode == null && highlightedNode != null)
            {
               // A new listing may hold new node objects for the same entries, so the fallback
               // matches on Path rather than on reference.
               scrollNode = CurrentDirContents.FirstOrDefault (x => x.Path.Equals (highlightedNode.Path));
            }
            CurrentScrollViewNode = scrollNode;
         }
      }

      // For events received from the current node filter
      private void NodeFilter_FilterParamsChanged (object sender = null, EventArgs e = null)
      {
         // Recalculation of filtered contents for current directory setup
         if (CurrentUnfilteredDirContents != null)
         {
            ApplySortingAndFiltering (CurrentUnfilteredDirContents);
         }
      }

      // For events received from the current node sorter
      private void NodeSorter_SortingParamsChanged (object sender = null, EventArgs e = null)
      {
         // Recalculation of sorted contents for current directory setup
         if (CurrentUnfilteredDirContents != null)
         {
            ApplySortingAndFiltering (CurrentUnfilteredDirContents);
         }
      }

      // Local method to respond to the current directory view model changing, by setting (enabled/disabled) all the toggle check buttons
      private void EnableDisableAllCheckControls (bool enable)
      {
         foreach (CheckableFileSystemNodeViewModel node in CurrentCheckableItems)
         {
            node.ToggleCheckEnabled = enable;
            // Disabling the toggles also clears every check. No item stays checked while the user
            // can no longer uncheck it.
            if (!enable)
            {
               // Most of the time these are clicked and then the command is run, but they could be toggled on and then disabled with no site effect,
               // so lets always at least uncheck everything if we're at all disabling all check control toggles
               node.IsChecked = false;
            }
         }

         // This should uncheck the all-checked box if we are disabling the toggle check controls & also send the Post/Validate check notification
         CallCheckStatusChanged ();
      }

      // Local method to notify subscribers that the checked state of this pane's File-Select changed, which updates Post/Validate button enabled/disabled status
      private void CallCheckStatusChanged ()
      {
         // Any() is required because All() on an empty sequence is true. Without it, an empty
         // directory or one with no checkable items would show the check-all box as checked.
         AllChecked = CurrentCheckableItems.Any () && CurrentCheckableItems.All (i => i.IsChecked == true);

         // Make sure validation objects know which node to check against by updating it
         RenameValidation.CurrentCheckedNode = CurrentCheckedItems.FirstOrDefault ();

         // And always send the event from here
         BrowserCheckedNodesChanged?.Invoke (PaneType, CurrentCheckedItems);
      }

      // Local method to send an event to tell subscribers that the highlighted nodes in this file browser view model have changed
      private void SendHighlightedNodesChangedEvent (List<FileSystemNodeViewModel> highlightedNodes)
      {
         // Exceptions from the trace calls or from subscribers are logged at Error level and not
         // rethrown. The selection setter that calls this method never fails because of a
         // subscriber.
         try
         {
            // Building the node list string is skipped unless Information tracing is enabled. The
            // source is created at Warning level, so by default it is skipped.
            if (_traceSource.Switch.ShouldTrace (System.Diagnostics.TraceEventType.Information))
            {
               // Trace out the raising of the highlighted node event along with a list of node names
               _traceSource.TraceEvent (System.Diagnostics.TraceEventType.Information, 0, $"CallHighlightedNodesChanged: node count={highlightedNodes?.Count.ToString () ?? "null"}");
               _traceSource.TraceEvent (System.Diagnostics.TraceEventType.Information, 0, $"CallHighlightedNodesChanged: nodes=[{highlightedNodes?.AsString () ?? "null"}]");
            }
            BrowserHighlightNodesChanged?.Invoke (PaneType, highlightedNodes);
         }
         catch (Exception ex)
         {
            _traceSource.TraceEvent (System.Diagnostics.TraceEventType.Error, 0, $"CallHighlightedNodesChanged threw {ex}");
         }
      }

      private List<FileSystemNodeViewModel> GetCurrentHighlightedNodes ()
      {
         if (_currentHighlightedNodeList != null)
         {
            return _currentHighlightedNodeList.OfType<FileSystemNodeViewModel> ().ToList ();
         }
         return new List<FileSystemNodeViewModel> ();
      }

      public ICommand ToggleItemCheckStatusCommand
      {
         get { return _toggleItemCheckStatusCommand; }
         private set { _toggleItemCheckStatusCommand = value; }
      }

      public ICommand GoToSubDirDirCommand
      {
         get { return _goToSubDirDirCommand; }
         private set { _goToSubDirDirCommand = value; }
      }

      public ICommand GoToRootDirCommand
      {
         get { return _goToRootDirCommand; }
         private set { _goToRootDirCommand = value; }
      }

      public ICommand ToggleCheckAllNodesCommand
      {
         get { return _toggleCheckAllNodesCommand; }
         private set { _toggleCheckAllNodesCommand = value; }
      }

      public ICommand SortNodesCommand
      {
         get { return _sortNodesCommand; }
         private set { _sortNodesCommand = value; }
      }

      // Very simple command implementation that just notifies the browser that the directory path has changed, and supplies the new directory path
      private void SetBrowserNewDirectory (object dirPath)
      {
         FileSystemNodeViewModel fsNode = dirPath as FileSystemNodeViewModel;

         // Only directory nodes trigger navigation. Double-clicking a file, or passing null, does
         // nothing.
         if (fsNode != null && fsNode.IsDir)
         {
            // Raise event if there are subscribers
            ChangeToSubDirHandler?.Invoke (PaneType, fsNode.Path);
         }
      }

      private void SetBrowserRootDirectory (object unused)
      {
         // Navigation goes to the RootPath of the displayed directory node. Handlers receive the
         // pane type so they can tell panes apart.
         if (_currentDirectoryNode != null)
         {
            // We treat the root path property of CurrentDirectoryNode as the root directory, and attempt to navigate to it
            ChangeToSubDirHandler?.Invoke (PaneType, _currentDirectoryNode.RootPath);
         }
      }

      // Toggle all node check boxes to match whatever the current global "CheckAll" state is set to
      private void ToggleAllCheckboxes (object dummy)
      {
         // The flag is flipped first and the new value pushed to every node. "Check all" therefore
         // unchecks everything when all items were already checked.
         AllChecked = !AllChecked;
         SetAllCheckBoxes (AllChecked);
      }

      // Simple command to toggle the checked state of the clicked node
      private void ChangeItemHighlighting (object fsNode)
      {
         CheckableFileSystemNodeViewModel node = GetBoundCheckableFSNode (fsNode);
         if (node != null)
         {
            // Toggle the IsChecked var on the clicked node
            bool nodeIsChecked = node.IsChecked;
            node.IsChecked = !nodeIsChecked;

            // Update the 'state' that the various things in our UI care about, such as checking if the global 'select all' needs to change
            CallCheckStatusChanged ();
         }
      }

      // Set all check boxes to whatever state has been passed in
      private void SetAllCheckBoxes (bool isChecked)
      {
         foreach (CheckableFileSystemNodeViewModel node in CurrentCheckableItems)
         {
            // Always set node
            node.IsChecked = isChecked;
         }

         // Force an update to whatever buttons may need to be changed when all-checked checkbox is toggled
         CallCheckStatusChanged ();
      }

      // Let user click the text for any File to select it and apply sorting in the direction desired by user
      // NOTE: WPF GridView doesn't support click-to-sort on non-string types, so we're running our own sort command
      private void ApplyUserSorting (object param)
      {
         // Get all the data we need for this sort...which file system node user clicked (from binding), and which column user clicked 
         string paramValue = param.ToString ();
         // The column name must parse as a FileBrowserSortParameters value and also be listed by
         // the current sorter. A name that fails either check is ignored. Sorting is not applied
         // here directly: the sorter raises SorterParametersChanged, and the handler re-sorts the
         // unfiltered contents.
         if (paramValue.TryGetEnumValue (out FileBrowserSortParameters selectedFileSortOption) &&
            NodeSorter.ValidValueNames.Contains (paramValue))
         {
            NodeSorter.ApplySorting (selectedFileSortOption);
         }
      }

      private FileSystemNodeViewModel _currentDirectoryNode;
      private readonly RangeEnabledObservableCollection<FileSystemNodeViewModel> _currentDirContents = new RangeEnabledObservableCollection<FileSystemNodeViewModel> ();
      private IEnumerable<FileSystemNodeViewModel> _currentUnfilteredDirContents;

      private string newDirName;
      private bool _allChecked;
      private bool _isSystemTemplateActive;
      private bool _isSystemTemplateEditable;
      private bool _isAllCheckedAvailable;

      private FileSystemNodeViewModel _currentScrollViewNode;
      private FileSystemNodeViewModel currentHighlightedNode;
      private IList<object> _currentHighlightedNodeList;

      private RenameValidationRule _renameValidation;
      private NewFolderValidationRule _newFolderValidation;
      private List<ValidationRule> _renameValidationRulesList;
      private List<ValidationRule> _newFoldeValidationRulesList;

      private ICommand _toggleItemCheckStatusCommand;
      private ICommand _goToSubDirDirCommand;
      private ICommand _goToRootDirCommand;
      private ICommand _toggleCheckAllNodesCommand;
      private ICommand _sortNodesCommand;


      // Local method for setting simple ICommand style callbacks - needed for new-style AttachedCommandBehavior RoutedEventHandlers (which have no event args)
      private void SetupCommands ()
      {
         ToggleItemCheckStatusCommand = new SimpleCommand { ExecuteDelegate = ChangeItemHighlighting };
         GoToRootDirCommand = new SimpleCommand { ExecuteDelegate = SetBrowserRootDirectory };
         GoToSubDirDirCommand = new SimpleCommand { ExecuteDelegate = SetBrowserNewDirectory };
         ToggleCheckAllNodesCommand = new SimpleCommand { ExecuteDelegate = ToggleAllCheckboxes };
         SortNodesCommand = new SimpleCommand { ExecuteDelegate = ApplyUserSorting };
      }

      private void SetNodeDoubleClickCommand (FileSystemNodeViewModel node)
      {
         node.DoubleClickCommand = GoToSubDirDirCommand;
      }

      // Get checkable fsn associated with dm binding, and check it's a checkable node
      private CheckableFileSystemNodeViewModel GetBoundCheckableFSNode (object fsNode)
      {
         // A non-checkable argument throws. A checkable node that is not in the current contents
         // returns null, and the caller then does nothing.
         if (fsNode is CheckableFileSystemNodeViewModel node)
         {
            return _currentDirContents.OfType<CheckableFileSystemNodeViewModel> ().FirstOrDefault (x => x == node);
         }
         else
         {
            throw new InvalidCastException ("Bad node object during ICommand");
         }
      }

      private List<FileSystemNodeViewModel> CallHighlightedNodeWithDefaultSorting (IEnumerable<FileSystemNodeViewModel> selectedNodes)
      {
         // Filtering runs before sorting, so the sorter only orders the nodes that survive the
         // filter.
         if (NodeFilter != null)           // Filter out nodes if any sort of filtering rule is in place
         {
            selectedNodes = NodeFilter.GetFilteredNodes (selectedNodes);
         }

         if (NodeSorter != null)           // Sort the nodes if a sorting rule has been applied to this browser
         {
            selectedNodes = NodeSorter.GetSortedNodes (selectedNodes);
         }

         // The pipeline is materialized once, so a lazy filter or sort is not re-evaluated each
         // time the result is enumerated.
         List<FileSystemNodeViewModel> selectedNodeList = new List<FileSystemNodeViewModel> (selectedNodes);

         return selectedNodeList;
      }

   }
}
