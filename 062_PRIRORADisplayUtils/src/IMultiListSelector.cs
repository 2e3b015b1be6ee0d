/*
 * A selector over several lists. RefreshSelections takes one list's index with its added and
 * removed items.
 */
using System;
using System.Collections;

namespace PRIRORA.DisplayUtils
{
    public interface IMultiListSelector
    {
        void RefreshSelections(int listIndex, IList added, IList removed);
        event EventHandler SelectionsChanged;
    }
}
