/*
 * Declares a tracing contract that exposes a TraceSource, a string and a boolean flag.
 */
namespace WelveZo.Device
{
    using System.Diagnostics;

    interface ITracingContext
    {
        TraceSource ResolveStream { get; }

        string HideFunction { get; }

        bool ResolveForm { get; }
    }
}
