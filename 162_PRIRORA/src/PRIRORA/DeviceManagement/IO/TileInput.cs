/*
 * Forwards each raw input value to at most one registered handler. On every event it also resets a
 * static inactivity counter, whether or not a handler is set.
 */
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.DeviceManagement.IO
{
  public class TileInput : IReportsTileInput
  {
    private IHandlesTileInput m_handler;

    /// <summary>
    /// Shared by every TileInput, so input on any tile resets the same count.
    /// </summary>
    private static readonly InputInactivityCounter s_inputInactivityCounter = new InputInactivityCounter();

    public static InputInactivityCounter InputInactivityCounter => s_inputInactivityCounter;

    public void SetTileInputHandler(IHandlesTileInput handler)
    {
      m_handler = handler;
    }

    public void HandleEvent(int i)
    {
      m_handler?.HandleEvent(i);
      InputInactivityCounter?.ResetInactivityCount();
    }
  }
}
