/*
 * Identifies a slot by its sub host, its index and its name.
 */
namespace ConsoleIO {
    internal interface IIdentifiesSlot {
        PRIRORA.ConsoleIO.SubHostID SubHostId { get; }
        int SlotIndex { get; }
        string SlotName { get; }
    }
}
