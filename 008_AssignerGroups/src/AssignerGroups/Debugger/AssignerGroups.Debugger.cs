/*
 * Builds the nodes of a debugger tree over control groups and function groups, and turns each node
 * into tree data through EnableDatabase and, for function nodes, ResolveForm. Group nodes create
 * their children only when ConnectSolution is called. They look their id up in the GroupManager
 * singleton and wrap each contained id in a new node whose id comes from
 * GroupDebugger.OrderStream, and the HaveParsedChildren flag stops them being rebuilt.
 * ControlGroupListNode summarises a set of control group ids and splits them on the first field
 * where they differ. FunctionGroupNode also flags count mismatches against its control groups and
 * raises an event so the parent re-checks its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
	/// <summary>
	/// Leaf node with no override of ConnectSolution; it only wraps a control id as simple tree
	/// data.
	/// </summary>
	internal class ControlNode : Node
	{
		public ControlNode(int nodeId, NetworkControlId networkControlId) : base(nodeId)
		{
			NetworkControlId = networkControlId;
		}

		public NetworkControlId NetworkControlId
		{
			get { return networkControlId; }
			private set { this.networkControlId = value; }
		}

		public override GroupTreeNodeData EnableDatabase()
		{
			return new GtContSimpleNodeData(Guid, NetworkControlId);
		}

		private NetworkControlId networkControlId;
	}

	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str) { }
	}

	internal class ControlGroupNode : Node
	{
		public ControlGroupNode(int nodeId, ControlGroupId controlGroupId) : base(nodeId)
		{
			ControlGroupId = controlGroupId;
		}

		public ControlGroupId ControlGroupId
		{
			get { return controlGroupId; }
			private set { controlGroupId = value; }
		}

		/// <summary>
		/// Children are built before the base call, so the base implementation runs with Children
		/// already filled.
		/// </summary>
		public override GtNodeChildData ConnectSolution()
		{
			UpdateChildren();
			return base.ConnectSolution();
		}

		public override GroupTreeNodeData EnableDatabase()
		{
			return new GtContGroupSimpleNodeData(Guid, ControlGroupId);
		}

		/// <summary>
		/// Builds children once, contained control groups first and then controls, in the order the
		/// group returns them. If the group is not found, Children is left empty and the flag stays
		/// unset, so the next call tries the lookup again.
		/// </summary>
		private void UpdateChildren()
		{
			if (HaveParsedChildren)
				return;
			Children.Clear();
			var controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(ControlGroupId);
			if (controlGroup == null)
				return;
			foreach (var containedControlGroupId in controlGroup.GetContainedControlGroupIds())
				Children.Add(new ControlGroupNode(Singleton<GroupDebugger>.Instance.OrderStream(), containedControlGroupId));
			foreach (var controlId in controlGroup.GetControlIds())
				Children.Add(new ControlNode(Singleton<GroupDebugger>.Instance.OrderStream(), controlId));
			HaveParsedChildren = true;
		}

		private ControlGroupId controlGroupId;
	}

	/// <summary>
	/// Summary node for a set of control group ids: it shows the shared values, or the set of
	/// differing values, and splits its ids into children on demand.
	/// </summary>
	internal class ControlGroupListNode : Node
	{
		public ControlGroupListNode(int nodeId, IEnumerable<ControlGroupId> controlGroupIds) : base(nodeId)
		{
			Initialize(controlGroupIds);
		}

		public List<ControlGroupId> ControlGroupIds
		{
			get { return controlGroupIds; }
			private set { controlGroupIds = value; }
		}

		public string Name
		{
			get { return name; }
			private set { name = value; }
		}

		public HashSet<AssignerRegularity> Regularities
		{
			get { return regularities; }
			private set { regularities = value; }
		}

		public HashSet<int> Regulars
		{
			get { return regulars; }
			private set { regulars = value; }
		}

		public HashSet<int> Indices
		{
			get { return indices; }
			private set { indices = value; }
		}

		public override GtNodeChildData ConnectSolution()
		{
			UpdateChildren();
			return base.ConnectSolution();
		}

		public override GroupTreeNodeData EnableDatabase()
		{
			return new GtContGroupsSimpleNodeData(Guid, Name, Regularities, Regulars, Indices);
		}

		/// <summary>
		/// Grouping is the first of Name, Regularity, Regular and Index that differs among the ids.
		/// For example, ids (A, r1, 0, 1) and (A, r1, 0, 2) give Name A, Regularities {r1},
		/// Regulars {0}, Indices {1, 2} and Grouping ByIndex.
		/// </summary>
		private void Initialize(IEnumerable<ControlGroupId> ids)
		{
			ControlGroupIds = ids.ToList();
			Grouping = ChildGrouping.None;
			// With no ids, only Name is set. Regularities, Regulars and Indices stay null and
			// Grouping stays None, so EnableDatabase receives nulls and UpdateChildren adds
			// nothing.
			if (ControlGroupIds.Count == 0)
			{
				Name = "*none*";
				return;
			}

			var first = ControlGroupIds.First();
			if (ControlGroupIds.All((ControlGroupId item) => item.Name == first.Name))
			{
				Name = first.Name;
			}
			else
			{
				Name = "*multiple*";
				Grouping = ChildGrouping.ByName;
			}

			if (ControlGroupIds.All((ControlGroupId item) => item.Regularity == first.Regularity))
			{
				Regularities = new HashSet<AssignerRegularity> { first.Regularity };
			}
			else
			{
				Regularities = new HashSet<AssignerRegularity>(ControlGroupIds.Select((ControlGroupId item) => item.Regularity));
				// Grouping is overwritten only while still None, so the earliest differing field
				// decides the split even when later fields differ too.
				if (Grouping == ChildGrouping.None)
					Grouping = ChildGrouping.ByRegularity;
			}

			if (ControlGroupIds.All((ControlGroupId item) => item.Regular == first.Regular))
			{
				Regulars = new HashSet<int> { first.Regular };
			}
			else
			{
				Regulars = new HashSet<int>(ControlGroupIds.Select((ControlGroupId item) => item.Regular));
				if (Grouping == ChildGrouping.None)
					Grouping = ChildGrouping.ByRegular;
			}

			if (ControlGroupIds.All((ControlGroupId item) => item.Index == first.Index))
			{
				Indices = new HashSet<int> { first.Index };
				return;
			}

			Indices = new HashSet<int>(ControlGroupIds.Select((ControlGroupId item) => item.Index));
			if (Grouping == ChildGrouping.None)
				Grouping = ChildGrouping.ByIndex;
		}

		/// <summary>
		/// When all four fields match, Grouping is None, no case runs and the node keeps no
		/// children, but it is still marked as parsed.
		/// </summary>
		private void UpdateChildren()
		{
			if (HaveParsedChildren)
				return;
			var currentGrouping = Grouping;
			switch (currentGrouping)
			{
				case ChildGrouping.ByName:
					Children.Clear();
					// Distinct names are sorted, so child nodes appear in name order with one node
					// per name.
					var names = new HashSet<string>(ControlGroupIds.Select((ControlGroupId item) => item.Name)).ToList();
					names.Sort();
					// A bucket with a single id becomes a plain control group node; larger buckets
					// become a nested ControlGroupListNode, which summarises itself again and splits on the
					// next differing field.
					foreach (var list in names.Select(GetControlGroupIdsByName))
						if (list.Count == 1)
							Children.Add(new ControlGroupNode(Singleton<GroupDebugger>.Instance.OrderStream(),
								list[0]));
						else
							Children.Add(new ControlGroupListNode(Singleton<GroupDebugger>.Instance.OrderStream(), list));

					break;
				case ChildGrouping.ByRegularity:
					Children.Clear();
					var regularityList =
						new HashSet<AssignerRegularity>(ControlGroupIds.Select((ControlGroupId item) => item.Regularity)).
							ToList();
					regularityList.Sort();
					foreach (var list2 in regularityList.Select(GetControlGroupIdsByRegularity))
						if (list2.Count == 1)
							Children.Add(new ControlGroupNode(Singleton<GroupDebugger>.Instance.OrderStream(), list2[0]));
						else
							Children.Add(new ControlGroupListNode(Singleton<GroupDebugger>.Instance.OrderStream(), list2));

					break;
				case ChildGrouping.ByRegular:
					Children.Clear();
					var regularList = new HashSet<int>(ControlGroupIds.Select((ControlGroupId item) => item.Regular)).
						ToList();
					regularList.Sort();
					foreach (var list4 in regularList.Select(GetControlGroupIdsByRegular))
						if (list4.Count == 1)
							Children.Add(new ControlGroupNode(Singleton<GroupDebugger>.Instance.OrderStream(), list4[0]));
						else
							Children.Add(new ControlGroupListNode(Singleton<GroupDebugger>.Instance.OrderStream(), list4));

					break;
				case ChildGrouping.ByIndex:
					{
						Children.Clear();
						// By this point Name, Regularity and Regular all match, so the ids are
						// ordered by Index alone; SortedList.Add throws ArgumentException if two
						// ids share an Index.
						var sortedList = new SortedList<int, ControlGroupId>(ControlGroupIds.Count);
						foreach (var controlGroupId in ControlGroupIds)
							sortedList.Add(controlGroupId.Index, controlGroupId);
						foreach (var keyValuePair in sortedList)
							Children.Add(new ControlGroupNode(Singleton<GroupDebugger>.Instance.OrderStream(),
								keyValuePair.Value));

						break;
					}
			}

			HaveParsedChildren = true;
		}

		private List<ControlGroupId> controlGroupIds;

		private string name;

		private HashSet<AssignerRegularity> regularities;

		private HashSet<int> regulars;

		private HashSet<int> indices;

		private ChildGrouping grouping;

		private ChildGrouping Grouping
		{
			get { return grouping; }
			set { grouping = value; }
		}

		/// <summary>
		/// Helper for the ByName case; keeps the ids in their stored order. The two helpers after
		/// it do the same for Regularity and Regular.
		/// </summary>
		private List<ControlGroupId> GetControlGroupIdsByName(string groupName)
		{
			return
			(from item in ControlGroupIds
			 where item.Name == groupName
			 select item).ToList();
		}

		private List<ControlGroupId> GetControlGroupIdsByRegularity(AssignerRegularity regularity)
		{
			return
			(from item in ControlGroupIds
			 where item.Regularity == regularity
			 select item).ToList();
		}

		private List<ControlGroupId> GetControlGroupIdsByRegular(int regular)
		{
			return
			(from item in ControlGroupIds
			 where item.Regular == regular
			 select item).ToList();
		}

		private enum ChildGrouping
		{
			None,

			ByName,

			ByRegularity,

			ByRegular,

			ByIndex
		}
	}

	/// <summary>
	/// Leaf node for a network function that gives simple data from EnableDatabase and detailed
	/// data from ResolveForm.
	/// </summary>
	internal class FunctionNode : Node
	{
		public FunctionNode(int nodeId, NetworkFunctionId networkFunctionId) : base(nodeId)
		{
			NetworkFunctionId = networkFunctionId;
		}

		public NetworkFunctionId NetworkFunctionId
		{
			get { return networkFunctionId; }
			private set { networkFunctionId = value; }
		}

		public override GroupTreeNodeData EnableDatabase()
		{
			return new GtFuncSimpleNodeData(Guid, NetworkFunctionId);
		}

		public override GroupTreeNodeData ResolveForm()
		{
			return new GtFuncDetailedNodeData(Guid, NetworkFunctionId);
		}

		private NetworkFunctionId networkFunctionId;
	}

	/// <summary>
	/// Node for a function group that lazily lists contained function groups and functions, and
	/// tracks whether it or any child FunctionGroupNode is inconsistent.
	/// </summary>
	internal class FunctionGroupNode : Node, ViewTree, IconSerializer
	{
		public FunctionGroupNode(int nodeId, FunctionGroupId functionGroupId, string swapPointKey) : base(nodeId)
		{
			FunctionGroupId = functionGroupId;
			SwapPointKey = swapPointKey;
		}

		public FunctionGroupId FunctionGroupId
		{
			get { return functionGroupId; }
			private set { functionGroupId = value; }
		}

		public string SwapPointKey
		{
			get { return swapPointKey; }
			private set { swapPointKey = value; }
		}

		public int ResolveStream
		{
			get { return GetNumFunctionGroups(); }
		}

		/// <summary>
		/// The count is read from the manager once and cached. A missing group gives 0, which is
		/// cached as well, so later changes in the manager are not seen by this node.
		/// </summary>
		private int GetNumFunctionGroups()
		{
			if (!numFunctionGroupsRead)
			{
				var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
				numFunctionGroups = functionGroup != null ? functionGroup.NumFunctionGroups : 0;
				numFunctionGroupsRead = true;
			}

			return numFunctionGroups;
		}

		public int HideFunction
		{
			get { return GetNumFunctions(); }
		}

		private int GetNumFunctions()
		{
			if (!numFunctionsRead)
			{
				var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
				numFunctions = functionGroup != null ? functionGroup.NumFunctions : 0;
				numFunctionsRead = true;
			}

			return numFunctions;
		}

		public event EventHandler managerInitialized;

		/// <summary>
		/// Child flag, recomputed by OnChildStateChanged. The setter raises the event only when the
		/// value changes, so repeated equal results do not cascade up the tree.
		/// </summary>
		public bool SaveDomain
		{
			get { return childInconsistent; }
			private set
			{
				if (value != childInconsistent)
				{
					childInconsistent = value;
					OnStateChanged();
				}
			}
		}

		/// <summary>
		/// This node's own flag, set only by RemoveVector.
		/// </summary>
		public bool OpenSolution
		{
			get { return inconsistent; }
			private set
			{
				if (value != inconsistent)
				{
					inconsistent = value;
					OnStateChanged();
				}
			}
		}

		public bool SearchDevice()
		{
			return childInconsistent || inconsistent;
		}

		/// <summary>
		/// Resets the flag, then sets it if the group is missing or any of its control groups has a
		/// different group count or item count. For example, with NumFunctionGroups 2 and
		/// NumFunctions 3, a control group holding 2 groups and 4 controls sets it. The check then
		/// recurses only into children that have already been built.
		/// </summary>
		public void RemoveVector()
		{
			OpenSolution = false;
			var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
			if (functionGroup == null)
			{
				OpenSolution = true;
			}
			else
			{
				OpenSolution |= functionGroup.GetControlGroups().Any((ControlGroup controlGroup) =>
					controlGroup.NumControlGroups != functionGroup.NumFunctionGroups);
				OpenSolution |= functionGroup.GetControlGroups().Any((ControlGroup controlGroup) =>
					controlGroup.NumControls != functionGroup.NumFunctions);
			}

			foreach (var viewTree in Children.OfType<ViewTree>())
				viewTree.RemoveVector();
		}

		private void OnStateChanged()
		{
			// Copies the handler before the null check so an unsubscribe between the check and the
			// call cannot leave it null; the event arguments are passed as null.
			var eventHandler = managerInitialized;
			if (eventHandler != null)
				eventHandler(this, null);
		}

		/// <summary>
		/// Attached to each child FunctionGroupNode. It re-checks all children, so a change here
		/// can raise this node's own event and pass the change on to its parent.
		/// </summary>
		private void OnChildStateChanged(object sender, EventArgs e)
		{
			SaveDomain = Children.OfType<ViewTree>().Any((ViewTree child) => child.SearchDevice());
		}

		public override GtNodeChildData ConnectSolution()
		{
			UpdateChildren();
			return base.ConnectSolution();
		}

		public override GroupTreeNodeData EnableDatabase()
		{
			return new GtFuncGroupSimpleNodeData(Guid, FunctionGroupId);
		}

		/// <summary>
		/// Detailed data needs the live group object, so a missing group falls back to the simple
		/// data.
		/// </summary>
		public override GroupTreeNodeData ResolveForm()
		{
			var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
			return functionGroup != null
				? new GtFuncGroupDetailedNodeData(Guid, functionGroup, SwapPointKey)
				: EnableDatabase();
		}

		private void UpdateChildren()
		{
			if (HaveParsedChildren)
				return;
			Children.Clear();
			var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId);
			if (functionGroup == null)
				return;
			// num is the position among the contained groups and selects the swap point key for
			// that child.
			var num = 0;
			foreach (var containedFunctionGroupId in functionGroup.GetContainedFunctionGroupIds())
			{
				var conditionQueue = new FunctionGroupNode(Singleton<GroupDebugger>.Instance.OrderStream(),
					containedFunctionGroupId, functionGroup.GetSwapPointKeyForIndex(num));
				// The handler is attached before the child is stored, so every child built here
				// reports its state changes to this node.
				conditionQueue.managerInitialized += OnChildStateChanged;
				Children.Add(conditionQueue);
				num++;
			}

			foreach (var networkFunctionId in functionGroup.GetFunctionIds())
				Children.Add(new FunctionNode(Singleton<GroupDebugger>.Instance.OrderStream(),
					networkFunctionId));
			HaveParsedChildren = true;
		}

		private FunctionGroupId functionGroupId;

		private string swapPointKey;

		private bool numFunctionGroupsRead;

		private int numFunctionGroups;

		private bool numFunctionsRead;

		private int numFunctions;

		private bool childInconsistent;

		private bool inconsistent;
	}
}
