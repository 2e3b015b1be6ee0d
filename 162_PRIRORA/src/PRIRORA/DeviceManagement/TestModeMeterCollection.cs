/*
 * Collects named segment counts for test-mode meters. Every constructor chains to the
 * MeterControlInfo-array constructor, which copies its input into the read-only list.
 * TotalSegments sums NumSegments over all entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DeviceManagement
{
  public class TestModeMeterCollection
  {
    private readonly IReadOnlyList<MeterControlInfo> m_meterControlInfos;

    public TestModeMeterCollection() : this(new MeterControlInfo[0])
    {
    }

    public TestModeMeterCollection(MeterInfo meterInfo) : this(new MeterControlInfo(meterInfo))
    {
    }

    public TestModeMeterCollection(MeterControlInfo meterControlInfo) : this(new[] { meterControlInfo })
    {
    }

    /// <summary>
    /// Each MeterInfo becomes its own entry. For example, meters with 8 and 12 segments give two
    /// entries and TotalSegments 20.
    /// </summary>
    public TestModeMeterCollection(params MeterInfo[] meterInfos) : 
      this(meterInfos.Select(x => new MeterControlInfo(x)).ToArray())
    {
    }

    public TestModeMeterCollection(params MeterControlInfo[] meterControlInfos)
    {
      // ToArray copies the array, so later changes to the caller's array do not affect the
      // collection.
      m_meterControlInfos = meterControlInfos.ToArray();
    }

    public int TotalSegments => MeterControlInfos.Sum(x => x.NumSegments);

    public IReadOnlyList<MeterControlInfo> MeterControlInfos => m_meterControlInfos;

    public class MeterControlInfo
    {
      private readonly string m_name;
      private readonly int m_numSegments;

      public MeterControlInfo(string name, int numSegments)
      {
        m_name = name;
        m_numSegments = numSegments;
      }
      
      public MeterControlInfo(MeterInfo meterInfo) : this(meterInfo.Name, meterInfo.SegmentCount)
      {
      }

      /// <summary>
      /// Merges several meters into one entry with the summed count. For example, 8 plus 12 gives
      /// one 20-segment entry under the given name.
      /// </summary>
      public MeterControlInfo(string name, params MeterInfo[] meterInfos) : 
        this(name, meterInfos.Sum(x => x.SegmentCount))
      {
      }

      public string Name => m_name;

      public int NumSegments => m_numSegments;
    }
  }
}
