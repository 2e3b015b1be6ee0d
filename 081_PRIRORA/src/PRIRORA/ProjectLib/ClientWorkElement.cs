/*
 * Runs a single ClientWorkRequest against one proxy client as a leaf work element. DoTheWork
 * copies the element's input data into the request and applies this element's Priority if one is
 * set. It then hands the request to the proxy and copies the request's output data back. If
 * processing fails, the request's status string becomes the user error message and the exception
 * is rethrown. The file also defines an InvalidOperationException subtype that carries the
 * ElementInfo of the failing element.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using PRIRORA.Severity;

namespace PRIRORA.ProjectLib
{
  public class ClientWorkElement : WorkElement
  {
    private ProxyClient proxy;

    public ClientWorkElement([NotNull] WorkElement parentElement, ProxyClient proxy, [NotNull] ClientWorkRequest clientRequest)
      : base(parentElement, clientRequest.Description)
    {
      Proxy = proxy;
      ClientWorkRequest = clientRequest;
    }

    private static readonly SeverityTraceSource trace =
            new SeverityTraceSource(nameof(ClientWorkElement));

    public ProxyClient Proxy
    {
      get { return proxy; }
      protected set { proxy = value; }
    }

    private ClientWorkRequest clientWorkRequest;

    public ClientWorkRequest ClientWorkRequest
    {
      get { return clientWorkRequest; }
      private set { clientWorkRequest = value; }
    }

    protected override void DoTheWork()
    {
      trace.TraceEvent(TraceEventType.Information,
                           0,
                           "DoTheWork called on proxy {0} with request type {1}",
                           Proxy, ClientWorkRequest.GetType());

      // The inputs are appended, not replaced, so any data the request already holds stays in
      // place.
      ClientWorkRequest.InputData.AddRange(InputData);
      try
      {
        // With no priority on this element, the request keeps whatever priority it was created
        // with.
        if (Priority.HasValue)
        {
          ClientWorkRequest.Priority = Priority;
        }
        Proxy.ProcessRequest(ClientWorkRequest);
      }
      catch (Exception)
      {
        // The failure is recorded as the request's own status text before the exception is
        // rethrown unchanged.
        UserErrorMessage = ClientWorkRequest.StatusString;
        throw;
      }
      // This is reached only when ProcessRequest returns normally, so a failed request contributes
      // no output data.
      OutputData.AddRange(ClientWorkRequest.OutputData);
    }

    protected override void AddChildWorkElement(WorkElement child)
    {
      // Any attempt to attach a child throws, which keeps this element a leaf.
      throw new InvalidOperationException("Cannot create derived WorkElements from ClientWorkElement");
    }
  }

  [Serializable]
  internal class WorkElementInvalidOperationException : InvalidOperationException
  {
    public WorkElementInvalidOperationException(string message, ElementInfo info)
      : base(message)
    {
      this.SourceElementInfo = info;
    }

    public WorkElementInvalidOperationException(string message, ElementInfo info, Exception innerException)
      : base(message, innerException)
    {
      this.SourceElementInfo = info;
    }

    public ElementInfo SourceElementInfo { get; set; }
  }
}
