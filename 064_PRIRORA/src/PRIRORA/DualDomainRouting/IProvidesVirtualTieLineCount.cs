/*
 * Exposes a virtual tie line count as a ushort, with a change event.
 */
using System;

namespace PRIRORA.DualDomainRouting
{
    public interface IProvidesVirtualTieLineCount
    {
        ushort Count { get; }

        event EventHandler CountChanged;
    }
}
