/*
 * Describes one selection change on one list in a chain of indexed lists: the items added, the
 * items removed, and the index of the list that changed. The constructor decides once whether the
 * change counts as a real change. The navigation properties ask the shared ListSelectionCorrelator
 * for the target list, the parent list (index minus one) and the child list (index plus one).
 * Index 0 has no parent, and the correlator's MaxListIndex has no child. Dispose releases the item
 * lists and the correlator reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Routing.ViewModels
{
  /// <summary>
  /// </summary>
  internal sealed class ListSelectionChange<T> : DisposableObject
  {
    private readonly int m_IndexOfTargetList;
    private ListSelectionCorrelator<T> m_Correlator;
    private IList<T> m_AddedItems;
    private IList<T> m_RemovedItems;
    private bool m_RepresentsAnyChange;

    /// <summary>
    /// </summary>
    /// <param name="indexOfTargetList"></param>
    /// <param name="addedItems"></param>
    /// <param name="removedItems"></param>
    /// <param name="correlator"></param>
    internal ListSelectionChange(int indexOfTargetList, IList<T> addedItems, IList<T> removedItems, ListSelectionCorrelator<T> correlator)
    {
      m_IndexOfTargetList = indexOfTargetList;
      m_AddedItems = addedItems;
      m_RemovedItems = removedItems;
      m_Correlator = correlator;
      // A pure removal is not a change. For example, 0 added and 2 removed gives false.
      if (addedItems.Count == 0 && removedItems.Count > 0)
      {
        RepresentsAnyChange = false;
        return;
      }
      // Equal counts where every added item was also removed, including both empty, leave the
      // selection set unchanged. For example, added [a,b] with removed [b,a] gives false, while
      // added [a] with removed [b] gives true.
      if (addedItems.Count == removedItems.Count &&
          (addedItems.Count == 0 || addedItems.All(item => removedItems.Contains(item))))
      {
        RepresentsAnyChange = false;
        return;
      }
      RepresentsAnyChange = true;
    }

    /// <summary>
    /// </summary>
    public bool RepresentsAnyChange
    {
      get { return m_RepresentsAnyChange; }
      private set { m_RepresentsAnyChange = value; }
    }

    /// <summary>
    /// </summary>
    public T MostRecentSelection
    {
      // The last added item counts as the most recent. With nothing added the result is
      // default(T), which is null for reference types.
      get { return m_AddedItems.Count > 0 ? m_AddedItems[m_AddedItems.Count-1] : default(T); }
    }

    /// <summary>
    /// </summary>
    public int IndexOfTargetList
    {
      get { return m_IndexOfTargetList; }
    }

    /// <summary>
    /// </summary>
    public IList<T> TargetList
    {
      // Looked up through the correlator's delegate on every read, so it returns whatever list the
      // delegate currently gives for this index.
      get { return m_Correlator.GetListByIndex(m_IndexOfTargetList); }
    }

    /// <summary>
    /// </summary>
    public bool TargetListIsValid
    {
      get
      {
        var targetList = TargetList;
        // A target list is valid only when it exists and has at least one item.
        return targetList != null && targetList.Count > 0;
      }
    }

    /// <summary>
    /// </summary>
    public bool TargetListHasParent
    {
      get { return m_IndexOfTargetList != 0; }
    }

    /// <summary>
    /// </summary>
    public int IndexOfParentList
    {
      get
      {
        if(TargetListHasParent == false)
        {
          // Index 0 is the top list, so asking for its parent index throws. ParentList returns
          // null in that case instead.
          throw new InvalidOperationException();
        }
        return IndexOfTargetList - 1;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public IList<T> ParentList
    {
      get { return TargetListHasParent ? m_Correlator.GetListByIndex(IndexOfParentList) : null; }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool TargetListHasChild
    {
      // The list at the correlator's MaxListIndex is the last one. ChildList returns null there
      // rather than throwing as IndexOfChildList does.
      get { return m_IndexOfTargetList != m_Correlator.MaxListIndex; }
    }

    /// <summary>
    /// 
    /// </summary>
    public int IndexOfChildList
    {
      get
      {
        if(TargetListHasChild == false)
        {
          throw new InvalidOperationException();
        }
        return IndexOfTargetList + 1;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public IList<T> ChildList
    {
      get { return TargetListHasChild ? m_Correlator.GetListByIndex(IndexOfChildList) : null; }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool ExitPage(T item)
    {
      // True when the item was just added. ResolveTreeNode uses this to keep newly added
      // selections.
      return m_AddedItems.Contains(item);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool JoinStore(T item)
    {
      // True when the item is among the removed items.
      return m_RemovedItems.Contains(item);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return string.Format("listIndex={0}, added={1}, removed={2})", 
        IndexOfTargetList, 
        m_AddedItems.AsString(),
        m_RemovedItems.AsString());
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // Releases the lists and the correlator, which TargetList, ParentList and ChildList read
          // through.
          m_AddedItems = null;
          m_RemovedItems = null;
          m_Correlator = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }
}
