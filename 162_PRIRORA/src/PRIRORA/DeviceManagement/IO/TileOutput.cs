/*
 * Base for tile outputs. It holds the device, output number and a per-instance lock, and gives
 * each instance a unique id from an interlocked counter.
 */
using System.Threading;

namespace PRIRORA.DeviceManagement.IO
{
  public abstract class TileOutput
  {
    private static int s_counter;
    protected readonly int m_outputId;
    protected readonly PriroraDevice m_tile;
    protected readonly int m_num;
    protected readonly object m_lockObject;
    
    public abstract void Resend();
    
    protected TileOutput(PriroraDevice tile, int num)
    {
      m_outputId = Interlocked.Increment(ref s_counter);
      m_tile = tile;
      m_num = num;
      m_lockObject = new object();
    }
    
    public int Num => m_num;

    /// <summary>
    /// For example, message code 5 on output id 3 gives "5_3". The key stays distinct even when two
    /// outputs share m_num.
    /// </summary>
    public string GetMessageKey(byte messageCode)
    {
      return $"{messageCode}_{m_outputId}";
    }
  }
}
