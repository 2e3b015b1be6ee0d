/*
 * Wraps a chain of routing query results as one bindable node in a tree of routing domains, and
 * links each node to its parent and its child nodes. The constructor and UpdateWrappedQueryResult
 * collapse the incoming result into an ordered array: display text comes from the first (least
 * nested) entry, while routing state and child domains come from the last (most nested) one.
 * Boolean state is kept as bits in one QueryResultFlags value, changed under a lock, and each real
 * change raises a PropertyChanged notification. Hidden and online state is pushed down to the
 * child nodes, and each child reports its all-children-online state back up to its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.DisplayUtils.Routing;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
	public class RoutingQueryResultViewModel : ViewModel, IEnumerable<RoutingQueryResultViewModel>
	{
		/// <summary>
		/// Ordered from least nested at index 0 to most nested at the end, as produced by
		/// RoutingQueryResult.Collapse.
		/// </summary>
		private RoutingQueryResult[] mWrappedQueryResults;
		private string mName;
		private string mLabel;
		private string mClassification;
		private string mFormatName;
		private QueryResultFlags mQueryResultFlags;
		private RangeRoutingSelection mRangeRoutingSelection;
		private bool mParentDomainIsHidden;
		/// <summary>
		/// Backing delegates for the two custom events; they are read once into a local before
		/// being invoked.
		/// </summary>
		private EventHandler mSubjectIsRoutedChanged;
		private EventHandler mSubjectIsRoutedToAnyChildrenChanged;
		private List<RoutingQueryResultViewModel> mChildDomains;
		private RoutingQueryResultViewModel mParentDomain;
		private readonly object mFlagsSync = new object();

		/// <summary>
		/// Starts true so that a root node, or a child not yet told otherwise, reports its online
		/// state from its own wrapped results alone.
		/// </summary>
		private bool mParentDomainIsOnline = true;

		public RoutingQueryResultViewModel(RoutingQueryResult queryResult)
		{
			// The child domains must exist before UpdateProperties runs, because UpdateIsHidden
			// and UpdateIsOnline push their values down to the children.
			this.mWrappedQueryResults = RoutingQueryResult.Collapse(queryResult).ToArray();
			this.UpdateChildDomains();
			this.UpdateProperties();
		}

		public event EventHandler SubjectIsRoutedChanged
		{
			add
			{
				// Lock-free subscribe: build a combined delegate from the last seen value and swap
				// it in only if the field still holds that value; otherwise retry with the value
				// another thread stored.
				EventHandler e = this.mSubjectIsRoutedChanged;

				EventHandler x;
				do
				{
					x = e;

					EventHandler y = (EventHandler)Delegate.Combine(x, value);

					e = Interlocked.CompareExchange(ref this.mSubjectIsRoutedChanged, y, x);
				} while (e != x);
			}

			remove
			{
				// Same compare-and-swap retry as add, using Delegate.Remove.
				EventHandler e = this.mSubjectIsRoutedChanged;

				EventHandler x;
				do
				{
					x = e;

					EventHandler y = (EventHandler)Delegate.Remove(x, value);

					e = Interlocked.CompareExchange(ref this.mSubjectIsRoutedChanged, y, x);
				} while (e != x);
			}
		}


		public event EventHandler SubjectIsRoutedToAnyChildrenChanged
		{
			add
			{
				EventHandler e = this.mSubjectIsRoutedToAnyChildrenChanged;

				EventHandler x;
				do
				{
					x = e;

					EventHandler y = (EventHandler)Delegate.Combine(x, value);

					e = Interlocked.CompareExchange(ref this.mSubjectIsRoutedToAnyChildrenChanged, y, x);
				} while (e != x);
			}

			remove
			{
				EventHandler e = this.mSubjectIsRoutedToAnyChildrenChanged;

				EventHandler x;
				do
				{
					x = e;

					EventHandler y = (EventHandler)Delegate.Remove(x, value);

					e = Interlocked.CompareExchange(ref this.mSubjectIsRoutedToAnyChildrenChanged, y, x);
				} while (e != x);
			}
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the internal array.
		/// </summary>
		public IEnumerable<RoutingQueryResult> WrappedQueryResults => this.mWrappedQueryResults.ToArray();

		public RoutingQueryResult LeastNestedWrappedQueryResult
		{
			get
			{
				RoutingQueryResult[] results = this.mWrappedQueryResults;

				if (results == null || results.Length == 0)
				{
					return null;
				}

				return results[0];
			}
		}

		public RoutingQueryResult MostNestedWrappedQueryResult
		{
			get
			{
				RoutingQueryResult[] results = this.mWrappedQueryResults;

				if (results == null || results.Length == 0)
				{
					return null;
				}

				return results[results.Length - 1];
			}
		}


		public string Name
		{
			get => this.mName;

			private set
			{
				if (this.mName == value)
				{
					return;
				}

				this.mName = value;

				this.OnPropertyChanged("Name");
			}
		}


		public string Label
		{
			get => this.mLabel;

			private set
			{
				if (this.mLabel == value)
				{
					return;
				}

				this.mLabel = value;

				this.OnPropertyChanged("Label");
			}
		}


		public string Classification
		{
			get => this.mClassification;

			private set
			{
				if (this.mClassification == value)
				{
					return;
				}

				this.mClassification = value;

				this.OnPropertyChanged("Classification");
			}
		}


		public string FormatName
		{
			get => this.mFormatName;

			private set
			{
				if (this.mFormatName == value)
				{
					return;
				}

				this.mFormatName = value;

				this.OnPropertyChanged("FormatName");
			}
		}


		public QueryResultFlags QueryResultFlags => this.mQueryResultFlags;

		public bool IsSource
		{
			get => this.HasFlag(QueryResultFlags.IsSource);

			private set
			{
				if (this.SetFlag(QueryResultFlags.IsSource, value) == true)
				{
					this.OnPropertyChanged("IsSource");
				}
			}
		}

		public bool IsDestination
		{
			get => this.HasFlag(QueryResultFlags.IsDestination);

			private set
			{
				if (this.SetFlag(QueryResultFlags.IsDestination, value) == true)
				{
					this.OnPropertyChanged("IsDestination");
				}
			}
		}

		public bool IsOnline
		{
			get
			{
				bool parentIsOnline = this.ParentDomainIsOnline;

				if (!parentIsOnline)
				{
					return false;
				}

				// With the parent online, the node counts as online only if every wrapped result
				// is; an empty array would count as online.
				return this.mWrappedQueryResults.All(qr => qr.IsOnline);
			}
		}


		public bool AllChildrenAreOnline
		{
			get
			{
				// An empty child list gives true; a node with no child list falls back to its own
				// online state.
				if (this.ChildDomains != null)
				{
					return this.ChildDomains.All(qr => qr.IsOnline);
				}

				return this.IsOnline;
			}
		}


		private bool ParentDomainIsOnline
		{
			get => this.mParentDomainIsOnline;

			set
			{
				if (this.mParentDomainIsOnline == value)
				{
					return;
				}

				// Compares the effective IsOnline value before and after the change, so the
				// cascade runs only when it actually changes. For example, a child whose own
				// result is offline stays offline whether its parent goes offline or comes back,
				// so nothing propagates below it.
				bool e = this.IsOnline;

				this.mParentDomainIsOnline = value;

				if (e == this.IsOnline)
				{
					return;
				}

				this.UpdateIsOnline();
			}
		}

		public bool IsHidden
		{
			get
			{
				var parentIsHidden = this.ParentDomainIsHidden;
				
				if (parentIsHidden == true)
				{
					return true;
				}

				// Any one hidden wrapped result hides the whole node, which is the opposite of
				// IsOnline, where all results must be online.
				return this.mWrappedQueryResults.Any(qr => qr.IsHidden);
			}
		}

		private bool ParentDomainIsHidden
		{
			get => this.mParentDomainIsHidden;

			set
			{
				if (this.mParentDomainIsHidden == value)
				{
					return;
				}

				// Same before-and-after check as ParentDomainIsOnline, so UpdateIsHidden recurses
				// only when the effective hidden state flips.
				bool e = this.IsHidden;

				this.mParentDomainIsHidden = value;

				if (e == this.IsHidden)
				{
					return;
				}

				this.UpdateIsHidden();
			}
		}

		public bool SubjectIsRoutable
		{
			get => this.HasFlag(QueryResultFlags.SubjectIsRoutable);

			private set
			{
				if (this.SetFlag(QueryResultFlags.SubjectIsRoutable, value) == true)
				{
					this.OnPropertyChanged("SubjectIsRoutable");
				}
			}
		}

		public bool SubjectIsRouted
		{
			get => this.HasFlag(QueryResultFlags.SubjectIsRouted);
			
			private set
			{
				if (this.SetFlag(QueryResultFlags.SubjectIsRouted, value) == true)
				{
					this.OnPropertyChanged("SubjectIsRouted");
				}

				// The event is raised on every assignment, even when the flag did not change; only
				// PropertyChanged depends on a real change.
				EventHandler e;

				e = this.mSubjectIsRoutedChanged;

				if (e == null)
				{
					return;
				}

				e(this, EventArgs.Empty);
			}
		}

		public bool AnyIsRouted
		{
			get => this.HasFlag(QueryResultFlags.AnyIsRouted);

			private set
			{
				if (this.SetFlag(QueryResultFlags.AnyIsRouted, value) == true)
				{
					this.OnPropertyChanged("AnyIsRouted");
				}
			}
		}

		public bool SubjectIsRoutedToAnyChildren
		{
			get => this.HasFlag(QueryResultFlags.SubjectIsRoutedToAnyChildren);

			internal set
			{
				if (this.SetFlag(QueryResultFlags.SubjectIsRoutedToAnyChildren, value) == true)
				{
					this.OnPropertyChanged("SubjectIsRoutedToAnyChildren");
				}

				// As with SubjectIsRouted, the event fires on every assignment; UpdateProperties
				// assigns false on each refresh.
				EventHandler e;

				e = this.mSubjectIsRoutedToAnyChildrenChanged;

				if (e == null)
				{
					return;
				}

				e(this, EventArgs.Empty);
			}
		}

		public bool AllChildrenAreRouted
		{
			get => this.HasFlag(QueryResultFlags.AllChildrenRouted);

			internal set
			{
				if (this.SetFlag(QueryResultFlags.AllChildrenRouted, value) != true)
				{
					return;
				}

				this.OnPropertyChanged("AllChildrenAreRouted");
			}
		}

		public bool IsSelected
		{
			get => this.HasFlag(QueryResultFlags.IsSelected);

			set
			{
				if (this.SetFlag(QueryResultFlags.IsSelected, value) != true)
				{
					return;
				}

				this.OnPropertyChanged("IsSelected");
			}
		}


		public bool AllRoutesInAreLocal
		{
			get => this.HasFlag(QueryResultFlags.AllInRouteClientsAreLocal);

			set
			{
				if (this.SetFlag(QueryResultFlags.AllInRouteClientsAreLocal, value) == true)
				{
					this.OnPropertyChanged("AllRoutesInAreLocal");
				}
			}
		}


		public bool IsComplete
		{
			get => this.HasFlag(QueryResultFlags.IsComplete);

			set
			{
				if (this.SetFlag(QueryResultFlags.IsComplete, value) != true)
				{
					return;
				}

				this.OnPropertyChanged("IsComplete");
			}
		}


		public bool IsRestricted
		{
			get => this.HasFlag(QueryResultFlags.IsRestricted);

			set
			{
				if (this.SetFlag(QueryResultFlags.IsRestricted, value) != true)
				{
					return;
				}

				this.OnPropertyChanged("IsRestricted");
			}
		}

		public RangeRoutingSelection RangeRoutingSelection
		{
			get => this.mRangeRoutingSelection;

			set
			{
				if (value == this.mRangeRoutingSelection)
				{
					return;
				}

				this.mRangeRoutingSelection = value;

				this.OnPropertyChanged("RangeRoutingSelection");
			}
		}


		public List<RoutingQueryResultViewModel> ChildDomains
		{
			get => this.mChildDomains;

			private set => this.mChildDomains = value;
		}

		public RoutingQueryResultViewModel ParentDomain
		{
			get => this.mParentDomain;

			private set => this.mParentDomain = value;
		}


		/// <summary>
		/// Matches by Address equality only, so two different result objects with equal addresses
		/// count as the same.
		/// </summary>
		internal bool ContainsAddress(RoutingQueryResult target)
		{
			var matcher = new QueryResultAddressMatcher
			{
				target = target
			};

			return this.mWrappedQueryResults.Any(matcher.Matches);
		}

		internal RoutingQueryResult FindWrappedQueryResult(RoutingQueryResult target)
		{
			var matcher = new AddressMatcher();

			// The array is checked for null below, but target is only asserted and is dereferenced
			// for its Address.
			PriroraAssert.Assert(target != null);

			RoutingQueryResult[] results = this.mWrappedQueryResults;

			if (results == null)
			{
				return null;
			}

			matcher.target = target.Address;

			return results.FirstOrDefault(matcher.Matches);
		}

		public void UpdateWrappedQueryResult(RoutingQueryResult queryResult, bool updateChildDomains = true)
		{
			PriroraAssert.Assert(queryResult != null);

			RoutingQueryResult qrvm = this.FindWrappedQueryResult(queryResult);
			
			if (qrvm == null)
			{
				// Results are looked up by address, so an update for an address this node does not
				// wrap is rejected here instead of being silently ignored.
				throw new ArgumentException("Unknown query result",nameof(queryResult));
			}
			
			// The wrapped instance is updated in place, so the array already holds the new data;
			// collapsing again only shows whether the nesting depth changed.
			qrvm.UpdateFrom(queryResult);

			RoutingQueryResult[] selection =
				RoutingQueryResult.Collapse(this.LeastNestedWrappedQueryResult).ToArray();
			
			// The array is replaced only when the collapsed chain has a different length; a chain
			// of equal length keeps the existing instances.
			if (selection.Length != this.mWrappedQueryResults.Length)
			{
				this.mWrappedQueryResults = selection;
			}


			// If child rebuilding is skipped, the existing child view models stay in place and
			// still receive hidden and online state from UpdateProperties.
			if (updateChildDomains == true)
			{
				this.UpdateChildDomains();
			}

			this.UpdateProperties();
		}


		private void UpdateChildDomains()
		{
			// Child domains come only from the most nested result; a null Nested list leaves
			// mChildDomains null instead of empty.
			List<RoutingQueryResult> nested = this.MostNestedWrappedQueryResult.Nested;

			this.mChildDomains = nested?.BuildViewModels().ToList();

			if (this.mChildDomains == null)
			{
				return;
			}

			foreach (RoutingQueryResultViewModel qr in this.mChildDomains)
			{
				// Back-reference used by UpdateAllChildrenAreOnline to refresh the parent's
				// aggregate flag.
				qr.ParentDomain = this;
			}
		}


		private bool HasFlag(QueryResultFlags flag)
		{
			// True only when every bit of flag is set, so a combined mask needs all of its bits.
			return (this.mQueryResultFlags & flag) == flag;
		}

		private bool SetFlag(QueryResultFlags flag, bool value)
		{
			// A zero flag would always pass HasFlag, so setting it would never report a change and
			// clearing it would never clear anything.
			PriroraAssert.Assert(flag != 0);

			bool valueChanged;

			lock (this.mFlagsSync)
			{
				if (value == true)
				{
					// Setting reports a change only if the bit was clear, then ORs it in.
					valueChanged = !this.HasFlag(flag);

					if (!valueChanged)
					{
						return valueChanged;
					}

					this.mQueryResultFlags |= flag;
				}
				else
				{
					// Clearing uses XOR, but only after confirming the bit is set, so XOR can only
					// remove it. For example, with IsSource|IsOnline set, clearing IsSource leaves
					// IsOnline and returns true.
					valueChanged = this.HasFlag(flag);

					if (valueChanged == true)
					{
						this.mQueryResultFlags ^= flag;
					}
				}
			}

			// The notification is raised outside the lock, so handlers never run while mFlagsSync
			// is held.
			if (valueChanged != true)
			{
				return valueChanged;
			}

			this.OnPropertyChanged("QueryResultFlags");

			return valueChanged;
		}

		private void UpdateProperties()
		{
			// Display text comes from the outermost result, while routing state below comes from
			// the innermost one.
			RoutingQueryResult qr = this.LeastNestedWrappedQueryResult;

			this.Name = qr.DisplayName;
			// When no label is given, the label falls back to the display name.
			this.Label = qr.Label ?? this.Name;
			this.Classification = qr.Classification;
			this.FormatName = qr.FormatName;
			

			RoutingQueryResult mostNested = this.MostNestedWrappedQueryResult;

			this.IsSource = mostNested.IoStyle == RoutingAssignerArgs.IoStyle.Source;
			this.IsDestination = mostNested.IoStyle == RoutingAssignerArgs.IoStyle.Destination;
			this.SubjectIsRoutable = mostNested.SubjectIsRoutable;
			this.SubjectIsRouted = mostNested.SubjectIsRouted;
			this.AnyIsRouted = mostNested.AnyIsRouted;
			this.AllRoutesInAreLocal = mostNested.AllRoutesInAreLocal;
			this.IsComplete = mostNested.IsComplete;
			this.IsRestricted = mostNested.IsRestricted;

			// Hidden and online state is recomputed last because it depends on the parent state
			// and pushes values into the children set up by UpdateChildDomains.
			this.UpdateIsHidden();
			this.UpdateIsOnline();

			// Cleared on every refresh; code that can set it through the internal setter must do
			// so again afterwards.
			this.SubjectIsRoutedToAnyChildren = false;
		}

		private void UpdateIsHidden()
		{
			bool isHidden = this.IsHidden;

			// Unlike the public flag setters, PropertyChanged("IsHidden") is raised whether or not
			// the flag changed.
			this.SetFlag(QueryResultFlags.IsHidden, isHidden);

			this.OnPropertyChanged("IsHidden");

			List<RoutingQueryResultViewModel> children = this.mChildDomains;

			if (children == null)
			{
				return;
			}

			foreach (RoutingQueryResultViewModel qr in children)
			{
				// Each child's setter recurses further only if its own effective hidden state
				// changes.
				qr.ParentDomainIsHidden = isHidden;
			}
		}

		private void UpdateIsOnline()
		{
			bool isOnline = this.IsOnline;

			this.SetFlag(QueryResultFlags.IsOnline, isOnline);

			this.OnPropertyChanged("IsOnline");

			List<RoutingQueryResultViewModel> children = this.mChildDomains;

			if (children != null)
			{
				foreach (RoutingQueryResultViewModel qr in children)
				{
					qr.ParentDomainIsOnline = isOnline;
				}
			}

			// Runs after the children have received the new parent state, so both this node's
			// aggregate and its parent's aggregate see their updated IsOnline values.
			this.UpdateAllChildrenAreOnline();
		}

		private void UpdateAllChildrenAreOnline()
		{
			bool allChildrenAreOnline = this.AllChildrenAreOnline;
			
			this.SetFlag(QueryResultFlags.AllChildrenAreOnline, allChildrenAreOnline);
			this.OnPropertyChanged("AllChildrenAreOnline");
			
			if (this.mParentDomain == null)
			{
				return;
			}
			
			// Refreshes the parent one level up only; grandparents are not recomputed from here.
			this.mParentDomain.SetFlag(QueryResultFlags.AllChildrenAreOnline,
				this.mParentDomain.AllChildrenAreOnline);
			this.mParentDomain.OnPropertyChanged("AllChildrenAreOnline");
		}

		public IEnumerator<RoutingQueryResultViewModel> GetEnumerator()
		{
			// Enumerates direct child domains only, not the whole subtree; a node with no child
			// list yields an empty sequence.
			List<RoutingQueryResultViewModel> child = this.mChildDomains;

			IEnumerator<RoutingQueryResultViewModel> enumerator;
			
			if (child == null)
			{
				enumerator = Enumerable.Empty<RoutingQueryResultViewModel>().GetEnumerator();

				return enumerator;
			}

			enumerator = child.GetEnumerator();
			
			return enumerator;
		}

		public override string ToString()
		{
			return LeastNestedWrappedQueryResult.ToString();
		}


		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Captures the target for use as a predicate in Any and FirstOrDefault; this one compares
		/// against another result's address.
		/// </summary>
		private sealed class QueryResultAddressMatcher
		{
			public RoutingQueryResult target;

			internal bool Matches(RoutingQueryResult candidate)
			{
				return candidate.Address.Equals(this.target.Address);
			}
		}

		/// <summary>
		/// Same as QueryResultAddressMatcher, but holds the Address itself, read once from the
		/// target before the search.
		/// </summary>
		private sealed class AddressMatcher
		{
			public Address target;

			internal bool Matches(RoutingQueryResult candidate)
			{
				return candidate.Address.Equals(this.target);
			}
		}
	}
}
