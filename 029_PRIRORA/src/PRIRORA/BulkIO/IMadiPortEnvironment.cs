namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Something that provides the port name to a MADI port.
    /// </summary>
    public interface IMadiPortEnvironment
    {
        /// <summary>
        /// Gets the name of a given port based on parameters of the parent.
        /// </summary>
        /// <param name="indexOnHost">Zero-based index of the port on the parent enumeration</param>
        /// <param name="hostName">Name of the parent that would be used to determine the port name - for example the host name/IP</param>
        /// <param name="hostGrouped">True if the parent belongs to a group - for example, an audio interface may have 2 input digitalStream on Rx and 2 on Tx</param>
        /// <param name="hostGroupedIndex">The numerical enumerative of the parent in the group not including any preceding groups - for example, the enumerative of an input audio interface not including output audio digitalStream</param>
        string GetPortName(int indexOnHost, string hostName, bool hostGrouped, int hostGroupedIndex);
    }
}
