/*
 * Turns loudness meter settings events into bindable display properties: target, variance, target
 * range, offsets between absolute and display values, and the bar scale. HandleDisplay receives
 * each settings event and assigns the properties from it. Each setter raises PropertyChanged only
 * on a real change, and array properties are compared by contents. Repeating an identical event
 * therefore raises no notifications, even though fresh range arrays are built each time.
 */
namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
  using System.Linq;

  using MeterSlotsLib;

  using NetworkTypes;

  using UIFramework.Assigner;

  using UtilsLib;

  public class LoudnessMeterSettingsAssignerControlViewModel : AssignerControlViewModel
  {
    #region Private Fields

    /// <summary>
    /// Scale marks for the +18 display. These static arrays are passed out through the properties,
    /// so changing their elements would affect every instance.
    /// </summary>
    private static readonly double[] s_scale18LineMarkerValues =
      {
        -36, -32, -28, -23, -18, -15, -12, -9, -6, -3, 0, 3, 6, 9, 12, 15, 18
      };

    private static readonly double[] s_scale18TextLabelValues =
      {
        -36, -28, -18, -9, -6, -3, 0, 3, 6, 9, 18
      };

    /// <summary>
    /// Scale for the +9 display, reaching down to -42 instead of -36.
    /// </summary>
    private static readonly double[] s_scale9LineMarkerValues =
      {
        -42, -39, -36, -32, -28, -23, -18, -15, -12, -9, -6, -3, 0, 3, 6, 9
      };

    /// <summary>
    /// Text labels are a subset of the line marks above.
    /// </summary>
    private static readonly double[] s_scale9TextLabelValues =
      {
        -42, -36, -28, -18, -9, -6, -3, 0, 3, 6, 9
      };

    private double m_absoluteTarget;

    private double m_relativeTargetVariance;

    private double[] m_targetRange;

    private double m_absoluteToDisplayOffset;

    private double m_relativeToDisplayOffset;

    private MeterDisplayType m_barMeterDisplayType;

    private double[] m_barMeterScaleTextLabelValues;

    private double[] m_barMeterScaleLineMarkerValues;

    #endregion

    #region Public Properties

    public double AbsoluteTarget
    {
      get
      {
        return m_absoluteTarget;
      }
      set
      {
        // Equals is used so that two NaN values count as equal and raise no notification.
        if (!m_absoluteTarget.Equals(value))
        {
          m_absoluteTarget = value;
          OnPropertyChanged(@"AbsoluteTarget");
        }
      }
    }

    public double RelativeTargetVariance
    {
      get
      {
        return m_relativeTargetVariance;
      }
      set
      {
        if (!m_relativeTargetVariance.Equals(value))
        {
          m_relativeTargetVariance = value;
          OnPropertyChanged(@"RelativeTargetVariance");
        }
      }
    }

    public double[] TargetRange
    {
      get
      {
        return m_targetRange;
      }
      set
      {
        // Null and non-null count as different, and two non-null arrays are compared element by
        // element, so a new array with the same values raises nothing.
        if ((m_targetRange == null && value != null) || (m_targetRange != null && value == null) || (m_targetRange != null && value != null && !m_targetRange.SequenceEqual(value)))
        {
          m_targetRange = value;
          OnPropertyChanged(@"TargetRange");
        }
      }
    }

    public double AbsoluteToDisplayOffset
    {
      get
      {
        return m_absoluteToDisplayOffset;
      }
      set
      {
        if (!m_absoluteToDisplayOffset.Equals(value))
        {
          m_absoluteToDisplayOffset = value;
          OnPropertyChanged(@"AbsoluteToDisplayOffset");
        }
      }
    }

    public double RelativeToDisplayOffset
    {
      get
      {
        return m_relativeToDisplayOffset;
      }
      set
      {
        if (!m_relativeToDisplayOffset.Equals(value))
        {
          m_relativeToDisplayOffset = value;
          OnPropertyChanged(@"RelativeToDisplayOffset");
        }
      }
    }

    public MeterDisplayType BarMeterDisplayType
    {
      get
      {
        return m_barMeterDisplayType;
      }
      set
      {
        if (m_barMeterDisplayType != value)
        {
          // Set together with the matching scale arrays in HandleDisplay.
          m_barMeterDisplayType = value;
          OnPropertyChanged(@"BarMeterDisplayType");
        }
      }
    }

    public double[] BarMeterScaleTextLabelValues
    {
      get
      {
        return m_barMeterScaleTextLabelValues;
      }
      set
      {
        if ((m_barMeterScaleTextLabelValues == null && value != null) || (m_barMeterScaleTextLabelValues != null && value == null) || (m_barMeterScaleTextLabelValues != null && value != null && !m_barMeterScaleTextLabelValues.SequenceEqual(value)))
        {
          m_barMeterScaleTextLabelValues = value;
          OnPropertyChanged(@"BarMeterScaleTextLabelValues");
        }
      }
    }

    public double[] BarMeterScaleLineMarkerValues
    {
      get
      {
        return m_barMeterScaleLineMarkerValues;
      }
      set
      {
        if ((m_barMeterScaleLineMarkerValues == null && value != null) || (m_barMeterScaleLineMarkerValues != null && value == null) || (m_barMeterScaleLineMarkerValues != null && value != null && !m_barMeterScaleLineMarkerValues.SequenceEqual(value)))
        {
          m_barMeterScaleLineMarkerValues = value;
          OnPropertyChanged(@"BarMeterScaleLineMarkerValues");
        }
      }
    }

    #endregion

    #region Overrides of AssignerControlViewModel

    protected override void HandleDisplay(ValueEventArgs e)
    {
      // Other event types are ignored, and no property changes.
      var settingsEvent = e as LoudnessMeterSettingsValueEventArgs;
      if (settingsEvent != null)
      {
        AbsoluteTarget = settingsEvent.AbsoluteTarget;
        RelativeTargetVariance = settingsEvent.RelativeTargetVariance;

        // Absolute mode shifts absolute values by the target and centres the range on zero: with
        // target -23 and variance 2, the offset is -23 and the range is [-2, 2].
        if (settingsEvent.DisplayMode == LoudnessDisplayMode.Absolute)
        {
          AbsoluteToDisplayOffset = settingsEvent.AbsoluteTarget;
          RelativeToDisplayOffset = 0.0;
          TargetRange = new[] { -settingsEvent.RelativeTargetVariance, settingsEvent.RelativeTargetVariance };
        }
        else
        {
          // The other mode keeps the range in absolute units and shifts relative values instead:
          // with target -23 and variance 2, the range is [-25, -21] and the relative offset is 23.
          AbsoluteToDisplayOffset = 0.0;
          RelativeToDisplayOffset = -settingsEvent.AbsoluteTarget;
          TargetRange = new[] { settingsEvent.AbsoluteTarget - settingsEvent.RelativeTargetVariance, 
                                settingsEvent.AbsoluteTarget + settingsEvent.RelativeTargetVariance };
        }

        // Only 9 and 18 are handled; any other value leaves the previous display type and scale in
        // place.
        switch (settingsEvent.ScaleMaxRelativeToTarget)
        {
          case 9:
            BarMeterDisplayType = MeterDisplayType.LoudnessPlus9;
            BarMeterScaleLineMarkerValues = s_scale9LineMarkerValues;
            BarMeterScaleTextLabelValues = s_scale9TextLabelValues;
            break;
          case 18:
            BarMeterDisplayType = MeterDisplayType.LoudnessPlus18;
            BarMeterScaleLineMarkerValues = s_scale18LineMarkerValues;
            BarMeterScaleTextLabelValues = s_scale18TextLabelValues;
            break;
        }
      }
    }

    #endregion
  }
}
