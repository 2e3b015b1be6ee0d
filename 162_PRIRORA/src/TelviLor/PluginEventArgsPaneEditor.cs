/*
 * Estimates encoder speed from the deltas received in a sliding 50 ms window and turns that speed
 * into two gearing factors. GenerateDevice adds each delta under a lock, drops entries older than
 * the window and recomputes the speed. CheckLine and InsertDatabase read that speed, which changes
 * only when GenerateDevice runs.
 */
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TelviLor
{
  internal class PluginEventArgsPaneEditor
  {
    /// <summary>
    /// Speeds are in device units per second. The delta gearing is 2 above 2.5, rises from 1 to 2
    /// between 0.75 and 2.5, stays 1 between 0.4 and 0.75, and falls to 0.4 between 0.4 and 0.1.
    /// </summary>
    private const double DeltaWindowMaxSpeedThreshold = 2.5;
    private const double DeltaWindowHalfTimeSpeedThreshold = 0.75;
    private const double DeltaWindowMinimumSpeedThreshold = 0.4;
    private const double DeltaWindowMinimumAtSpeed = 0.1;
    private const double DeltaWindowMaxMultiplier = 2.0;
    private const double DeltaWindowMinMultiplier = 0.4;
    private const double FractionalMaxMultiplier = 0.75;
    /// <summary>
    /// The scroll count is 1 at or below 1 unit/s and is capped at 5 above 5 units/s.
    /// </summary>
    private const double SkipCountMinSpeedThreshold = 1.0;
    private const double SkipCountMaxSpeedThreshold = 5.0;
    private const int SkipCountMaxMultiplier = 5;
    private const int DeltaWindowPeriodMilliseconds = 50;

    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EncoderSpeedVariableGearing", SourceLevels.Warning);

    /// <summary>
    /// Holds the sum of all queued deltas and is adjusted on each enqueue, merge and dequeue, so
    /// the queue is never re-summed.
    /// </summary>
    private int deltaSumWithinWindow;

    /// <summary>
    /// Holds the most recently enqueued entry, so deltas arriving in the same tick merge into it;
    /// it is cleared once that entry leaves the queue.
    /// </summary>
    private PageInvokerPaneEditor oldestDelta;
    private readonly Queue<PageInvokerPaneEditor> queueOfDeltas = new Queue<PageInvokerPaneEditor>();
    private readonly object lockObj = new object();
    private readonly int encoderCountsPerDeviceUnit;
    private double estimatedSpeedDevUnitsPerSecond;

    public PluginEventArgsPaneEditor(int encoderCountsPerDeviceUnit)
    {
      this.encoderCountsPerDeviceUnit = encoderCountsPerDeviceUnit;
    }

    public void GenerateDevice(int deltaInEncoderCounts)
    {
      int nowTicks = Environment.TickCount;
      lock (lockObj)
      {
        while (queueOfDeltas.Count > 0)
        {
          // Dequeue the oldest item if it falls outside the current delta window
          PageInvokerPaneEditor oldest = queueOfDeltas.Peek();
          // The unsigned cast keeps the age correct when Environment.TickCount wraps to negative
          // values.
          if ((uint)(nowTicks - oldest.ReceivedTickCount) > DeltaWindowPeriodMilliseconds)
          {
            PageInvokerPaneEditor dequeued = queueOfDeltas.Dequeue();
            if (ReferenceEquals(dequeued, oldestDelta))
            {
              oldestDelta = null;
            }
            deltaSumWithinWindow -= dequeued.Delta;
          }
          else
          {
            break;
          }
        }

        if (oldestDelta?.ReceivedTickCount == nowTicks)
        {
          // Deltas received within the same tick are merged
          oldestDelta.Delta += deltaInEncoderCounts;
        }
        else
        {
          PageInvokerPaneEditor expose = new PageInvokerPaneEditor { Delta = deltaInEncoderCounts, ReceivedTickCount = nowTicks };
          queueOfDeltas.Enqueue(expose);
          oldestDelta = expose;
        }
        // The sum grows in both branches, because a merged delta also counts toward the window
        // total.
        deltaSumWithinWindow += deltaInEncoderCounts;

        // Recompute the speed from the start of the window
        PageInvokerPaneEditor first = queueOfDeltas.Peek();
        uint elapsed = (uint)(nowTicks - first.ReceivedTickCount);
        double speedCountsPerSecond;
        // Zero elapsed time means only the current tick is queued, so the speed is set to zero
        // instead of dividing by zero.
        if (elapsed == 0)
        {
          speedCountsPerSecond = 0;
        }
        else
        {
          int deltaRecents = deltaSumWithinWindow - first.Delta;// The oldest delta only marks the start of the window
          // For example, deltas 4, 6 and 2 at ticks 0, 20 and 40 leave 12 − 4 = 8 counts over 40
          // ms, which is 0.2 counts per millisecond.
          speedCountsPerSecond = ((double)deltaRecents) / elapsed;
          traceSource.TraceEvent(TraceEventType.Verbose, "delta {0} at ticks {1} gives delta sum {2} during window of {3} ticks", deltaInEncoderCounts, nowTicks, deltaRecents, elapsed);
        }
        // Multiplying by 1000 converts to counts per second; 0.2 with 100 counts per unit gives 2
        // units/s. The sign keeps the direction.
        this.estimatedSpeedDevUnitsPerSecond = speedCountsPerSecond * 1000 / this.encoderCountsPerDeviceUnit;
      }
      traceSource.TraceEvent(TraceEventType.Information, "Incoming delta {0} gives new averaged rate {1:F3} turns/s", deltaInEncoderCounts, this.estimatedSpeedDevUnitsPerSecond);
    }

    /// <summary>
    /// Obtains the multiplier applied to encoder movement, based on the current speed.
    /// </summary>
    /// <returns>
    /// The speed gearing, in the range <see cref="DeltaWindowMinMultiplier"/> to <see cref="DeltaWindowMaxMultiplier"/>,
    /// scaled by <see cref="FractionalMaxMultiplier"/>.
    /// </returns>
    public double CheckLine()
    {
      // Only the magnitude selects the gearing, so direction is ignored.
      double deviceUnitsPerSecond = Math.Abs(this.estimatedSpeedDevUnitsPerSecond);
      double gearing;
      if (deviceUnitsPerSecond > DeltaWindowMaxSpeedThreshold)
      {
        gearing = DeltaWindowMaxMultiplier;
      }
      else if (deviceUnitsPerSecond > DeltaWindowHalfTimeSpeedThreshold)
      {
        // The exponent goes from 0 to 1 across the band, so the gearing runs continuously from 1
        // to 2. At 1.625 the gearing is about 1.414, which is returned as about 1.06.
        gearing = Math.Pow(DeltaWindowMaxMultiplier, (deviceUnitsPerSecond - DeltaWindowHalfTimeSpeedThreshold) / (DeltaWindowMaxSpeedThreshold - DeltaWindowHalfTimeSpeedThreshold));
      }
      else if (deviceUnitsPerSecond > DeltaWindowMinimumSpeedThreshold)
      {
        gearing = 1.0;
      }
      else if (deviceUnitsPerSecond > DeltaWindowMinimumAtSpeed)
      {
        // The exponent is 0 at 0.4 and 1 at 0.1, so the gearing falls continuously from 1 to 0.4.
        gearing = Math.Pow(DeltaWindowMinMultiplier, (DeltaWindowMinimumSpeedThreshold - deviceUnitsPerSecond) / (DeltaWindowMinimumSpeedThreshold - DeltaWindowMinimumAtSpeed));
      }
      else
      {
        gearing = DeltaWindowMinMultiplier;
      }

      // The returned value therefore spans 0.3 to 1.5.
      double returnedGearing = gearing * FractionalMaxMultiplier;

      traceSource.TraceEvent(TraceEventType.Verbose, "GetDeltaGearingMultiplier: Current speed {0} so speed gearing {1:F3}, returning overall {2:F3}",
        deviceUnitsPerSecond, gearing, returnedGearing);

      return returnedGearing;
    }

    /// <summary>
    /// Obtains the gearing to used when converting encoder deltas to scroll counts.
    /// </summary>
    /// <returns>A value between 1 and <see cref="SkipCountMaxMultiplier"/>.</returns>
    public int InsertDatabase()
    {
      double deviceUnitsPerSecond = Math.Abs(this.estimatedSpeedDevUnitsPerSecond);
      int count;
      if (deviceUnitsPerSecond > SkipCountMaxSpeedThreshold)
      {
        count = SkipCountMaxMultiplier;
      }
      else if (deviceUnitsPerSecond > SkipCountMinSpeedThreshold)
      {
        // The count grows from 1 to 5 across 1–5 units/s, and Convert.ToInt32 rounds it. At 3,
        // 5^0.5 ≈ 2.236 becomes 2.
        count = Convert.ToInt32(Math.Pow(SkipCountMaxMultiplier, (deviceUnitsPerSecond - SkipCountMinSpeedThreshold) / (SkipCountMaxSpeedThreshold - SkipCountMinSpeedThreshold)));
      }
      else
      {
        count = 1;
      }
      traceSource.TraceEvent(TraceEventType.Verbose, "GetScrollCountMultiplier: Current speed {0} so returning gearing {1}", deviceUnitsPerSecond, count);
      return count;
    }

    /// <summary>
    /// Holds one queued delta and its arrival tick; it is mutable so same-tick deltas can be added
    /// to it.
    /// </summary>
    private class PageInvokerPaneEditor
    {
      public int Delta { get; set; }

      public int ReceivedTickCount { get; set; }
    }
  }
}
