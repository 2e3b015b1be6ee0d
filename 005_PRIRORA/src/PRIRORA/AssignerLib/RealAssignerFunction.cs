/*
 * Base for functions whose value is a real number within a range. It keeps min, max, acceleration
 * thresholds and an inverted flag, and writes them into a RealPrepareEventArgs each time prepare
 * data is collated. The travel and scaled ranges both receive the same min and max. UpdateMinMax
 * changes the range and re-prepares immediately; SetInverted re-prepares only when the caller
 * asks.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public abstract class RealAssignerFunction : DisableableAssignerFunction
  {
    /// <summary>
    /// Default to NaN and are passed to the prepare data unchanged.
    /// </summary>
    private readonly double m_accelerateBelow;
    private readonly double m_accelerateAbove;
    private bool m_inverted;
    private double m_minValue;

    protected double MinValue
    {
      get
      {
        return m_minValue;
      }
      private set
      {
        m_minValue = value;
      }
    }

    private double m_maxValue;

    protected double MaxValue

    {
      get
      {
        return m_maxValue;
      }
      private set
      {
        m_maxValue = value;
      }
    }

    protected RealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
     DisplayAs displayAs, double initialValue, double minValue, double maxValue, double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, InputValidity inputValid = InputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None, LedColourType baseColour = LedColourType.None, bool inverted = false)
      : base(name, regularity, regular, index, displayAs, new RealValueEventArgs(initialValue), inputValid, OutputValidity.Valid,
              displayUnits, baseColour)
    {
      MinValue = minValue;
      MaxValue = maxValue;
      m_accelerateBelow = accelerateBelow;
      m_accelerateAbove = accelerateAbove;
      m_inverted = inverted;
    }

    /// <summary>
    /// Does nothing when the flag is unchanged, even if prepareAgain is true. With prepareAgain
    /// false, the new flag reaches displays at the next prepare.
    /// </summary>
    public void SetInverted(bool inverted, bool prepareAgain = false)
    {
      if (m_inverted != inverted)
      {
        m_inverted = inverted;
        if (prepareAgain)
        {
          PrepareAgain();
        }
      }
    }

    /// <summary>
    /// Sets both limits without checking that min is not above max, then re-prepares so displays
    /// get the new range.
    /// </summary>
    protected void UpdateMinMax(double min, double max)
    {
      MinValue = min;
      MaxValue = max;

      PrepareAgain();
    }

    protected override void CollatePrepareData()
    {
      // Created only when absent. A subclass that has already set a derived type, as the scroll
      // subclass does, keeps its object. PrepareData must be a RealPrepareEventArgs or a subclass,
      // or the cast below yields null.
      if (PrepareData == null)
      {
        PrepareData = new RealPrepareEventArgs();
      }

      RealPrepareEventArgs realPrepareData = PrepareData as RealPrepareEventArgs;
      realPrepareData.TravelMin = realPrepareData.ScaledMin = MinValue;
      realPrepareData.TravelMax = realPrepareData.ScaledMax = MaxValue;
      realPrepareData.AccelerateBelow = m_accelerateBelow;
      realPrepareData.AccelerateAbove = m_accelerateAbove;
      realPrepareData.TravelInverted = m_inverted;

      // Called after the real fields are filled, so the base collation works on completed range
      // data.
      base.CollatePrepareData();
    }
  }
}
