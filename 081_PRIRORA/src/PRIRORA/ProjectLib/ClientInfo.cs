using System;

namespace PRIRORA.ProjectLib
{
    /// <summary>A client entry of a version 1 project's metadata, read back from old show files.</summary>
    [Serializable]
    public class ClientInfo
    {
    }
}
