/*
 * Read-only view naming a slot by sub-host ID, index and name.
 */
using PRIRORA.ConsoleIO;

namespace ConsoleIO
{
    internal interface SelectionSet
    {
        SubHostID SubHostId { get; }
        int SlotIndex { get; }
        string SlotName { get; }
    }
}
