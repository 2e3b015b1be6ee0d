/*
 * A WPF meter control draws loudness as a momentary bar, short-term and integrated level lines,
 * momentary and short-term peak lines, a loudness range bar and a band around the target. Each of
 * the seven quantities lives in its own MeteredValue, fed by the first entry of the matching
 * SourceInfo list property. One static DispatcherTimer serves every instance: each loaded, visible
 * meter hooks its Refresh handler, which refreshes all values and then re-lays out the elements.
 * Layout maps a value to a fill fraction through MeterTableScale.GetMeterFill for the current
 * ScaleType, then to whole pixels of meterBarRow's actual height. The control also publishes
 * overload flags and the integrated value's position against the target so that styles can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib.Ranges;
using TextBlock = System.Windows.Controls.TextBlock;

namespace PRIRORA.GUIFramework.Assigner.Meters;

/// <summary>
///     Bar and level meter for loudness, reliant on <see cref="TargetedMeterScale" />
///     <para />
///     Expected Scale Types: <see cref="MeterDisplayType.LoudnessPlus9" />,
///     <see cref="MeterDisplayType.LufsShortBarsRelative" />
/// </summary>
public partial class LoudnessMSIBarMeter : MeterBarControl
{
    #region Private Enums

    /// <summary>
    /// Keys of meteredValues, one per displayed quantity; each member also needs a case in
    /// GetSourceInfo and a SourceInfo property to receive data.
    /// </summary>
    private enum LoudnessValue
    {
        M,
        MPeak,
        S,
        SPeak,
        I,
        RangeMin,
        RangeMax
    }

    #endregion

    #region Position Relative To Target Enum

    /// <summary>
    /// Unknown is only the property default; UpdateMeter always picks one of the other three.
    /// </summary>
    public enum PositionRelativeToTarget
    {
        Unknown,
        Below,
        Within,
        Above
    }

    #endregion

    #region Fields

    /// <summary>
    /// Shared by all instances and started in the static constructor, so it ticks whether or not
    /// any meter is subscribed.
    /// </summary>
    private static readonly DispatcherTimer s_refreshTimer;

    /// <summary>
    /// Built once per instance with one entry for every LoudnessValue member, each configured by
    /// CreateMeteredValue.
    /// </summary>
    private readonly Dictionary<LoudnessValue, MeteredValue> meteredValues = ((LoudnessValue[])Enum.GetValues(typeof(LoudnessValue))).Cast<LoudnessValue>().ToDictionary(x => x, _ => CreateMeteredValue(_));

    /// <summary>
    /// Thickness is a struct, so these fields are edited by ref in UpdateLevelLine and
    /// UpdatePeakLine and then assigned to the element's Margin as a copy; Left and Right stay
    /// zero.
    /// </summary>
    private Thickness shortTermMargin = new(0d);

    private Thickness shortTermPeakMargin = new(0d);

    private Thickness momentaryPeakMargin = new(0d);

    private Thickness integratedMargin = new(0d);

    /// <summary>
    /// Reused by UpdateTargetRange, which overwrites only Top and Bottom.
    /// </summary>
    private Thickness targetRangeMargin = new(0d);

    #endregion

    #region DependencyProperties

    public static readonly DependencyProperty BrushMProperty = DependencyProperty.Register(
        nameof(BrushM),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty BrushSProperty = DependencyProperty.Register(
        nameof(BrushS),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty BrushIUnderTargetProperty = DependencyProperty.Register(
        nameof(BrushIUnderTarget),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty BrushIWithinTargetProperty = DependencyProperty.Register(
        nameof(BrushIWithinTarget),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty BrushOverTargetProperty = DependencyProperty.Register(
        nameof(BrushOverTarget),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty BrushScaleUnderTargetProperty = DependencyProperty.Register(
        nameof(BrushScaleUnderTarget),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty BrushTargetRangeProperty = DependencyProperty.Register(
        nameof(BrushTargetRange),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.Black));

    public static readonly DependencyProperty BrushLraProperty = DependencyProperty.Register(
        nameof(BrushLra),
        typeof(Brush),
        typeof(LoudnessMSIBarMeter),
        new(Brushes.White));

    public static readonly DependencyProperty LabelTextStyleProperty = DependencyProperty.Register(
        nameof(LabelTextStyle),
        typeof(Style),
        typeof(LoudnessMSIBarMeter),
        new(default(Style)));

    /// <summary>
    /// Passing only a null callback gives this Style a null default and no change handling; the two
    /// double[] scale properties below are registered the same way.
    /// </summary>
    public static readonly DependencyProperty MeterScaleTextStyleProperty = DependencyProperty.Register(
        nameof(MeterScaleTextStyle),
        typeof(Style),
        typeof(LoudnessMSIBarMeter),
        new(default(PropertyChangedCallback)));

    /// <summary>
    /// The callback runs only when a different list is assigned, so adding to or changing the
    /// current list in place does not reach the MeteredValue; the six properties below follow the
    /// same pattern for their own key.
    /// </summary>
    public static readonly DependencyProperty SourceInfoMProperty = DependencyProperty.Register(
        nameof(SourceInfoM),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.M)));

    public static readonly DependencyProperty SourceInfoMPeakProperty = DependencyProperty.Register(
        nameof(SourceInfoMPeak),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.MPeak)));

    public static readonly DependencyProperty SourceInfoSProperty = DependencyProperty.Register(
        nameof(SourceInfoS),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.S)));

    public static readonly DependencyProperty SourceInfoSPeakProperty = DependencyProperty.Register(
        nameof(SourceInfoSPeak),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.SPeak)));

    public static readonly DependencyProperty SourceInfoIProperty = DependencyProperty.Register(
        nameof(SourceInfoI),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.I)));

    public static readonly DependencyProperty SourceInfoRangeMinProperty = DependencyProperty.Register(
        nameof(SourceInfoRangeMin),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.RangeMin)));

    public static readonly DependencyProperty SourceInfoRangeMaxProperty = DependencyProperty.Register(
        nameof(SourceInfoRangeMax),
        typeof(List<SingleMeterBarInfo>),
        typeof(LoudnessMSIBarMeter),
        new(default(List<SingleMeterBarInfo>), (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateSourceInfo(LoudnessValue.RangeMax)));

    /// <summary>
    /// A scale change recomputes only the target row and target band; bars and lines follow on the
    /// next timer tick or source change.
    /// </summary>
    public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register(
        nameof(ScaleType),
        typeof(MeterDisplayType),
        typeof(LoudnessMSIBarMeter),
        new(MeterDisplayType.LoudnessPlus9, (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateScaleLayout()));

    public static readonly DependencyProperty ScaleTextLabelValuesProperty = DependencyProperty.Register(
        nameof(ScaleTextLabelValues),
        typeof(double[]),
        typeof(LoudnessMSIBarMeter),
        new(default(PropertyChangedCallback)));

    public static readonly DependencyProperty ScaleLineMarkerValuesProperty = DependencyProperty.Register(
        nameof(ScaleLineMarkerValues),
        typeof(double[]),
        typeof(LoudnessMSIBarMeter),
        new(default(PropertyChangedCallback)));

    public static readonly DependencyProperty RelativeToDisplayOffsetProperty = DependencyProperty.Register(
        nameof(RelativeToDisplayOffset),
        typeof(double),
        typeof(LoudnessMSIBarMeter),
        new(0d));

    /// <summary>
    /// Each change is pushed into the Offset of every MeteredValue.
    /// </summary>
    public static readonly DependencyProperty AbsoluteTargetProperty = DependencyProperty.Register(
        nameof(AbsoluteTarget),
        typeof(double),
        typeof(LoudnessMSIBarMeter),
        new(0d, (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateOffsets()));

    /// <summary>
    /// Redraws the target band at once; UpdateMeter also uses this value to classify the integrated
    /// level.
    /// </summary>
    public static readonly DependencyProperty TargetVarianceProperty = DependencyProperty.Register(
        nameof(TargetVariance),
        typeof(double),
        typeof(LoudnessMSIBarMeter),
        new(0d, (dependencyObject, _) => ((LoudnessMSIBarMeter)dependencyObject).UpdateTargetRange()));

    /// <summary>
    /// Written by UpdateMeter on each update, from the integrated value compared with plus or minus
    /// TargetVariance.
    /// </summary>
    public static readonly DependencyProperty PositionRelativeToTargetIProperty = DependencyProperty.Register(
        nameof(PositionRelativeToTargetI),
        typeof(PositionRelativeToTarget),
        typeof(LoudnessMSIBarMeter),
        new(PositionRelativeToTarget.Unknown));

    /// <summary>
    /// Pixel height of the two peak lines, used by UpdatePeakLine when clipping at the top.
    /// </summary>
    public static readonly DependencyProperty PeakLevelLineHeightProperty = DependencyProperty.Register(
        nameof(PeakLevelLineHeight),
        typeof(double),
        typeof(LoudnessMSIBarMeter),
        new(1d));

    /// <summary>
    /// Pixel height of the short-term and integrated lines, used by UpdateLevelLine when clipping
    /// at both ends.
    /// </summary>
    public static readonly DependencyProperty LevelLineHeightProperty = DependencyProperty.Register(
        nameof(LevelLineHeight),
        typeof(double),
        typeof(LoudnessMSIBarMeter),
        new(3d));

    /// <summary>
    /// Set from the momentary peak line reaching the top, not from the momentary bar; IsOverloadedS
    /// likewise comes from the short-term peak line.
    /// </summary>
    public static readonly DependencyProperty IsOverloadedMProperty = DependencyProperty.Register(
        nameof(IsOverloadedM),
        typeof(bool),
        typeof(LoudnessMSIBarMeter),
        new(false));

    public static readonly DependencyProperty IsOverloadedSProperty = DependencyProperty.Register(
        nameof(IsOverloadedS),
        typeof(bool),
        typeof(LoudnessMSIBarMeter),
        new(false));

    /// <summary>
    /// Set from the integrated level line reaching the top of the bar area.
    /// </summary>
    public static readonly DependencyProperty IsOverloadedIProperty = DependencyProperty.Register(
        nameof(IsOverloadedI),
        typeof(bool),
        typeof(LoudnessMSIBarMeter),
        new(false));

    #endregion

    #region Public Properties

    public Brush BrushM
    {
        get => (Brush)GetValue(BrushMProperty);
        set => SetValue(BrushMProperty, value);
    }

    public Brush BrushS
    {
        get => (Brush)GetValue(BrushSProperty);
        set => SetValue(BrushSProperty, value);
    }

    public Brush BrushIUnderTarget
    {
        get => (Brush)GetValue(BrushIUnderTargetProperty);
        set => SetValue(BrushIUnderTargetProperty, value);
    }

    public Brush BrushIWithinTarget
    {
        get => (Brush)GetValue(BrushIWithinTargetProperty);
        set => SetValue(BrushIWithinTargetProperty, value);
    }

    public Brush BrushOverTarget
    {
        get => (Brush)GetValue(BrushOverTargetProperty);
        set => SetValue(BrushOverTargetProperty, value);
    }

    public Brush BrushScaleUnderTarget
    {
        get => (Brush)GetValue(BrushScaleUnderTargetProperty);
        set => SetValue(BrushScaleUnderTargetProperty, value);
    }

    public Brush BrushTargetRange
    {
        get => (Brush)GetValue(BrushTargetRangeProperty);
        set => SetValue(BrushTargetRangeProperty, value);
    }

    public Brush BrushLra
    {
        get => (Brush)GetValue(BrushLraProperty);
        set => SetValue(BrushLraProperty, value);
    }

    public Style LabelTextStyle
    {
        get => (Style)GetValue(LabelTextStyleProperty);
        set => SetValue(LabelTextStyleProperty, value);
    }

    public Style MeterScaleTextStyle
    {
        get => (Style)GetValue(MeterScaleTextStyleProperty);
        set => SetValue(MeterScaleTextStyleProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoM
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoMProperty);
        set => SetValue(SourceInfoMProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoMPeak
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoMPeakProperty);
        set => SetValue(SourceInfoMPeakProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoS
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoSProperty);
        set => SetValue(SourceInfoSProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoSPeak
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoSPeakProperty);
        set => SetValue(SourceInfoSPeakProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoI
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoIProperty);
        set => SetValue(SourceInfoIProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoRangeMin
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoRangeMinProperty);
        set => SetValue(SourceInfoRangeMinProperty, value);
    }

    public List<SingleMeterBarInfo> SourceInfoRangeMax
    {
        get => (List<SingleMeterBarInfo>)GetValue(SourceInfoRangeMaxProperty);
        set => SetValue(SourceInfoRangeMaxProperty, value);
    }

    public MeterDisplayType ScaleType
    {
        get => (MeterDisplayType)GetValue(ScaleTypeProperty);
        set => SetValue(ScaleTypeProperty, value);
    }

    public double[] ScaleTextLabelValues
    {
        get => (double[])GetValue(ScaleTextLabelValuesProperty);
        set => SetValue(ScaleTextLabelValuesProperty, value);
    }

    public double[] ScaleLineMarkerValues
    {
        get => (double[])GetValue(ScaleLineMarkerValuesProperty);
        set => SetValue(ScaleLineMarkerValuesProperty, value);
    }

    public double RelativeToDisplayOffset
    {
        get => (double)GetValue(RelativeToDisplayOffsetProperty);
        set => SetValue(RelativeToDisplayOffsetProperty, value);
    }

    public double AbsoluteTarget
    {
        get => (double)GetValue(AbsoluteTargetProperty);
        set => SetValue(AbsoluteTargetProperty, value);
    }

    public double TargetVariance
    {
        get => (double)GetValue(TargetVarianceProperty);
        set => SetValue(TargetVarianceProperty, value);
    }

    public PositionRelativeToTarget PositionRelativeToTargetI
    {
        get => (PositionRelativeToTarget)GetValue(PositionRelativeToTargetIProperty);
        set => SetValue(PositionRelativeToTargetIProperty, value);
    }

    public double PeakLevelLineHeight
    {
        get => (double)GetValue(PeakLevelLineHeightProperty);
        set => SetValue(PeakLevelLineHeightProperty, value);
    }

    public double LevelLineHeight
    {
        get => (double)GetValue(LevelLineHeightProperty);
        set => SetValue(LevelLineHeightProperty, value);
    }

    public bool IsOverloadedM
    {
        get => (bool)GetValue(IsOverloadedMProperty);
        set => SetValue(IsOverloadedMProperty, value);
    }

    public bool IsOverloadedS
    {
        get => (bool)GetValue(IsOverloadedSProperty);
        set => SetValue(IsOverloadedSProperty, value);
    }

    public bool IsOverloadedI
    {
        get => (bool)GetValue(IsOverloadedIProperty);
        set => SetValue(IsOverloadedIProperty, value);
    }


    #endregion

    #region Public Methods and Constructors

    static LoudnessMSIBarMeter()
    {
        // Send priority and IsEnabled set here mean the shared timer runs from the moment the type
        // is first used, at the interval from MeterSettings.MeterUpdateMs.
        s_refreshTimer = new(DispatcherPriority.Send) { Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs), IsEnabled = true };
    }

    public LoudnessMSIBarMeter()
    {
        // Handlers are attached before InitializeComponent, so timer hookup waits for Loaded and
        // visibility changes.
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
        IsVisibleChanged += OnIsVisibleChanged;
        InitializeComponent();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// RangeMin gets NullValue 140 and Min combination; RangeMax gets MaxSlot conversion and Max
    /// combination; every other key gets NullValue -140, Mean conversion and Max combination.
    /// </summary>
    private static MeteredValue CreateMeteredValue(LoudnessValue loudnessValue)
    {
        return new()
               {
                   NullValue = loudnessValue == LoudnessValue.RangeMin ? 140d : -140d,
                   ConversionMethod = loudnessValue == LoudnessValue.RangeMin || loudnessValue == LoudnessValue.RangeMax ? MeteredValue.SlotValueConversionMethod.MaxSlot : MeteredValue.SlotValueConversionMethod.Mean,
                   CombinationMethod = loudnessValue == LoudnessValue.RangeMin ? MeteredValue.MultiSlotCombinationMethod.Min : MeteredValue.MultiSlotCombinationMethod.Max
               };
    }

    /// <summary>
    /// Returns null for a key without a case, which leaves that value with no MeterInfo.
    /// </summary>
    private List<SingleMeterBarInfo> GetSourceInfo(LoudnessValue loudnessValue)
    {
        switch (loudnessValue)
        {
            case LoudnessValue.M: return SourceInfoM;
            case LoudnessValue.MPeak: return SourceInfoMPeak;
            case LoudnessValue.S: return SourceInfoS;
            case LoudnessValue.SPeak: return SourceInfoSPeak;
            case LoudnessValue.I: return SourceInfoI;
            case LoudnessValue.RangeMin: return SourceInfoRangeMin;
            case LoudnessValue.RangeMax: return SourceInfoRangeMax;
            default: return null;
        }
    }

    /// <summary>
    /// The row height is set first; the band itself is computed from meterBarRow's height and
    /// ScaleType.
    /// </summary>
    private void UpdateScaleLayout()
    {
        UpdateTargetRowHeight();
        UpdateTargetRange();
    }

    /// <summary>
    /// Sizes the row to the pixel position of value 0 on the scale; for example, a fill of 0.6 on a
    /// 200 px bar gives 120 px.
    /// </summary>
    private void UpdateTargetRowHeight()
    {
        belowTargetRow.Height = new(ToPixels(MeterTableScale.GetMeterFill(0d, ScaleType)));
    }

    private void UpdateOffsets()
    {
        foreach (MeteredValue value in meteredValues.Values)
        {
            value.Offset = AbsoluteTarget;
        }
    }

    /// <summary>
    /// A null or empty list clears MeterInfo; only the first entry of a longer list is used. The
    /// value is then reset and the whole meter redrawn at once instead of waiting for the next
    /// tick.
    /// </summary>
    private void UpdateSourceInfo(LoudnessValue loudnessValue)
    {
        MeteredValue value = meteredValues[loudnessValue];
        List<SingleMeterBarInfo> infoList = GetSourceInfo(loudnessValue);
        value.MeterInfo = infoList is { Count: > 0 } ? infoList[0] : null;
        value.Reset();
        UpdateMeter();
    }

    /// <summary>
    /// Rounds down to whole pixels; for example, 0.5 of 201 px gives 100. Before layout
    /// ActualHeight is 0, so every result is 0.
    /// </summary>
    private double ToPixels(double fill)
    {
        return Math.Floor(fill * meterBarRow.ActualHeight);
    }

    private double GetFill(LoudnessValue loudnessValue)
    {
        return MeterTableScale.GetMeterFill(meteredValues[loudnessValue].Value, ScaleType);
    }

    private double GetFillPixels(LoudnessValue loudnessValue)
    {
        return ToPixels(GetFill(loudnessValue));
    }

    /// <summary>
    /// Top is the space above the +TargetVariance fill and Bottom is the -TargetVariance fill less
    /// one pixel, both clamped to the bar height. For example, on a 200 px bar with fills 0.7 and
    /// 0.6, Top = 200 - 140 = 60 and Bottom = 120 - 1 = 119.
    /// </summary>
    private void UpdateTargetRange()
    {
        targetRangeMargin.Top = meterBarRow.ActualHeight - ToPixels(MeterTableScale.GetMeterFill(TargetVariance, ScaleType));
        targetRangeMargin.Top = RangeLimitHelper.RangeLimit(targetRangeMargin.Top, 0d, meterBarRow.ActualHeight);
        targetRangeMargin.Bottom = ToPixels(MeterTableScale.GetMeterFill(-TargetVariance, ScaleType)) - 1d;
        targetRangeMargin.Bottom = RangeLimitHelper.RangeLimit(targetRangeMargin.Bottom, 0d, meterBarRow.ActualHeight);
        targetRangeBar.Margin = targetRangeMargin;
    }

    /// <summary>
    /// Bottom sits at the RangeMin fill and Top at the unused space above the RangeMax fill, with
    /// no clamping; for example, fills 0.3 and 0.8 on 200 px give Bottom 60 and Top 40.
    /// </summary>
    private void UpdateLoudnessRange()
    {
        loudnessRangeBar.Margin = new()
                                  {
                                      Bottom = GetFillPixels(LoudnessValue.RangeMin),
                                      Top = ToPixels(1 - GetFill(LoudnessValue.RangeMax))
                                  };
    }

    /// <summary>
    /// Places a line so its top edge is at the value's pixel position and clips it at both ends;
    /// returns true when the line touches or passes the top.
    /// </summary>
    private bool UpdateLevelLine(ref Thickness margin, LoudnessValue loudnessValue, FrameworkElement element)
    {
        margin.Bottom = GetFillPixels(loudnessValue) - LevelLineHeight;
        double h = Math.Floor(meterBarRow.ActualHeight);
        bool atMax = false;
        // A line entirely below the bar is hidden and does not count as at maximum; for example,
        // with a 3 px line, pixel position -1 gives Bottom -4.
        if (margin.Bottom < -LevelLineHeight)
        {
            element.Height = 0d;
            margin.Bottom = 0;
        }
        else if (margin.Bottom >= h)
        {
            element.Height = 0d;
            margin.Bottom = 0;
            atMax = true;
        }
        else if (margin.Bottom < 0)
        {
            element.Height = LevelLineHeight + margin.Bottom;
            margin.Bottom = 0;
        }
        else if (margin.Bottom >= h - LevelLineHeight)
        {
            element.Height = LevelLineHeight - (h - margin.Bottom);
            atMax = true;
        }
        else if (!element.Height.Equals(LevelLineHeight))
        {
            element.Height = LevelLineHeight;
        }

        element.Margin = margin;
        return atMax;
    }

    /// <summary>
    /// Unlike UpdateLevelLine, a peak below the bar is clamped to Bottom 0 and still drawn at full
    /// height instead of hidden; returns true when the line reaches the top.
    /// </summary>
    private bool UpdatePeakLine(ref Thickness margin, LoudnessValue loudnessValue, FrameworkElement element)
    {
        margin.Bottom = GetFillPixels(loudnessValue) - PeakLevelLineHeight;
        double h = Math.Floor(meterBarRow.ActualHeight);
        bool atMax = false;
        if (margin.Bottom < 0)
        {
            margin.Bottom = 0;
        }

        // With a 1 px line on a 200 px bar, pixel position 201 gives Bottom 200 and hides the
        // line; pixel position 200 gives Bottom 199 and Height 0; both report atMax.
        if (margin.Bottom >= h)
        {
            element.Height = 0d;
            margin.Bottom = 0;
            atMax = true;
        }
        else if (margin.Bottom >= h - PeakLevelLineHeight)
        {
            element.Height = PeakLevelLineHeight - (h - margin.Bottom);
            atMax = true;
        }
        else if (!element.Height.Equals(PeakLevelLineHeight))
        {
            element.Height = PeakLevelLineHeight;
        }

        element.Margin = margin;
        return atMax;
    }

    /// <summary>
    /// Lays out every element from the current metered values. Only the momentary bar height is
    /// clamped here; the lines clip themselves, and the range bar is not clamped.
    /// </summary>
    private void UpdateMeter()
    {
        UpdateLoudnessRange();
        momentaryBar.Height = RangeLimitHelper.RangeLimit(GetFillPixels(LoudnessValue.M), 0d, meterBarRow.ActualHeight);
        UpdateLevelLine(ref shortTermMargin, LoudnessValue.S, shortTermLine);
        IsOverloadedI = UpdateLevelLine(ref integratedMargin, LoudnessValue.I, integratedLine);
        IsOverloadedM = UpdatePeakLine(ref momentaryPeakMargin, LoudnessValue.MPeak, momentaryPeakLine);
        IsOverloadedS = UpdatePeakLine(ref shortTermPeakMargin, LoudnessValue.SPeak, shortTermPeakLine);
        // Classifies the integrated value against the band around zero; with TargetVariance 1,
        // -1.5 is Below, -1 and 1 are Within, and 1.2 is Above.
        PositionRelativeToTargetI = meteredValues[LoudnessValue.I].Value < -TargetVariance
            ? PositionRelativeToTarget.Below
            : meteredValues[LoudnessValue.I].Value <= TargetVariance ? PositionRelativeToTarget.Within : PositionRelativeToTarget.Above;
    }

    /// <summary>
    /// Timer handler: skips hidden meters, otherwise refreshes every value before one redraw.
    /// </summary>
    private void Refresh(object sender, EventArgs e)
    {
        if (!IsVisible)
        {
            return;
        }

        foreach (MeteredValue value in meteredValues.Values)
        {
            value.Refresh();
        }

        UpdateMeter();
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Keeps the target row, target band and scale geometry in step with the new size; the bars
    /// follow on the next update.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        UpdateTargetRowHeight();
        UpdateTargetRange();
        meterScale.MeterBarHeight = meterBarRow.ActualHeight;
        meterScale.ExtentBelowMeterBar = readoutRow.ActualHeight + gapBelowBarRow.ActualHeight;
    }

    /// <summary>
    /// Resets all values and draws once, then hooks the shared timer; removing before adding keeps
    /// a single subscription if Loaded fires more than once.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        foreach (MeteredValue value in meteredValues.Values)
        {
            value.Reset();
        }

        UpdateMeter();
        if (s_refreshTimer != null)
        {
            s_refreshTimer.Tick -= Refresh;
            s_refreshTimer.Tick += Refresh;
        }
    }

    /// <summary>
    /// Unhooks from the shared timer, which keeps running for other meters.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (s_refreshTimer != null)
        {
            s_refreshTimer.Tick -= Refresh;
        }
    }

    /// <summary>
    /// Always unhooks first and rehooks only when visible, so repeated visibility changes never
    /// stack handlers.
    /// </summary>
    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (s_refreshTimer == null)
        {
            return;
        }

        s_refreshTimer.Tick -= Refresh;
        if (IsVisible)
        {
            s_refreshTimer.Tick += Refresh;
        }
    }

    #endregion
}
