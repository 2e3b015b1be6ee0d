using System;

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Reports the host indices that have devices allocated, and when they change.
    /// </summary>
    public interface IReportsAllocatedIndices
    {
        int[] AllocatedIndices { get; }

        event EventHandler AllocatedIndicesChanged;
    }
}
