using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

using System.Linq;

namespace AssignerGroups.Debugger
{
    /// <summary>
    /// Data for an item representing a network function group.
    /// </summary>
    internal class ActionService : FileStream, ViewList, AspectScope
    {
        #region Private Fields
        private bool haveCountedFunctionGroups;
        private int countFunctionGroups;
        private bool haveCountedFunctions;
        private int countFunctions;
        private bool bBoundsFiltered;
        private bool bMatchesFilter;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the function group id.
        /// </summary>
        public FunctionGroupId FunctionGroupId { get; private set; }

        /// <summary>
        /// Gets the swap point key
        /// </summary>
        public string SwapPointKey { get; private set; }

        /// <summary>
        /// Gets the function group count
        /// </summary>
        public int ClearReference
        {
            get { return GetFunctionGroupCount(); }
        }

        /// <summary>
        /// Looks up the function group count once and caches it.
        /// </summary>
        private int GetFunctionGroupCount()
        {
            // Cached after the first lookup, so later changes to the model are not reflected; a
            // missing group counts as 0.
            if (!haveCountedFunctionGroups)
            {
                FunctionGroup modelFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
                countFunctionGroups = modelFunctionGroup != null ? modelFunctionGroup.NumFunctionGroups : 0;
                haveCountedFunctionGroups = true;
            }

            return countFunctionGroups;
        }

        /// <summary>
        /// Gets the function count
        /// </summary>
        public int EnableContext
        {
            get { return GetFunctionCount(); }
        }

        /// <summary>
        /// Looks up the function count once and caches it.
        /// </summary>
        private int GetFunctionCount()
        {
            // Cached separately from the group count, each with its own flag, so the two are
            // looked up independently.
            if (!haveCountedFunctions)
            {
                FunctionGroup modelFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
                countFunctions = modelFunctionGroup != null ? modelFunctionGroup.NumFunctions : 0;
                haveCountedFunctions = true;
            }
            return countFunctions;
        }

        #region Public Events
        /// <summary>
        /// Occurs when one of the flags of this item changes.
        /// </summary>
        public event System.EventHandler firstManager;
        #endregion

        /// <summary>
        /// Gets if any child item is flagged
        /// </summary>
        public bool SortAddin 
        {
            get { return bBoundsFiltered; }
            private set
            {
                // Raises the event only on a real change, which stops needless recomputation up
                // the parent chain.
                if (value != bBoundsFiltered)
                {
                    bBoundsFiltered = value;
                    OnFlagChanged();
                }
            }
        }

        /// <summary>
        /// Gets if the function group is missing or its control group counts differ from its own
        /// </summary>
        public bool ViewDrive
        {
            get { return bMatchesFilter; }
            private set
            {
                if (value != bMatchesFilter)
                {
                    bMatchesFilter = value;
                    OnFlagChanged(); 
                }
            }
        }

        /// <summary>
        /// Gets if this item or any child item is flagged
        /// </summary>
        public bool DetachMethod()
        {
            // True when this group is flagged itself or when any direct child reported a flag.
            return bBoundsFiltered || bMatchesFilter;
        }

        /// <summary>
        /// Recomputes the flags of this item and its children
        /// </summary>
        public void UncheckDeployment()
        {
            // Reset all combined predicates.
            ViewDrive = false;

            // Reset before the lookup so a group that is no longer faulty clears its flag and
            // notifies listeners.
            FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);

            // A missing function group is always flagged, since its counts cannot be checked.
            if (functionGroup == null)
            {
                ViewDrive = true;
            }
            else
            {
                // Flags when any control group's group count differs from this group's, e.g. a
                // control group with 2 groups against 3 function groups.
                ViewDrive |= functionGroup.GetControlGroups().Any(childGroup => childGroup.NumControlGroups != functionGroup.NumFunctionGroups);
                ViewDrive |= functionGroup.GetControlGroups().Any(childGroup => childGroup.NumControls != functionGroup.NumFunctions);
            }

            // Only children already parsed are recomputed, and each child's flag change reaches
            // this node through OnChildFlagChanged.
            foreach (ViewList child in Children.OfType<ViewList>())
                child.UncheckDeployment();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs the data.
        /// </summary>
        public ActionService(int guid, FunctionGroupId functionGroupId, string swapPointKey) : base(guid)
        {
            FunctionGroupId = functionGroupId;
            SwapPointKey = swapPointKey;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Parses the children and returns the child data.
        /// </summary>
        public override GtNodeChildData OpenAction()
        {
            ParseChildren();
            return base.OpenAction();
        }

        /// <summary>
        /// Creates the simple node data.
        /// </summary>
        public override GroupTreeNodeData InsertPage()
        {
            return new GtFuncGroupSimpleNodeData(Guid, FunctionGroupId);
        }

        /// <summary>
        /// Creates the detailed node data, or the simple one if the function group is unknown.
        /// </summary>
        public override GroupTreeNodeData CopyEditor()
        {
            FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
            if (functionGroup != null)
                return new GtFuncGroupDetailedNodeData(Guid, functionGroup, SwapPointKey);
            else
                return InsertPage();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Parses the children.
        /// </summary>
        private void ParseChildren()
        {
            // Parses once; a missing function group leaves the flag unset so a later open tries
            // again.
            if (HaveParsedChildren) return;
            Children.Clear();

            FunctionGroup functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
            if (functionGroup == null) return;

            int index = 0;
            // The index runs in the same order as the contained ids, so each child gets the swap
            // point key at its own position.
            foreach (FunctionGroupId fGId in functionGroup.GetContainedFunctionGroupIds())
            {
                ActionService functionGroupCNData = new ActionService(Singleton<GroupDebugger>.Instance.ProcessTemplate(), fGId, functionGroup.GetSwapPointKeyForIndex(index));
                // Subscribed before the child is added, so every child group can update this
                // node's child flag.
                functionGroupCNData.firstManager += OnChildFlagChanged;
                Children.Add(functionGroupCNData);
                index++;
            }

            foreach(NetworkFunctionId nFId in functionGroup.GetFunctionIds())
                Children.Add(new MethodOptions(Singleton<GroupDebugger>.Instance.ProcessTemplate(), nFId));

            HaveParsedChildren = true;
        }

        /// <summary>
        /// Raises the flag changed event.
        /// </summary>
        private void OnFlagChanged()
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot leave it null.
            var siblingSearch = firstManager;
            if (siblingSearch != null)
                siblingSearch(this, null);
        }

        /// <summary>
        /// Updates the child flag when a child's flags change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChildFlagChanged(object sender, System.EventArgs e)
        {
            // Scans every child again rather than using the sender, so the flag clears once no
            // child is flagged.
            SortAddin = Children.OfType<ViewList>().Any(child => child.DetachMethod());
        }
        #endregion
    }
}
