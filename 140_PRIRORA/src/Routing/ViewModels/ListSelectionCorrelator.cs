/*
 * Holds the highest list index and a delegate that returns the list for a given index. It creates
 * a ListSelectionChange for a change on any list from 0 to MaxListIndex. Each change it creates
 * keeps a reference back to this correlator and looks lists up through the delegate.
 */
using System;
using System.Collections.Generic;

namespace Routing.ViewModels
{
  /// <summary>
  /// </summary>
  internal sealed class ListSelectionCorrelator<T>
  {
    private readonly int m_MaxListIndex;
    private readonly Func<int, IList<T>> m_GetListByIndex;

    /// <summary>
    /// </summary>
    /// <param name="maxListIndex"></param>
    /// <param name="getListByIndex"></param>
    public ListSelectionCorrelator(int maxListIndex, Func<int, IList<T>> getListByIndex)
    {
      m_MaxListIndex = maxListIndex;
      m_GetListByIndex = getListByIndex;
    }

    /// <summary>
    /// </summary>
    public int MaxListIndex
    {
      get { return m_MaxListIndex; }
    }

    /// <summary>
    /// </summary>
    public Func<int, IList<T>> GetListByIndex
    {
      get { return m_GetListByIndex; }
    }

    /// <summary>
    /// </summary>
    /// <param name="listIndex"></param>
    /// <param name="addedItems"></param>
    /// <param name="removedItems"></param>
    /// <returns></returns>
    public ListSelectionChange<T> ResolveTreeNode(int listIndex, IList<T> addedItems, IList<T> removedItems)
    {
      // Rejects indexes outside 0 to MaxListIndex before a change is built. For example, with
      // MaxListIndex 2, index 3 throws and index 0 is accepted.
      if(listIndex < 0 || listIndex > MaxListIndex)
      {
        throw new ArgumentOutOfRangeException("indexOfTargetList");
      }
      return new ListSelectionChange<T>(listIndex, addedItems, removedItems, this);
    }
  }
}
