/*
 * Base type for every element of the provider's Ember+ tree. It holds the element's name, its
 * index among its parent's children and its parent link, which Configure sets once. GetPath climbs
 * the parent links to build the numeric path used in Glow messages. An element counts as hidden
 * when it or any ancestor is hidden.
 */
using System;
using System.Collections.Generic;
using EmberLib.Glow;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EmberPlus
{
	public abstract class EmberPlusElement
	{
		private ushort m_index;
		private readonly string m_name;
		private EmberPlusNode m_parent;
		private bool m_hidden;

		internal abstract GlowContentElement CreateGlowElement();

		protected EmberPlusElement(string name)
		{
			m_name = name;
		}

		public ushort Index { get => m_index; private set => m_index = value; }
		public string Name => m_name;
		public EmberPlusNode Parent { get => m_parent; private set => m_parent = value; }

		public bool Hidden
		{
			get => m_hidden || (Parent != null && Parent.Hidden);
			set
			{
				if (m_hidden != value)
				{
					m_hidden = value;
					OnHiddenChanged();
				}
			}
		}

		internal void Configure(EmberPlusNode parent, ushort index)
		{
			UtilsLib.PriroraAssert.Assert(Parent == null, "Parent already Configured!");
			Index = index;
			Parent = parent;
		}

		internal int[] GetPath()
		{
			EmberPlusElement element = this;
			List<int> path = new List<int>();

			// The root has no parent and adds no index. Example: an element at index 2 under a
			// node at index 1 under the root gives [1, 2].
			for (; element?.Parent != null; element = element.Parent)
			{
				path.Add(element.Index);
			}

			path.Reverse();

			return path.ToArray();
		}

		protected internal virtual void OnHiddenChanged()
		{
			RaiseHiddenChanged();
		}

		public override string ToString()
		{
			return string.Format("[{0}] \"{1}\"", Index, Name);
		}

		internal event EventHandler<BoolValueEventArgs> versionCache;

		private void RaiseHiddenChanged()
		{
			// Passes the element's own flag, not the hidden value inherited from its ancestors.
			versionCache?.Invoke(this, BoolValueEventArgs.GetBoolValueEventArgs(m_hidden));
		}
	}
}
