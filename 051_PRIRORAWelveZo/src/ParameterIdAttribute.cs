/*
 * Derives per-member flags for the ParameterId enum from attributes on its fields, and orders all
 * IDs by their declared dependencies. ParameterIdHelpers builds one HashSet per flag attribute
 * during static initialisation, and its extension methods answer by set lookup.
 * DependencyOrderedParameterIds reads DependencyAttribute entries into a map, and its constructor
 * appends IDs depth-first so each one comes after its dependencies. ParameterIdHelpers copies that
 * order into an array once. ParameterIdAttribute just carries one ParameterId.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;

namespace PRIRORA.WelveZo {

	public sealed class ParameterIdAttribute : Attribute {
		public ParameterIdAttribute(ParameterId parameterId) {
			m_parameterId = parameterId;
		}

		public ParameterId ParameterId {
			get {
				return m_parameterId;
			}
		}

		private readonly ParameterId m_parameterId;
	}

	public static class ParameterIdHelpers {
		/// <summary>
		/// Pairs with a null attribute are dropped, so an ID without the attribute and one marked
		/// with a false flag both fall outside the set. The predicate must not be null.
		/// </summary>
		private static IEnumerable<ParameterId> GetFlaggedParameterIds<TAttribute>(Func<TAttribute, bool> predicate) where TAttribute : Attribute {
			PriroraAssert.Assert(predicate != null);
			return AttributeHelpers.GetFromEnumEntries<ParameterId, TAttribute>().Where(
				pair => (pair.Value != null) && predicate(pair.Value)).Select(pair => pair.Key);
		}

		public static IEnumerable<ParameterId> Defined {
			get {
				return s_defined;
			}
		}

		public static IEnumerable<ParameterId> PerChannel {
			get {
				return s_perChannel;
			}
		}

		public static IEnumerable<ParameterId> OwnershipDomainDereferenced {
			get {
				return s_ownershipDomainDereferenced;
			}
		}

		public static IEnumerable<ParameterId> DependencyOrdered {
			get {
				return s_dependencyOrdered;
			}
		}
		/// <summary>
		/// Returns only direct dependencies, read from the DependencyAttribute map; an ID with none
		/// yields an empty sequence.
		/// </summary>
		public static IEnumerable<ParameterId> GetDependencies(ParameterId parameterId) {
			return global::WelveZo.DependencyOrderedParameterIds.GetDirectDependencies(parameterId);
		}

		public static bool IsDefined(this ParameterId parameterId) {
			return s_defined.Contains(parameterId);
		}

		public static bool IsDereferencedByChannel(this ParameterId parameterId) {
			return s_perChannel.Contains(parameterId);
		}

		public static bool IsDereferencedByOwnershipDomain(this ParameterId parameterId) {
			return s_ownershipDomainDereferenced.Contains(parameterId);
		}

		public static bool UsesStatelessStream(this ParameterId parameterId) {
			return s_statelessStream.Contains(parameterId);
		}

		public static bool ShouldBypassBuffering(this ParameterId parameterId) {
			return s_bypassBuffering.Contains(parameterId);
		}

		public static bool IsResettable(this ParameterId parameterId) {
			return s_resettable.Contains(parameterId);
		}

		/// <summary>
		/// Sums WorkCostInMs over every WorkCostAttribute on the enum field; for example, costs of
		/// 5 and 10 give 15. With no attribute, the default cost alone is used. The field is found
		/// by the name ToString returns, so the value must be a named enum member.
		/// </summary>
		public static uint CalculateWorkCostInMs(this ParameterId parameterId) {
			uint workCostInMs = 0;

			var workCostAttributes = parameterId.GetType().GetField(parameterId.ToString()).GetCustomAttributes(typeof(Annotations.WorkCostAttribute), true).OfType<Annotations.WorkCostAttribute>().ToArray();
			if(workCostAttributes.Length == 0) {
				workCostInMs += Annotations.WorkCostAttribute.DefaultWorkCostMs;
			} else {
				foreach(var attribute in workCostAttributes) {
					workCostInMs += attribute.WorkCostInMs;
				}
			}
			return workCostInMs;
		}

		/// <summary>
		/// Static initialisers run in textual order, so s_defined and s_perChannel must stay above
		/// s_dependencyOrdered, whose constructor reads Defined and IsDereferencedByChannel.
		/// </summary>
		private static readonly HashSet<ParameterId> s_defined = new HashSet<ParameterId>(((ParameterId[])Enum.GetValues(typeof(ParameterId))).Cast<ParameterId>());
		private static readonly HashSet<ParameterId> s_perChannel = new HashSet<ParameterId>(
			GetFlaggedParameterIds<PerChannelAttribute>(attribute => attribute.IsPerChannel)
		);

		private static readonly HashSet<ParameterId> s_ownershipDomainDereferenced = new HashSet<ParameterId>(
			GetFlaggedParameterIds<DereferencedByOwnershipDomainAttribute>(attribute => attribute.IsDereferencedByOwnershipDomain)
		);

		private static readonly HashSet<ParameterId> s_statelessStream = new HashSet<ParameterId>(
			GetFlaggedParameterIds<StatelessStreamAttribute>(attribute => attribute.IsStatelessStream)
		);

		private static readonly HashSet<ParameterId> s_bypassBuffering = new HashSet<ParameterId>(
			GetFlaggedParameterIds<BypassBufferingAttribute>(attribute => attribute.ShouldBypassBuffering)
		);

		private static readonly HashSet<ParameterId> s_resettable = new HashSet<ParameterId>(
			GetFlaggedParameterIds<ResettableAttribute>(attribute => attribute.IsResettable)
		);

		/// <summary>
		/// Built once here; DependencyOrdered hands out this array.
		/// </summary>
		private static readonly ParameterId[] s_dependencyOrdered = new global::WelveZo.DependencyOrderedParameterIds().ToArray();
	}

}

namespace WelveZo {
	/// <summary>
	/// Lists every defined ParameterId so that each one follows all the IDs it depends on; the
	/// whole list is built in the constructor.
	/// </summary>
	class DependencyOrderedParameterIds : IEnumerable<PRIRORA.WelveZo.ParameterId> {

		public DependencyOrderedParameterIds() {
			AddAll(new List<ParameterId>());
		}

		/// <summary>
		/// Used only as the list's initial capacity, since every defined ID ends up in it once.
		/// </summary>
		private static readonly int s_parameterCount = Enum.GetValues(typeof(ParameterId)).Length;
		/// <summary>
		/// Maps each ID to the targets of its DependencyAttributes, or to null where the entry has
		/// none.
		/// </summary>
		private static readonly Dictionary<ParameterId, ParameterId[]> s_dependencies
		   = AttributeHelpers.GetMultiFromEnumEntries<ParameterId, DependencyAttribute>().ToDictionary(
			  pair => pair.Key,
			  pair => pair.Value != null ? pair.Value.Select(dependencyAttribute => dependencyAttribute.ParameterId).ToArray() : null);

		public static IEnumerable<ParameterId> GetDirectDependencies(ParameterId parameterId) {
			IEnumerable<ParameterId> dependencies = s_dependencies[parameterId];
			return dependencies != null ? dependencies : Enumerable.Empty<ParameterId>();
		}


		#region --- IEnumerator<ParameterId> Members ---
		/// <summary>
		/// Recursive implementation of dependency sorting.  Also checks for circular dependencies.
		/// </summary>
		private void AddAll(ICollection<ParameterId> visiting) {
			PriroraAssert.Assert(visiting != null);
			// Grouping on IsDereferencedByChannel and ordering by key visits IDs that are not
			// per-channel first, because false sorts before true. A dependency can still pull a
			// per-channel ID in earlier.
			foreach (var parameterId in ParameterIdHelpers.Defined.GroupBy(id => id.IsDereferencedByChannel()).OrderBy(group => group.Key).SelectMany(group => group)) {
				if (IsNotYetAdded(parameterId)) {
					Add(parameterId, visiting);
				}
			}
		}

		private void Add(ParameterId parameterId, ICollection<ParameterId> visiting) {
			IEnumerable<ParameterId> dependencies = GetDirectDependencies(parameterId);
			if (dependencies != null) {
				// visiting holds the IDs on the current recursion path, so meeting one again means
				// a loop such as A→B→A, and construction throws.
				if (visiting.Contains(parameterId)) {
					throw new ApplicationException("Detected circular dependency in parameter IDs");
				}
				visiting.Add(parameterId);
				// Dependencies are appended before the ID itself, giving post-order: when A
				// depends on B, B lands in m_ordered first.
				foreach (var dependency in dependencies.Where(IsNotYetAdded)) {
					Add(dependency, visiting);
				}
				// Removing the ID on the way out lets another branch reach it again without it
				// counting as a cycle.
				visiting.Remove(parameterId);
			}
			m_ordered.Add(parameterId);
		}

		public IEnumerator<PRIRORA.WelveZo.ParameterId> GetEnumerator() {
			return m_ordered.GetEnumerator();
		}
		/// <summary>
		/// This is a linear scan of the list, repeated for every ID and dependency visited.
		/// </summary>
		bool IsNotYetAdded(ParameterId parameterId) {
			return !m_ordered.Contains(parameterId);
		}
		#endregion

		#region --- IEnumerable Members ---
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		#endregion

		// Parameter IDs, each placed after the parameter IDs it depends on
		readonly List<ParameterId> m_ordered = new List<ParameterId>(s_parameterCount);
	}
}
