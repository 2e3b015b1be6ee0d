using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
	/// <summary>
	/// Tree node for a set of function groups that share everything up to the first field where
	/// they differ. Its children split the set by that field.
	/// </summary>
	internal class FunctionGroupListNode : Node, ViewTree, IconSerializer
	{
		private bool clearReferenceComputed;
		private int clearReference;
		private bool enableContextComputed;
		private int enableContext;
		private bool viewDrive;
		private bool sortAddin;

		public FunctionGroupListNode(int treeEditor, IEnumerable<FunctionGroupId> functionGroupIds) :
			base(treeEditor)
		{
			Allocate(functionGroupIds);
		}

		public List<FunctionGroupId> FunctionGroupIds { get; private set; }
		public string Name { get; private set; }
		public HashSet<AssignerRegularity> Regularities { get; private set; }
		public HashSet<int> Regulars { get; private set; }
		public HashSet<int> Indices { get; private set; }

		public int ResolveStream {
			get {
				if (!clearReferenceComputed) {
					PopulateChildren();

					var childrenAsTreeNodes = Children.OfType<IconSerializer>().ToList();
					if (childrenAsTreeNodes.Count > 0) {
						// The most common ResolveStream among the children wins. Example:
						// children with 3, 3 and 5 give 3. On a tie, the first group to appear is
						// kept, because OrderByDescending is a stable sort.
						clearReference = childrenAsTreeNodes
							.Select(x => x.ResolveStream)
							.GroupBy(c => c, c => c)
							.OrderByDescending(g => g.Count())
							.First().Key;
					} else {
						clearReference = 0;
					}

					// Cached for good once computed, so children added or changed later do not
					// alter the value.
					clearReferenceComputed = true;
				}

				return clearReference;
			}
		}
		public int HideFunction {
			get {
				if (!enableContextComputed) {
					PopulateChildren();

					var childrenAsTreeNodes = Children.OfType<IconSerializer>().ToList();
					if (childrenAsTreeNodes.Count > 0) {
						// Same majority vote as ResolveStream, applied to HideFunction.
						enableContext = childrenAsTreeNodes
							.Select(x => x.HideFunction)
							.GroupBy(c => c, c => c)
							.OrderByDescending(g => g.Count())
							.First().Key;
					} else {
						enableContext = 0;
					}

					enableContextComputed = true;
				}

				return enableContext;
			}
		}

		public event EventHandler managerInitialized;

		public bool ViewDrive {
			get { return viewDrive; }
			set {
				if (value != viewDrive) {
					viewDrive = value;
					OnChanged();
				}
			}
		}

		public bool SortAddin {
			get { return sortAddin; }
			private set {
				if (value != sortAddin) {
					sortAddin = value;
					OnChanged();
				}
			}
		}

		public bool SearchDevice() {
			// True when this node or any of its descendants is flagged.
			return viewDrive || sortAddin;
		}

		public void RemoveVector()
		{
			// Cleared first so that the flag only reflects the children's current values.
			ViewDrive = false;

			PopulateChildren();

			var childrenAsTreeNodes = Children.OfType<IconSerializer>().ToList();
			// With one child or none, nothing can disagree, so the node stays unflagged.
			if (childrenAsTreeNodes.Count > 1)
			{
				var wrappedAs = childrenAsTreeNodes[0].ResolveStream;
				// Set when any child's ResolveStream differs from the first child's. Example:
				// children with 1, 1 and 2 flag this node.
				ViewDrive |= childrenAsTreeNodes.Any(x => x.ResolveStream != wrappedAs);

				var instanceAs = childrenAsTreeNodes[0].HideFunction;
				ViewDrive |= childrenAsTreeNodes.Any(x => x.HideFunction != instanceAs);
			}

			// Recurses so that every descendant recomputes its own flag too.
			foreach (var child in Children.OfType<ViewTree>())
			{
				child.RemoveVector();
			}
		}

		public override GtNodeChildData ConnectSolution()
		{
			// Children are only built on demand, so they must exist before the base type opens the
			// node.
			PopulateChildren();
			return base.ConnectSolution();
		}

		/// <summary>
		/// Returns data about this node, as a group tree node. Used in the Debugger.
		/// </summary>
		public override GroupTreeNodeData EnableDatabase()
		{
			return new GtFuncGroupsSimpleNodeData(Guid, Name, Regularities, Regulars, Indices);
		}

		#region Private stuff
		/// <summary>
		/// Initializes the node.
		/// </summary>
		private void Allocate(IEnumerable<FunctionGroupId> functionGroupIds) {
			FunctionGroupIds = functionGroupIds.ToList();
			// Only the first differing field, in the order name, regularity, regular, index, sets
			// the split. Later fields only record their value sets.
			PopulateAll = PopulateAllFields.None;

			// If there are no functions, the properties are set to indicate it.
			if (FunctionGroupIds.Count == 0)
			{
				// An empty set leaves Regularities, Regulars and Indices null.
				Name = "*none*";
			}
			else // There's at least one function
			{
				// Check if the functions all share the same name
				var first = FunctionGroupIds.First();
				if (FunctionGroupIds.All(g => g.Name == first.Name))
				{
					Name = first.Name;
				}
				else
				{
					Name = "*multiple*";
					// When names differ, Regularities, Regulars and Indices are still filled in
					// for display, but the split stays ByName.
					PopulateAll = PopulateAllFields.ByName;
				}

				// Check if the functions all share the same regularity
				if (FunctionGroupIds.All(g => g.Regularity == first.Regularity))
				{
					Regularities = new HashSet<AssignerRegularity> { first.Regularity };
				}
				else
				{
					Regularities = new HashSet<AssignerRegularity>(FunctionGroupIds.Select(g => g.Regularity));
					if (PopulateAll == PopulateAllFields.None)
					{
						PopulateAll = PopulateAllFields.ByRegularity;
					}
				}

				// Check if the functions all share the same regular
				if (FunctionGroupIds.All(g => g.Regular == first.Regular))
				{
					Regulars = new HashSet<int> { first.Regular };
				}
				else
				{
					Regulars = new HashSet<int>(FunctionGroupIds.Select(g => g.Regular));
					if (PopulateAll == PopulateAllFields.None)
					{
						PopulateAll = PopulateAllFields.ByRegular;
					}
				}

				// Check if the functions all share the same index
				if (FunctionGroupIds.All(g => g.Index == first.Index))
				{
					Indices = new HashSet<int> { first.Index };
				}
				else
				{
					Indices = new HashSet<int>(FunctionGroupIds.Select(g => g.Index));
					if (PopulateAll == PopulateAllFields.None)
					{
						PopulateAll = PopulateAllFields.ByIndex;
					}
				}
			}
		}

		/// <summary>
		/// Populates the children based on the PopulateAll property, if they haven't been created already.
		/// </summary>
		private void PopulateChildren() {
			// Children are rebuilt only while HaveParsedChildren is false. The None case leaves
			// Children untouched.
			if (HaveParsedChildren) return;

			switch (PopulateAll) {
			case PopulateAllFields.ByName:
				Children.Clear();
				var fnameUnordered = new HashSet<string>(FunctionGroupIds.Select(fg => fg.Name));
				var fnames = fnameUnordered.ToList();
				fnames.Sort();

				// Each distinct value becomes one child, in sorted order. A single match gives a
				// leaf, and several give a nested FunctionGroupListNode that splits on the next differing
				// field.
				foreach (var group in fnames.Select(fname => FunctionGroupIds.Where(fg => fg.Name == fname).ToList())) {
					if (group.Count == 1)
					{
						var groupNode = new FunctionGroupNode(GroupDebugger.Instance.OrderStream(), group[0], string.Empty);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
					else
					{
						var groupNode = new FunctionGroupListNode(GroupDebugger.Instance.OrderStream(), group);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
				}
				break;
			case PopulateAllFields.ByRegularity:
				Children.Clear();
				var regularitiesUnordered = new HashSet<AssignerRegularity>(FunctionGroupIds.Select(fg => fg.Regularity));
				var regularities = regularitiesUnordered.ToList();
				regularities.Sort();

				foreach (var group in regularities.Select(regulaity => FunctionGroupIds.Where(fg => fg.Regularity == regulaity).ToList()))
				{
					if (group.Count == 1)
					{
						var groupNode = new FunctionGroupNode(GroupDebugger.Instance.OrderStream(), group[0], string.Empty);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
					else
					{
						var groupNode = new FunctionGroupListNode(GroupDebugger.Instance.OrderStream(), group);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
				}
				break;
			case PopulateAllFields.ByRegular:
				Children.Clear();
				var regularUnordered = new HashSet<int>(FunctionGroupIds.Select(fg => fg.Regular));
				var regulars = regularUnordered.ToList();
				regulars.Sort();

				foreach (var group in regulars.Select(regular => FunctionGroupIds.Where(fg => fg.Regular == regular).ToList()))
				{
					if (group.Count == 1)
					{
						var groupNode = new FunctionGroupNode(GroupDebugger.Instance.OrderStream(), group[0], string.Empty);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
					else
					{
						var groupNode = new FunctionGroupListNode(GroupDebugger.Instance.OrderStream(), group);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
				}
				break;
			case PopulateAllFields.ByIndex:
				{
					Children.Clear();
					// SortedList.Add throws on a duplicate key. Reaching ByIndex means name,
					// regularity and regular all match, so two groups with the same index here
					// would fail.
					var tree = new SortedList<int, FunctionGroupId>(FunctionGroupIds.Count);
					foreach (var g in FunctionGroupIds)
					{
						tree.Add(g.Index, g);
					}
					foreach (var g in tree)
					{
						var groupNode = new FunctionGroupNode(GroupDebugger.Instance.OrderStream(), g.Value, string.Empty);
						groupNode.managerInitialized += Child_CheckedChanged;
						Children.Add(groupNode);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Whenever a child's CheckedChanged changes, this is called.
		/// </summary>
		private void Child_CheckedChanged(object sender, EventArgs e)
		{
			// The sort state of this node is the same as the sorted state of the children.
			SortAddin = Children.OfType<ViewTree>().Any(c => c.SearchDevice());
		}

		/// <summary>
		/// Triggers the CheckedChanged event.
		/// </summary>
		private void OnChanged() {
			// The delegate is copied to a local before the null check, so the handler seen by the
			// check is the one invoked.
			var changed = managerInitialized;
			if (changed != null)
				changed(this, null);
		}

		private PopulateAllFields PopulateAll { get; set; }

		/// <summary>
		/// Enumerates the ways to populate the children.
		/// </summary>
		private enum PopulateAllFields
		{
			/// <summary>
			/// Children aren't populated.
			/// </summary>
			None,
			/// <summary>
			/// Children are grouped by name.
			/// </summary>
			ByName,
			/// <summary>
			/// Children are grouped by regularity.
			/// </summary>
			ByRegularity,
			/// <summary>
			/// Children are grouped by regular.
			/// </summary>
			ByRegular,
			/// <summary>
			/// Children are sorted by index.
			/// </summary>
			ByIndex,
		}
		#endregion
	}
}
