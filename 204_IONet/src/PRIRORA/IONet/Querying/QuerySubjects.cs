using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Querying
{
    /// <summary>
    /// The domains a routing query is about and their IO style: for sources, the query asks what
    /// they may be routed to; for destinations, what may feed them. (Written for the build.)
    /// </summary>
    public sealed class QuerySubjects
    {
        public QuerySubjects(IoStyle ioStyle, params Domain[] domains)
        {
            IOStyle = ioStyle;
            Domains = domains;
        }

        public IoStyle IOStyle { get; }

        public Domain[] Domains { get; }
    }
}
