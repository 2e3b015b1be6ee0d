namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
  using System;

  using UtilsLib;

  /// <summary>
  /// Ring buffer of one meter's readings over the last three minutes, one slot per refresh tick,
  /// with an ordered copy for drawing.
  /// </summary>
  public class LoudnessMeterHistoryBuffer
  {
    private const double InitValue = -999.0;

    public const double BufferLengthMins = 3.0;

    public const double BufferLengthMs = BufferLengthMins * 60.0 * 1000.0;

    /// <summary>
    /// Slot count follows the refresh period: at 100 ms this is 180000 / 100 = 1800 slots; a larger
    /// update period gives fewer slots.
    /// </summary>
    private static readonly int s_bufferLength = (int)(BufferLengthMs / LoudnessMeterHistoryBuffersViewModel.MeterUpdateMs);

    /// <summary>
    /// Negative time marks slots that have never been written, so a graph can tell them apart from
    /// real samples at time zero.
    /// </summary>
    private static readonly TimeSpan s_initTime = TimeSpan.FromMilliseconds(-1);

    private readonly double[] m_values = new double[s_bufferLength];

    private readonly TimeSpan[] m_times = new TimeSpan[s_bufferLength];

    // True index
    private int m_nextIndex;

    /// <summary>
    /// Null means the next write has no previous sample, so its interval is recorded as zero
    /// instead of a gap spanning a pause.
    /// </summary>
    private DateTime? m_lastWriteTime;

    // The buffer is filled from the minimum time (x = 0) to the maximum time (x = -3mins)
    private LoudnessMeterHistoryValue[] m_orderedValues;

    public LoudnessMeterHistoryBuffer()
    {
      // Must be allocated before Reset, which fills every element of this array.
      OrderedValues = new LoudnessMeterHistoryValue[s_bufferLength];

      Reset();
    }

    public LoudnessMeterHistoryValue[] OrderedValues
    {
      get
      {
        return m_orderedValues;
      }
      private set
      {
        m_orderedValues = value;
      }
    }

    /// <summary>
    /// Clears only the timing reference; stored values are kept so a paused meter still shows its
    /// history.
    /// </summary>
    public void Stop()
    {
      m_lastWriteTime = null;
    }

    public void Reset()
    {
      Stop();
      for (int x = 0; x < s_bufferLength; x++)
      {
        this.m_values[x] = InitValue;
        this.m_times[x] = new TimeSpan();
        this.OrderedValues[x] = new LoudnessMeterHistoryValue { Value = InitValue, Time = s_initTime };
      }
    }

    // Update the ordered array from the array and offset used internally
    private void CopyActivity()
    {
      TimeSpan time = new TimeSpan(0);
      // Starting at m_nextIndex takes the slot just written, because the index is bumped only
      // after this call.
      for (int i = 0, j = this.m_nextIndex; i < s_bufferLength; i++, j--)
      {
        // j is decremented from write point down to start of the array, then back up to the value after the write point
        if (j < 0)
        {
          j = s_bufferLength - 1;
        }

        this.OrderedValues[i].Value = this.m_values[j];
        this.OrderedValues[i].Time = time;

        // Time accumulates after assignment, so entry 0 is always at zero and each older entry
        // adds the gap to its newer neighbour.
        time += this.m_times[j];
      }
    }

    public void WriteNewValue(double value, DateTime timeStamp)
    {
      this.m_values[this.m_nextIndex] = value;
      this.m_times[this.m_nextIndex] = m_lastWriteTime.HasValue ? timeStamp - m_lastWriteTime.Value : new TimeSpan();

      // Copying before bumping the index keeps the newest value at position 0 of the ordered view.
      CopyActivity();

      // Bump the counter
      if (++this.m_nextIndex >= s_bufferLength)
      {
        this.m_nextIndex = 0;
      }

      m_lastWriteTime = timeStamp;
    }
  }
}
