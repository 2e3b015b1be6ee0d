namespace PRIRORA.IONet
{
    /// <summary>
    /// Something whose state can be taken as a snapshot of type <typeparamref name="T"/>, loaded
    /// back from one, and cleared (030's MADI port, card and family controllers). DataChanged says
    /// whether the state last taken differs from the one last marked unchanged.
    /// </summary>
    public interface ISnapshotable<T>
    {
        bool DataChanged { get; }

        void ResetDataChanged();

        T CurrentSnapshot { get; }

        bool LoadSnapshot(T snapshot);

        void ClearSnapshotableData();
    }
}
