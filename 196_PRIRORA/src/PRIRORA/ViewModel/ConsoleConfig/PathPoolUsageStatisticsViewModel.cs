/*
 * Holds path-pool usage counts for display and derives a usage percentage from them. Setting
 * either the in-use count or the DSP maximum recomputes UsageLevelPercentageValue as the in-use
 * count times 100 divided by the DSP maximum, or 0 when that maximum is 0. Negative counts are
 * logged through the shared static trace source and clamped to 0. Two custom events, with
 * lock-free add and remove accessors, let listeners react to changes of the in-use count and the
 * DSP maximum alongside the ordinary property notifications.
 */
namespace PRIRORA.ViewModel.ConsoleConfig
{
  using System;
  using System.Diagnostics;

  using PRIRORA.Severity;
  using PRIRORA.UIFramework;

  public class PathPoolUsageStatisticsViewModel : ViewModel
  {
    private readonly static SeverityTraceSource logger = new SeverityTraceSource("PathPoolUsageStatisticsViewModel");

    private double usageLevelPercentageValue;

    private int maxAvailableDspPaths;

    private int numOfEngagedInUsePaths;

    private int numOfEngagedDspPaths;

    private int maxAvailableInUsePaths;

    private EventHandler numOfEngagedInUsePathsChanged = null;

    private EventHandler maxAvailableDspPathsChanged = null;

    public PathPoolUsageStatisticsViewModel()
    {
    }

    /// <summary>
    /// Fixed upper end of the percentage scale, matching the factor of 100 used when
    /// UsageLevelPercentageValue is derived.
    /// </summary>
    public double UsageLevelPercentageMax
    {
      get
      {
        return 100.0;
      }
    }

    public double UsageLevelPercentageValue
    {
      get
      {
        return this.usageLevelPercentageValue;
      }
      // Private, and only the DSP maximum and in-use count setters assign it, so it holds the last
      // recomputation.
      private set
      {
        this.usageLevelPercentageValue = value;
        this.OnPropertyChanged("UsageLevelPercentageValue");
      }
    }

    public int MaxAvailableDspPaths
    {
      get
      {
        return this.maxAvailableDspPaths;
      }
      // There is no equality check or negative clamp here, so every assignment recomputes the
      // percentage and raises both notifications.
      set
      {
        this.maxAvailableDspPaths = value;
        if (this.MaxAvailableDspPaths == 0)
        {
          this.UsageLevelPercentageValue = 0;
        }
        else
        {
          // The product is computed as int and then cast to double, so the division keeps the
          // fraction: 3 in-use paths with a maximum of 12 give 300 / 12 = 25.0.
          this.UsageLevelPercentageValue = (double)(this.NumOfEngagedInUsePaths * 100) / this.MaxAvailableDspPaths;
        }
        // Here the custom event fires before PropertyChanged, while the in-use setter uses the
        // opposite order.
        this.OnMaxAvailableDspPathsChanged();

        this.OnPropertyChanged("MaxAvailableDspPaths");
      }
    }

    public int NumOfEngagedInUsePaths
    {
      get
      {
        return this.numOfEngagedInUsePaths;
      }
      set
      {
        // The equality test runs before clamping, so a negative value while the count is already 0
        // still logs, reassigns 0 and raises both notifications.
        if (value == this.numOfEngagedInUsePaths)
        {
          return; // No Change;
        }

        if (value < 0)
        {
          logger.TraceEvent(TraceEventType.Error, 0, $"{nameof(this.NumOfEngagedInUsePaths)}_set was provided with negative value {value}");
          
          value = 0;
        }

        this.numOfEngagedInUsePaths = value;
        if (this.MaxAvailableDspPaths == 0)
        {
          this.UsageLevelPercentageValue = 0;
        }
        else
        {
          // Uses the same formula as the DSP maximum setter, so the percentage follows whichever
          // of the two inputs changed last.
          this.UsageLevelPercentageValue = (double)(this.NumOfEngagedInUsePaths * 100) / this.MaxAvailableDspPaths;
        }
        this.OnPropertyChanged("NumOfEngagedInUsePaths");

        this.OnNumOfEngagedInUsePathsChanged();
      }
    }

    public int NumOfEngagedDspPaths
    {
      get
      {
        return this.numOfEngagedDspPaths;
      }
      set
      {
        if (value == this.numOfEngagedDspPaths)
        {
          return; // No Change;
        }

        if (value < 0)
        {
          logger.TraceEvent(TraceEventType.Error, 0, $"{nameof(this.NumOfEngagedDspPaths)}_set was provided with negative value {value}");
          value = 0;
        }

        // This count does not feed the percentage; it is only stored and announced.
        this.numOfEngagedDspPaths = value;
        this.OnPropertyChanged("NumOfEngagedDspPaths");
      }
    }

    public int MaxAvailableInUsePaths
    {
      get
      {
        return this.maxAvailableInUsePaths;
      }
      set
      {
        this.maxAvailableInUsePaths = value;

        this.OnPropertyChanged("MaxAvailableInUsePaths");
      }
    }

    /// <summary>
    /// Raised when the number of in use paths changes.
    /// </summary>
    public event EventHandler NumOfEngagedInUsePathsChanged
    {
      // Lock-free subscribe: combine the handler with a snapshot of the delegate, then publish
      // only if the field still holds that snapshot; if another thread changed it meanwhile,
      // CompareExchange returns the newer value and the loop retries with it.
      add
      {
        var handler = this.numOfEngagedInUsePathsChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Combine(lastHandler, value);
          handler =
              System.Threading.Interlocked.CompareExchange(ref this.numOfEngagedInUsePathsChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }

      // Uses the same retry loop as add, with Delegate.Remove; removing a handler that was never
      // added leaves the invocation list unchanged.
      remove
      {
        var handler = this.numOfEngagedInUsePathsChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Remove(lastHandler, value);
          handler =
              System.Threading.Interlocked.CompareExchange(ref this.numOfEngagedInUsePathsChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }

    }

    /// <summary>
    /// Raised when the number of in use paths changes.
    /// </summary>
    protected virtual void OnNumOfEngagedInUsePathsChanged()
    {
      // The null-conditional call skips raising the event when nobody has subscribed.
      this.numOfEngagedInUsePathsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised when the number of max available paths changes.
    /// </summary>
    public event EventHandler MaxAvailableDspPathsChanged
    {
      add
      {
        var handler = this.maxAvailableDspPathsChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Combine(lastHandler, value);
          handler =
              System.Threading.Interlocked.CompareExchange(ref this.maxAvailableDspPathsChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }

      remove
      {
        var handler = this.maxAvailableDspPathsChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Remove(lastHandler, value);
          handler =
              System.Threading.Interlocked.CompareExchange(ref this.maxAvailableDspPathsChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }
    }

    /// <summary>
    /// Raised when the number of max available paths changes.
    /// </summary>
    protected virtual void OnMaxAvailableDspPathsChanged()
    {
      this.maxAvailableDspPathsChanged?.Invoke(this, EventArgs.Empty);
    }
  }
}
