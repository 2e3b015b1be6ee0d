using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// View-model for a pair of sets to be compared against one another.
    /// </summary>
    /// <typeparam name="T">The item type to view</typeparam>
    public class SetPairViewModel<T> : ViewModel
    {
        #region Fields

        /// <summary>
        /// The first set (A).
        /// </summary>
        private ObservableCollection<T> setA;

        /// <summary>
        /// The second set (B).
        /// </summary>
        private ObservableCollection<T> setB;

        /// <summary>
        /// The set intersection A ^ B.
        /// </summary>
        private ObservableCollection<T> intersection;

        /// <summary>
        /// The set difference B \ A.
        /// </summary>
        private ObservableCollection<T> relativeComplementOfA;

        /// <summary>
        /// The set difference A \ B.
        /// </summary>
        private ObservableCollection<T> relativeComplementOfB;

        #endregion

        #region Constructors

        public SetPairViewModel()
        {
            // The result collections are created once and never replaced, so bindings to them stay
            // valid; only their contents change.
            Intersection = new ObservableCollection<T>();
            RelativeComplementOfA = new ObservableCollection<T>();
            RelativeComplementOfB = new ObservableCollection<T>();
        }

        #endregion

        #region Properties

        public ObservableCollection<T> SetA
        {
            get { return setA; }
            set
            {
                // Unsubscribes from the old set so it no longer drives this view model after being
                // replaced.
                if (setA != null)
                {
                    setA.CollectionChanged -= SetACollectionChanged;
                }
                setA = value;
                if (setA != null)
                {
                    setA.CollectionChanged += SetACollectionChanged;
                }
                OnPropertyChanged("SetA");
                // Recomputed on every assignment, including assigning the same instance.
                PropagateChanges();
            }
        }

        public ObservableCollection<T> SetB
        {
            get { return setB; }
            set
            {
                if (setB != null)
                {
                    setB.CollectionChanged -= SetBCollectionChanged;
                }
                setB = value;
                if (setB != null)
                {
                    setB.CollectionChanged += SetBCollectionChanged;
                }
                OnPropertyChanged("SetB");
                PropagateChanges();
            }
        }

        public ObservableCollection<T> Intersection
        {
            get { return intersection; }
            private set { intersection = value; }
        }

        public ObservableCollection<T> RelativeComplementOfA
        {
            get { return relativeComplementOfA; }
            private set { relativeComplementOfA = value; }
        }

        public ObservableCollection<T> RelativeComplementOfB
        {
            get { return relativeComplementOfB; }
            private set { relativeComplementOfB = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Update the ObservableCollections affected by any changes to SetA or SetB.
        /// </summary>
        private void PropagateChanges()
        {
            // Without both sets there is nothing to compare.
            if (setA == null || setB == null)
            {
                // If either set is null, all three results are empty.
                ClearAllSets();
                return;
            }

            // Stale items are removed before new ones are added, so an item moving between results
            // is never in two of them at once.
            RemoveDeletedChanges();
            UpdateAddedAndDeletedChanges();
        }

        /// <summary>
        /// Clears A \ B, B \ A, and A ^ B.
        /// </summary>
        private void ClearAllSets()
        {
            Intersection.Clear();
            RelativeComplementOfA.Clear();
            RelativeComplementOfB.Clear();
        }

        /// <summary>
        /// Removes items that no longer belong to A ^ B, B \ A or A \ B.
        /// </summary>
        private void RemoveDeletedChanges()
        {
            RemoveDeletedIntersections();
            RemoveDeletedAdded();
            RemoveDeletedDeleted();
        }

        /// <summary>
        /// Removes deleted items from the A ^ B intersection collection.
        /// </summary>
        private void RemoveDeletedIntersections()
        {
            // We can only remove items from the collection we are enumerating after we have finished enumerating.
            foreach (var item in Intersection.ToArray().Where(IntersectionNotInBothSets))
            {
                // Remove takes out the first equal item only, which is enough because adds below
                // skip items already present.
                Intersection.Remove(item);
            }
        }

        /// <summary>
        /// Removes deleted items from the B \ A difference collection.
        /// </summary>
        private void RemoveDeletedAdded()
        {
            // We can only remove items from the collection we are enumerating after we have finished enumerating.
            foreach (var item in RelativeComplementOfA.ToArray().Where(IsInBSetNotInASet))
            {
                RelativeComplementOfA.Remove(item);
            }
        }

        /// <summary>
        /// Removes deleted items from the A \ B difference collection.
        /// </summary>
        private void RemoveDeletedDeleted()
        {
            // We can only remove items from the collection we are enumerating after we have finished enumerating.
            foreach (var item in RelativeComplementOfB.ToArray().Where(IsInASetNotInBSet))
            {
                RelativeComplementOfB.Remove(item);
            }
        }

        /// <summary>
        /// Adds the items of A and B to the collections they belong to.
        /// </summary>
        private void UpdateAddedAndDeletedChanges()
        {
            // Contains uses linear search, so a full recompute is O(|A| x |B|) and runs on every
            // single change to either set.
            foreach (var item in setA)
            {
                // Duplicates within A show up once in a result, because items already present are
                // skipped.
                if (setB.Contains(item))
                {
                    if (!Intersection.Contains(item))
                    {
                        Intersection.Add(item);
                    }
                }
                else
                {
                    if (!RelativeComplementOfB.Contains(item))
                    {
                        RelativeComplementOfB.Add(item);
                    }
                }
            }

            // The second Where sees items added earlier in the same loop, so duplicates in B are
            // added only once.
            foreach (var item in setB.Where(ItemNotInASet).Where(NotInRelativeComplementOfA))
            {
                RelativeComplementOfA.Add(item);
            }
        }

        /// <summary>
        /// Whether an item in the A ^ B set should not be.
        /// </summary>
        private bool IntersectionNotInBothSets(T item)
        {
            return !setA.Contains(item) || !setB.Contains(item);
        }

        /// <summary>
        /// Whether an item in the B \ A set no longer belongs there.
        /// </summary>
        private bool IsInBSetNotInASet(T item)
        {
            // Despite the name, this returns true when the item should leave B \ A: it has left B
            // or now appears in A.
            return !setB.Contains(item) || setA.Contains(item);
        }

        /// <summary>
        /// Whether an item in the A \ B set no longer belongs there.
        /// </summary>
        private bool IsInASetNotInBSet(T item)
        {
            // Returns true when the item should leave A \ B: it has left A or now appears in B.
            return !setA.Contains(item) || setB.Contains(item);
        }

        /// <summary>
        /// Whether an item of B is not in A.
        /// </summary>
        private bool ItemNotInASet(T item)
        {
            return !setA.Contains(item);
        }

        /// <summary>
        /// Whether a B item is not already in the B \ A set.
        /// </summary>
        private bool NotInRelativeComplementOfA(T item)
        {
            return !RelativeComplementOfA.Contains(item);
        }

        /// <summary>
        /// Responds to changes to the A set.
        /// </summary>
        private void SetACollectionChanged(object sender, NotifyCollectionChangedEventArgs _)
        {
            // Any change, even a Reset or Move, triggers a full recompute instead of an
            // incremental update.
            PropagateChanges();
        }

        /// <summary>
        /// Responds to changes to the B set.
        /// </summary>
        private void SetBCollectionChanged(object sender, NotifyCollectionChangedEventArgs _)
        {
            PropagateChanges();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing">If true, dispose of managed and unmanaged resources. If false, do not call Dispose for any referenced objects.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (setA != null)
                    {
                        setA.CollectionChanged -= SetACollectionChanged;
                    }
                    if (setB != null)
                    {
                        setB.CollectionChanged -= SetBCollectionChanged;
                    }
                    // The set references are kept; only the derived results are emptied, and those
                    // clears still notify bound listeners.
                    Intersection.Clear();
                    RelativeComplementOfA.Clear();
                    RelativeComplementOfB.Clear();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
