using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
    /// <summary>
    /// A root item for the tree control items organized from a collection of control groups.
    /// </summary>
    internal class XmlFileTree : FileStream
    {
        #region Enums
        ///<summary>
        ///Options for disaggregating the item.
        ///</summary>
        private enum PartitionType { Default, ByName, ByRegularity, ByRegular, ByIndex }
        #endregion

        #region Public Properties
        ///<summary>
        ///Gets the control group ids
        ///</summary>
        public List<ControlGroupId> ControlGroupIds { get; private set; }

        ///<summary>
        ///Gets the name.
        ///</summary>
        public string Name { get; private set; }

        ///<summary>
        ///Gets the regularity.
        ///</summary>
        public HashSet<AssignerRegularity> Regularities { get; private set; }

        ///<summary>
        ///Gets the regular.
        ///</summary>
        public HashSet<int> Regulars { get; private set; }

        ///<summary>
        ///Gets the indices.
        ///</summary>
        public HashSet<int> Indices { get; private set; }
        #endregion

        #region Private Fields
        ///<summary>
        ///The unfold point.
        ///</summary>
        private PartitionType UnfoldPoint;
        #endregion

        #region Constructors
        ///<summary>
        ///Constructs the item.
        ///</summary>
        public XmlFileTree(int guid, IEnumerable<ControlGroupId> controlGroupIds) : base(guid)
        {
            // All summary sets and the unfold point are derived once here, so later edits to the
            // source sequence do not change this node.
            Initialize(controlGroupIds);
        }
        #endregion

        #region Public Methods
        ///<summary>
        ///Parses the children and returns the child data.
        ///</summary>
        public override GtNodeChildData OpenAction()
        {
            ParseChildren();
            return base.OpenAction();
        }

        ///<summary>
        ///Creates the simple node data.
        ///</summary>
        public override GroupTreeNodeData InsertPage()
        {
            return new GtContGroupsSimpleNodeData(Guid, Name, Regularities, Regulars, Indices);
        }
        #endregion

        #region Private Methods
        ///<summary>
        ///Initializes the item from the control group ids.
        ///</summary>
        ///<param name="controlGroupIds">The control group ids.</param>
        private void Initialize(IEnumerable<ControlGroupId> controlGroupIds)
        {
            // Copied to a list so the sequence is enumerated once and the many All and Select
            // passes below see the same items.
            ControlGroupIds = controlGroupIds.ToList();
            UnfoldPoint = PartitionType.Default;

            // An empty set leaves Regularities, Regulars and Indices null and the unfold point at
            // Default, so opening this node adds no children.
            if (ControlGroupIds.Count == 0)
            {
                Name = "*none*";
                return;
            }

            ControlGroupId firstControlGroupId = ControlGroupIds.First();

            if (ControlGroupIds.All(currentControlGroupId => currentControlGroupId.Name == firstControlGroupId.Name))
                Name = firstControlGroupId.Name;
            else
            {
                Name = "*multiple*";
                // The first property that differs decides the split, in the order name,
                // regularity, regular, index; later checks only fill their sets.
                UnfoldPoint = PartitionType.ByName;
            }

            if (ControlGroupIds.All(currentControlGroupId => currentControlGroupId.Regularity == firstControlGroupId.Regularity))
                Regularities = new HashSet<AssignerRegularity>() { firstControlGroupId.Regularity };
            else
            {
                // Holds every distinct regularity, e.g. ids with regularities A, B, A give the set
                // {A, B}.
                Regularities = new HashSet<AssignerRegularity>(ControlGroupIds.Select(ControlGroupId => ControlGroupId.Regularity));
                if (UnfoldPoint == PartitionType.Default)
                    UnfoldPoint = PartitionType.ByRegularity;
            }

            // Compares each id's Regular against the first id; when all match, the set holds that
            // one value.
            if (ControlGroupIds.All(currentSearchBoundary => currentSearchBoundary.Regular == firstControlGroupId.Regular))
                Regulars = new HashSet<int>() { firstControlGroupId.Regular };
            else
            {
                Regulars = new HashSet<int>(ControlGroupIds.Select(ControlGroupId => ControlGroupId.Regular));
                if (UnfoldPoint == PartitionType.Default)
                    UnfoldPoint = PartitionType.ByRegular;
            }

            if (ControlGroupIds.All(currentControlGroupId => currentControlGroupId.Index == firstControlGroupId.Index))
            {
                Indices = new HashSet<int>() { firstControlGroupId.Index };
                // Returns early only to skip the else branch; nothing follows, so this changes no
                // result.
                return;
            }
            else
            {
                Indices = new HashSet<int>(ControlGroupIds.Select(ControlGroupId => ControlGroupId.Index));
                if (UnfoldPoint == PartitionType.Default)
                    UnfoldPoint = PartitionType.ByIndex;
            }
        }

        ///<summary>
        ///Parses the children.
        ///</summary>

        private void ParseChildren()
        {
            if (HaveParsedChildren) return;

            // A Default unfold point matches no case, so the node is marked parsed with no
            // children.
            switch (UnfoldPoint)
            {
                case PartitionType.ByName:

                    Children.Clear();

                    // Get a list of the names. 
                    List<string> names = new HashSet<string>(ControlGroupIds.Select(groupId => groupId.Name)).ToList();
                    // Sorting gives children a stable, alphabetical order, since HashSet order is
                    // not defined.
                    names.Sort();

                    // Group the control group ids by name
                    IEnumerable<IEnumerable<ControlGroupId>> namesSeparated = names.Select(FindByName);

                    // Add the grouped control groups as child items 
                    foreach (List<ControlGroupId> groupGroupIds in namesSeparated)
                    {
                        // Add a group item if the group size is one, add an XmlFileTree for groups sizes greater than one.
                        if (groupGroupIds.Count == 1) Children.Add(new NetworkQueue(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds.First()));
                        else Children.Add(new XmlFileTree(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds));
                    }
                    break;

                case PartitionType.ByRegularity:

                    Children.Clear();

                    // Get a list of the Regularities. 
                    var versions = new HashSet<AssignerRegularity>(ControlGroupIds.Select(groupId => groupId.Regularity)).ToList();
                    // Sorting relies on AssignerRegularity being comparable; an enum sorts by its
                    // underlying value.
                    versions.Sort();

                    // Group the control group ids by regularity
                    IEnumerable<IEnumerable<ControlGroupId>> versionsSeparated = versions.Select(FindByRegularity);

                    // Add the grouped control groups as child items 
                    foreach (List<ControlGroupId> groupGroupIds in versionsSeparated)
                    {
                        // Add a group item if the group size is one, add an XmlFileTree for groups sizes greater than one. 
                        if (groupGroupIds.Count == 1)
                            Children.Add(new NetworkQueue(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds.First()));
                        else
                            Children.Add(new XmlFileTree(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds));
                    }
                    break;

                case PartitionType.ByRegular:

                    Children.Clear();

                    // Get a list of the Regulars. 
                    var Regulars = new HashSet<int>(ControlGroupIds.Select(groupId => groupId.Regular)).ToList();
                    // Regulars sort ascending, e.g. 3, 1, 3 gives children for 1 then 3.
                    Regulars.Sort(); 

                    // Group the control group ids by regular
                    IEnumerable<IEnumerable<ControlGroupId>> RegularsSeparated = Regulars.Select(FindByRegular);

                    // Add the grouped control groups as child items 
                    foreach (List<ControlGroupId> groupGroupIds in RegularsSeparated)
                    {
                        // Add a group item if the group size is one, add an XmlFileTree for groups sizes greater than one. 
                        if (groupGroupIds.Count == 1) 
                            Children.Add(new NetworkQueue(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds.First()));
                        else
                            Children.Add(new XmlFileTree(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds));
                    }
                    break;

                // Index is the last property checked, so name, regularity and regular all match
                // here and each index gets its own group node.
                case PartitionType.ByIndex:

                    Children.Clear();

                    // Group the control group ids by Index
                    var indexesSeparated = new SortedList<int, ControlGroupId>(ControlGroupIds.Count);

                    // SortedList.Add throws on a duplicate key, so two ids with the same index
                    // would fail here.
                    foreach (var groupId in ControlGroupIds)
                        indexesSeparated.Add(groupId.Index, groupId);

                    // Add the grouped control groups as child items 
                    foreach (var groupGroupIds in indexesSeparated)
                        Children.Add(new NetworkQueue(Singleton<GroupDebugger>.Instance.ProcessTemplate(), groupGroupIds.Value));
                    break;
            }
            // Set even for Default, so a node with nothing to split is not checked again.
            HaveParsedChildren = true;
        }

        ///<summary>
        ///Finds the control group ids with the given name.
        ///</summary>
        ///<param name="name">The name.</param>
        ///<returns>The requested list.</returns>
        private List<ControlGroupId> FindByName(string name)
        {
          // Groups by ordinal string equality, so names differing only in case land in separate
          // children.
          return ControlGroupIds.Where(groupId => groupId.Name == name).ToList();
        }

        ///<summary>
        ///Finds the control group ids with the given regularity.
        ///</summary>
        ///<param name="regularity">The regularity.</param>
        ///<returns>The requested list.</returns>
        private List<ControlGroupId> FindByRegularity(AssignerRegularity regularity)
        {
            return ControlGroupIds.Where(groupId => groupId.Regularity == regularity).ToList();
        }

        ///<summary>
        ///Finds the control group ids with the given regular.
        ///</summary>
        ///<param name="regular">The regular.</param>
        ///<returns>The requested list.</returns>
        private List<ControlGroupId> FindByRegular(int regular)
        {
            return ControlGroupIds.Where(groupId => groupId.Regular == regular).ToList();
        }
        #endregion
    }
}
