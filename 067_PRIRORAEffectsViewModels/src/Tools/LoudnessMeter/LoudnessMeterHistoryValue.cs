/*
 * Holds one history point: a loudness value and the time that LoudnessMeterHistoryBuffer
 * accumulates back from the newest sample.
 */
namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
  using System;

  public class LoudnessMeterHistoryValue
  {
    private double m_value;

    private TimeSpan m_time;

    public double Value
    {
      get
      {
        return m_value;
      }
      set
      {
        m_value = value;
      }
    }

    public TimeSpan Time
    {
      get
      {
        return m_time;
      }
      set
      {
        m_time = value;
      }
    }
  }
}
