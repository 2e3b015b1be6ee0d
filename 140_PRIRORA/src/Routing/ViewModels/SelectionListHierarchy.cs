/*
 * Holds a chain of lists numbered from 0 up to a maximum index, each fetched on demand through a
 * supplied function, and builds SelectionsOperation objects describing a selection change in one
 * of those lists after range-checking its index.
 */
using System;
using System.Collections.Generic;

namespace Routing.ViewModels
{
    internal sealed class SelectionListHierarchy<T>
    {
        private readonly int maxListIndex;
        private readonly Func<int, IList<T>> getListByIndex;
        public SelectionListHierarchy(int maxListIndex, Func<int, IList<T>> getListByIndex)
        {
            this.maxListIndex = maxListIndex;
            this.getListByIndex = getListByIndex;
        }
        public int MaxListIndex
        {
            get { return maxListIndex; }
        }
        public Func<int, IList<T>> GetListByIndex
        {
            get { return getListByIndex; }
        }
        public SelectionsOperation<T> CreateSelectionsOperation(
            int indexOfTargetList,
            IList<T> added,
            IList<T> removed)
        {
            // MaxListIndex itself is a valid index, so a hierarchy built with 2 spans three lists
            // (0, 1 and 2).
            if (indexOfTargetList < 0 || indexOfTargetList > MaxListIndex)
            {
                throw new ArgumentOutOfRangeException("indexOfTargetList");
            }
            return new SelectionsOperation<T>(indexOfTargetList, added, removed, this);
        }
    }
}
