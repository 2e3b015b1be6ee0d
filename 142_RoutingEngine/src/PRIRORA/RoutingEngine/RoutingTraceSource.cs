/*
 * Exposes one static severity trace source, named for the routing engine, shared by callers.
 */
using System.Diagnostics;
using PRIRORA.Severity;
namespace PRIRORA.RoutingEngine
{
  public sealed class RoutingTraceSource
  {
    public static readonly SeverityTraceSource Trace = new SeverityTraceSource("RoutingEngine.RoutingTraceSource");
  }
}
