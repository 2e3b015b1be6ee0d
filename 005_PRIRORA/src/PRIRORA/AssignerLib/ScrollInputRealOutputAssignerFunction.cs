/*
 * Real-valued function driven by relative scroll input. Each scroll amount is added to the last
 * value, range-limited to MinValue..MaxValue and sent to the displays. m_lastValue is its only
 * state. The owner can reset the value and the range together with UpdateValueAndMinMax. Prepare
 * data is a SendScrollReceiveRealPrepareEventArgs, whose range fields the base class fills.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
  public class ScrollInputRealOutputAssignerFunction : RealAssignerFunction
  {
    public ScrollInputRealOutputAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
      DisplayAs displayAs, double initialValue, double minValue, double maxValue, string[] legends = null)
      : base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue)
    {
      m_lastValue = initialValue;
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    /// <summary>
    /// Starts at the initial value passed to the constructor, so the first scroll
    /// counts from that value.
    /// </summary>
    private double m_lastValue;

    private static readonly SeverityTraceSource s_trace =
        new SeverityTraceSource("ScrollInputRealOutputAssignerFunction", SourceLevels.Warning);

    protected internal override void Input(ValueEventArgs e)
    {
      ScrollValueEventArgs scrollArgs = e as ScrollValueEventArgs;
      if (scrollArgs == null)
      {
        // Any other args type is logged as a warning and dropped, leaving the value unchanged.
        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Input received unexpected args {e}. Expected ScrollValueEventArgs args");
        return;
      }

      double newValue = m_lastValue + scrollArgs.ScrollValue;
      m_lastValue = newValue.RangeLimit(MinValue, MaxValue);
      SendToDisplays(new RealValueEventArgs(m_lastValue));
    }

    /// <summary>
    /// Clamps the new value to the new range before sending it, then re-prepares with that range.
    /// For example, 15 with range 0..10 gives 10. If min exceeds max, the max check wins: 5 with
    /// min 8 and max 3 becomes 8 and then 3.
    /// </summary>
    public void UpdateValueAndMinMax(int newValue, double min, double max)
    {
      m_lastValue = newValue;

      if (m_lastValue < min)
      {
        m_lastValue = min;
      }

      if (m_lastValue > max)
      {
        m_lastValue = max;
      }

      SendToDisplays(new RealValueEventArgs(m_lastValue));
      UpdateMinMax(min, max);
    }

    protected override void CollatePrepareData()
    {
      // Set before the base runs, so the base finds PrepareData present and fills its range fields
      // into this object.
      SendScrollReceiveRealPrepareEventArgs prepareData = PrepareData as SendScrollReceiveRealPrepareEventArgs;
      if (prepareData == null)
      {
        prepareData = new SendScrollReceiveRealPrepareEventArgs();
        PrepareData = prepareData;
      }

      base.CollatePrepareData();
    }
  }
}
