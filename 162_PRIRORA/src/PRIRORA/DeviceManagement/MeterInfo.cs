/*
 * Holds a meter name and its dB segment values. The derived properties read the first and last
 * entries, and InitialMeterdB sits 1 dB below the first, so −60 gives −61. With Segments null or
 * empty, the derived properties throw.
 */
using System.Linq;

namespace PRIRORA.DeviceManagement
{
  public class MeterInfo : IHasMeterRangeInfo
  {
    private string m_name;
    private double[] m_segments;

    public MeterInfo()
    {
    }

    public string Name
    {
      get { return m_name; }
      set { m_name = value; }
    }

    public double[] Segments
    {
      get { return m_segments; }
      set { m_segments = value; }
    }

    public int SegmentCount => Segments.Length;

    public double MinMeterdB => Segments.First();

    public double MaxMeterdB => Segments.Last();

    public double InitialMeterdB => MinMeterdB - 1.0;
  }
}
