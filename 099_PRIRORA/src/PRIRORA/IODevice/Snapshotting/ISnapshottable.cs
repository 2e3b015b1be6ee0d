/*
 * A numbered component that captures its state as a dictionary and applies a Snapshot, returning a
 * bool.
 */
namespace PRIRORA.IODevice.Snapshotting
{
    using System.Collections.Generic;

    public interface ISnapshottable
    {
        ushort Number { get; }

        Dictionary<object, object> TakeSnapshot();

        bool ApplySnapshot(Snapshot snapshot);
    }
}
