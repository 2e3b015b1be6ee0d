using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A request to set a path's format (196's console configuration): the format, and whether the
    /// path has DSP.
    /// </summary>
    [DataContract]
    public class SetFormatValueEventArgs : FormatIdValueEventArgs
    {
        public SetFormatValueEventArgs(FormatId formatId, bool hasDsp)
            : base(formatId)
        {
            HasDsp = hasDsp;
        }

        [DataMember] public bool HasDsp { get; private set; }
    }
}
