/*
 * Holds the selection banks and records which strip was selected last.
 */
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Channel
{
    public interface ISelectionManager
    {
        IEnumerable<ISelectionBank> Banks { get; }
        ISelectionStrip LastSelectedStrip { get; set; }
    }
}
