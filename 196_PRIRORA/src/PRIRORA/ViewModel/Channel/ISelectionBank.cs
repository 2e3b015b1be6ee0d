/*
 * Groups selection strips into a bank that callers can enumerate.
 */
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Channel
{
    public interface ISelectionBank
    {
        IEnumerable<ISelectionStrip> Strips { get; }
    }
}
