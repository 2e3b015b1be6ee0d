using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Severity;

namespace PRIRORA.RoutingEngine.ClientServices
{
    /// <summary>
    /// What a client service offers the sessions it holds: its trace, the router, the domain a
    /// subject stands for, and a way to send its client a message. (Implemented by the services,
    /// BaseService and AutoRouteQueryService; read by the sessions, mappers and query maintainer.)
    /// </summary>
    public interface ISessionContext
    {
        SeverityTraceSource Trace { get; }

        Router RoutingContext { get; }

        /// <summary>The domain <paramref name="subject"/> stands for, or null.</summary>
        Domain ConvertSubjectToDomain(Subject subject);

        void SendMessage(MsgEventArgs message);
    }
}
