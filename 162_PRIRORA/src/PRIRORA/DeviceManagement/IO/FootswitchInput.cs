/*
 * Filters raw footswitch values before passing them to whatever handler is registered on this
 * object. The constructor registers this object as the given TileInput's handler, so events go
 * from TileInput to HandleEvent here and then to m_fsInputHandler. The first event after
 * construction or InitOnTileConnection is only logged to identify the switch. After that, non-zero
 * values are dropped until a zero has been seen. InitOnTileConnection clears both flags so this
 * sequence starts again.
 */
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.IO
{
  public class FootswitchInput : IReportsTileInput, IHandlesTileInput
  {
    private static readonly SeverityTraceSource TraceSource = 
      new SeverityTraceSource("FootswitchInput", SourceLevels.Information);

    private IHandlesTileInput m_fsInputHandler;

    private readonly string m_switchDiagLabel;

    private bool m_releaseDetected;

    private bool m_switchId;

    public FootswitchInput(TileInput switchTileInput, string switchDiagLabel)
    {
      m_switchId = false;
      m_releaseDetected = false;
      m_switchDiagLabel = switchDiagLabel;
      switchTileInput.SetTileInputHandler(this);
    }

    void IReportsTileInput.SetTileInputHandler(IHandlesTileInput handler)
    {
      m_fsInputHandler = handler;
    }

    void IHandlesTileInput.HandleEvent(int num)
    {
      if (!m_switchId)
      {
        TraceSource.TraceEvent(TraceEventType.Information, "{0} detected as {1}", 
          m_switchDiagLabel, num == 0 ? "normally-closed switch (or not present with mono jack in other socket)" : 
          "not present (or unsupported normally-open switch)");
        m_switchId = true;
      }
      else if (!m_releaseDetected && num != 0)
      {
        TraceSource.TraceEvent(TraceEventType.Verbose, 
          "{0}: Ignoring initial press as no previous release has been received", m_switchDiagLabel);
      }
      else
      {
        TraceSource.TraceEvent(TraceEventType.Verbose, "{0}: Passing on footswitch input {1}", 
          m_switchDiagLabel, num);
        m_fsInputHandler?.HandleEvent(num);
      }

      // This runs after the branches, so the zero that identifies the switch also counts as a
      // release. For example, events 0 then 1 pass the 1 on, while events 1 then 1 drop the second
      // 1 until a 0 arrives.
      m_releaseDetected |= num == 0;
    }

    public void InitOnTileConnection()
    {
      TraceSource.TraceEvent(TraceEventType.Verbose, 
        "{0}: Resetting footswitch on tile connection", m_switchDiagLabel);
      m_releaseDetected = false;
      m_switchId = false;
    }
  }
}
