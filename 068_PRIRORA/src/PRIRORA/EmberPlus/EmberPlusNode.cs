/*
 * Adds a child list to the element tree. The list is set once, and each child is configured with
 * this node as parent and its position as index. Readers get a copy taken under a lock.
 * FindElement follows a path of child indexes, and hidden-state changes are passed down to every
 * descendant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EmberLib.Glow;
using PRIRORA.UtilsLib;

namespace PRIRORA.EmberPlus
{
	public abstract class EmberPlusNode : EmberPlusElement
	{
		private List<EmberPlusElement> m_children;
		private readonly object m_childrenLock = new object();

		protected EmberPlusNode(string name) : base(name)
		{
		}

		public IEnumerable<EmberPlusElement> ChildElements
		{
			get
			{
				IEnumerable<EmberPlusElement> children;

				lock (m_childrenLock)
				{
					// Returns a snapshot, so callers can enumerate while the list is replaced or
					// read on other threads; an unset list gives an empty one.
					children = m_children?.ToList() ?? new List<EmberPlusElement>();
				}

				return children;
			}

			protected set
			{
				lock (m_childrenLock)
				{
					UtilsLib.PriroraAssert.Assert(m_children == null, "ChildElements already configured.");

					m_children = value?.ToList();

					// Each child's position in the list becomes its Index.
					m_children?.Select((a, b) => new Tuple<int, EmberPlusElement>(b, a)).ForEach(ConfigureChild);
				}
			}
		}

		internal override GlowContentElement CreateGlowElement()
		{
			return new GlowQualifiedNode(GetPath())
			{
				Identifier = Name,
			};
		}

		/// <summary>
		/// Steps one child per path entry and returns null when a step hits a non-node or an index
		/// beyond the child count. Example: [1, 0] returns child 0 of child 1, and an empty path
		/// returns this node.
		/// </summary>
		internal EmberPlusElement FindElement(ushort[] path)
		{
			EmberPlusElement element = this;
			for (ushort i = 0; i < path.Length; i++)
			{
				if ((!(element is EmberPlusNode node)) || node.ChildElements.Count() <= path[i])
				{
					return null;
				}

				element = node.ChildElements.ElementAt(path[i]);
			}

			return element;
		}

		/// <summary>
		/// Children are notified before this node raises its own event.
		/// </summary>
		protected internal override void OnHiddenChanged()
		{
			foreach (EmberPlusElement i in ChildElements)
			{
				i.OnHiddenChanged();
			}

			base.OnHiddenChanged();
		}

		private void ConfigureChild(Tuple<int, EmberPlusElement> indexedChild)
		{
			indexedChild.Item2.Configure(this, (ushort)indexedChild.Item1);
		}
	}
}
