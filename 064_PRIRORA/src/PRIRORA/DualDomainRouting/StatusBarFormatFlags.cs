/*
 * Bit flags for status bar formatting, combinable with bitwise OR.
 */
using System;

namespace PRIRORA.DualDomainRouting
{
    [Flags]
    public enum StatusBarFormatFlags
    {
        None = 0,
        SpaceSeparated = 1 << 0,
        AbbreviateCompensated = 1 << 1,
        RemoveMonoLabel = 1 << 2
    }
}
