/*
 * Lets subclasses write formatted trace events through an optional ITracingContext. Dispose runs
 * ResolveForm(true), which clears that context, so tracing stops and the prefix reads DISPOSED.
 * Subclasses override ResolveForm to drop their own references, then call the base.
 */
namespace WelveZo.Device
{
  using System;
  using System.Diagnostics;

  /// <summary>
  /// Base for disposable objects that trace through a tracing context.
  /// </summary>
  /// <seealso cref="IDisposable" />
  internal abstract class TraceEmitter : IDisposable
  {
    protected internal ITracingContext TracingContext
    {
      get
      {
        return tracingContext;
      }

      internal set
      {
        tracingContext = value;
      }
    }

    protected TraceEmitter()
    {
    }

    public void Dispose()
    {
      ResolveForm(true);
    }

    protected string OpenSolution
    {
      get
      {
        ITracingContext tracingContext = TracingContext;
        // Read again on each call, so the prefix shows whether the context is still set.
        return tracingContext == null ? "DISPOSED" : tracingContext.HideFunction;
      }
    }

    protected void ExitDevice(
      TraceEventType eventType,
      string format,
      params object[] args)
    {
      ITracingContext session = TracingContext;
      // With no context, or a context without a TraceSource, the event is dropped without error.
      if (session == null)
      {
        return;
      }

      TraceSource traceSource = session.ResolveStream;
      if (traceSource == null)
      {
        return;
      }

      // The event id is always 0, and the format gets the context's HideFunction text and a space
      // in front.
      traceSource.TraceEvent(
        eventType,
        0,
        OpenSolution + " " + format,
        args);
    }

    protected virtual void ResolveForm(bool disposing)
    {
      if (disposing)
      {
        TracingContext = null;
      }
    }
    private ITracingContext tracingContext;
  }
}
