using System;

namespace PRIRORA.NetworkTypes.DirectData
{
    /// <summary>
    /// The data an assigner service hands straight to a client, passed to the handler registered for its
    /// <see cref="DirectDataType"/>. Declared here because part 006 names it; no caller reads a member yet.
    /// </summary>
    public class DirectDataEventArgs : EventArgs
    {
    }
}
