/*
 * Shows characters on a seven-segment digit plus a decimal point, each segment being a TileLed. A
 * static table lists the segments lit for each supported character. SetNumber switches every LED
 * on or off from that table. UpdateLeds instead lights the first N segments as a bar, and All_Off
 * clears them all. The constructor also overwrites the main brightness of each LED it is given.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.SegmentedDisplay
{
  public class SegmentedDigit
  {
    public enum Segment
    {
      Top,
      LeftTop,
      RightTop,
      Middle,
      LeftBottom,
      RightBottom,
      Bottom,
      DecimalPoint
    }

    /// <summary>
    /// Returned for characters not in the table, so an unsupported character blanks every segment
    /// except a requested decimal point.
    /// </summary>
    private static HashSet<Segment> s_empty = new HashSet<Segment>();

    /// <summary>
    /// The table only knows space, minus, the digits, and uppercase L and S. Lowercase letters and
    /// anything else fall back to s_empty.
    /// </summary>
    private static Dictionary<char, HashSet<Segment>> s_charsToSegments = new Dictionary<char, HashSet<Segment>>
    {
      { ' ', new HashSet<Segment>() },
      { '-', new HashSet<Segment> { Segment.Middle } },
      { '0', new HashSet<Segment> { Segment.Top, Segment.LeftTop, Segment.RightTop, 
        Segment.LeftBottom, Segment.RightBottom, Segment.Bottom } },
      { '1', new HashSet<Segment> { Segment.RightTop, Segment.RightBottom } },
      { '2', new HashSet<Segment> { Segment.Top, Segment.RightTop, Segment.Middle,
        Segment.LeftBottom, Segment.Bottom } },
      { '3', new HashSet<Segment> { Segment.Top, Segment.RightTop, Segment.Middle,
        Segment.RightBottom, Segment.Bottom } },
      { '4', new HashSet<Segment> { Segment.LeftTop, Segment.RightTop, Segment.Middle,
        Segment.RightBottom } },
      { '5', new HashSet<Segment> { Segment.Top, Segment.LeftTop, Segment.Middle, 
        Segment.RightBottom, Segment.Bottom } },
      { '6', new HashSet<Segment> { Segment.Top, Segment.LeftTop, Segment.Middle, Segment.LeftBottom,
        Segment.RightBottom, Segment.Bottom } }, 
      { '7', new HashSet<Segment> { Segment.Top, Segment.RightTop, Segment.RightBottom, } },
      { '8', new HashSet<Segment> { Segment.Top, Segment.LeftTop, Segment.RightTop, Segment.Middle,
        Segment.LeftBottom, Segment.RightBottom, Segment.Bottom } },
      { '9', new HashSet<Segment> { Segment.Top, Segment.LeftTop, Segment.RightTop, Segment.Middle,
        Segment.RightBottom, Segment.Bottom } },
      { 'L', new HashSet<Segment> { Segment.LeftTop, Segment.LeftBottom, Segment.Bottom } },
      { 'S', new HashSet<Segment> { Segment.Top, Segment.LeftTop, Segment.Middle, Segment.RightBottom,
        Segment.Bottom } }
    };

    /// <summary>
    /// UpdateLeds selects segments by their position in this dictionary's enumeration, so the
    /// constructor's insertion order decides which segments a count lights.
    /// </summary>
    private readonly Dictionary<Segment, TileLed> m_segments = new Dictionary<Segment, TileLed>();

    /// <summary>
    /// Always fills all eight keys, so GetNumberOfSegments returns 8. Every LED passed gets
    /// ledBrightnessPercentage as its main brightness, 100 by default.
    /// </summary>
    public SegmentedDigit(TileLed top, TileLed rightTop, TileLed rightBottom, TileLed bottom, 
      TileLed leftBottom, TileLed leftTop, TileLed middle, TileLed decimalPoint, double ledBrightnessPercentage = 100)
    {
      m_segments[Segment.Top] = top;
      m_segments[Segment.RightTop] = rightTop;
      m_segments[Segment.RightBottom] = rightBottom;
      m_segments[Segment.Bottom] = bottom;
      m_segments[Segment.LeftBottom] = leftBottom;
      m_segments[Segment.LeftTop] = leftTop;
      m_segments[Segment.Middle] = middle;
      m_segments[Segment.DecimalPoint] = decimalPoint;

      foreach (var tileLed in m_segments.Values)
      {
        tileLed.MainBrightnessPercentage = ledBrightnessPercentage;
      }
    }

    public int GetNumberOfSegments()
    {
      return m_segments.Count;
    }

    private HashSet<SegmentedDigit.Segment> GetSegmentsForChar(char c)
    {
      return s_charsToSegments.TryGetValue(c, out var value)
        ? value
        : s_empty;
    }

    internal void SetNumber(char number, bool showDP)
    {
      var segmentsForChar = GetSegmentsForChar(number);
      
      foreach (var entry in m_segments)
      {
        var tileLed = entry.Value;
        
        // No table entry contains DecimalPoint, so it lights only when showDP is true. For
        // example, SetNumber('7', true) lights Top, RightTop, RightBottom and DecimalPoint and
        // turns the rest off.
        tileLed.LedStatus =
          entry.Key == Segment.DecimalPoint && showDP ||
          segmentsForChar.Contains(entry.Key) ? LedStatus.On : LedStatus.Off;
      }
    }

    /// <summary>
    /// Lights the first numSegments entries in enumeration order and turns off the rest. For
    /// example, 3 lights Top, RightTop and RightBottom. Zero or less turns all off, and 8 or more
    /// turns all on.
    /// </summary>
    internal void UpdateLeds(int numSegments)
    {
      for (var index = 0; index < m_segments.Count; index++)
      {
        var kvp = m_segments.ElementAt(index);
        kvp.Value.LedStatus = index < numSegments ? LedStatus.On : LedStatus.Off;
      }
    }

    internal void All_Off()
    {
      foreach (var segment in m_segments.Values)
      {
        segment.LedStatus = LedStatus.Off;

      }
    }
  }
}
