namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Timers;

  using PRIRORA.DisplayUtils;
  using PRIRORA.MeterSlotsLib;
  using PRIRORA.NetworkTypes;
  using PRIRORA.Severity;
  using PRIRORA.UIFramework.Assigner;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Represents a graph which plots frequency vs. amplitude for the equalizer's different bands.
  /// </summary>
  public class DynamicEQMeteredGraphViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    #region Constants and Fields

    /// <summary>
    /// The minimum value for the graph's frequency scale.
    /// </summary>
    private const double DB_MIN = 20;

    /// <summary>
    /// The maximum value for the graph's frequency scale.
    /// </summary>
    private const double DB_MAX = 20000;

    /// <summary>
    /// The number of data points that will be evaluated to get the appropriate value for each pixel in the graph.
    /// </summary>
    private const int NUM_GRAPH_POINTS = 400;

    /// <summary>
    /// The list of MeterGraphViewModels that will calculate filter responses.
    /// </summary>
    private readonly MeterGraphViewModel[] filterList;

    /// <summary>
    /// The graph calculation object that calculates values for the graph.
    /// </summary>
    private readonly DynamicEQGraphCalc graphCalc;

    /// <summary>
    /// The source trace.
    /// </summary>
    private static readonly SeverityTraceSource traceSource;

    /// <summary>
    /// The update timer.
    /// </summary>
    private static readonly Timer UpdateTimer;

    /// <summary>
    /// The number of instances that currently have a view attached.
    /// </summary>
    private static int attachedCount;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes static members of the <see cref="DynamicEQMeteredGraphViewModel"/> class.
    /// </summary>
    static DynamicEQMeteredGraphViewModel()
    {
      traceSource = new SeverityTraceSource("DynamicEQMeteredGraphViewModel");
      // The timer is static, so every instance shares one refresh interval and one timer.
      UpdateTimer = new Timer(MeterSettings.MeterUpdateMs);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DynamicEQMeteredGraphViewModel"/> class.
    /// </summary>
    /// <param name="numBands">
    /// The number of bands that the graph will display.
    /// </param>
    public DynamicEQMeteredGraphViewModel(int numBands)
    {
      this.graphCalc = new DynamicEQGraphCalc(DB_MIN, DB_MAX, NUM_GRAPH_POINTS, numBands, EQGraphPlotType.db);

      this.filterList = Enumerable.Range(1, numBands).Select(bandNumber => new MeterGraphViewModel()).ToArray();

      foreach (var band in this.BandMeters)
      {
        this.AddChildren(band);
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets BandMeters.
    /// </summary>
    private MeterGraphViewModel[] BandMeters
    {
      get
      {
        return this.filterList;
      }
    }	
    
    /// <summary>
    /// Gets the graph's graph calculation object, containing all current graph settings.
    /// </summary>
    public DynamicEQGraphCalc GraphCalc
    {
      get
      {
        return this.graphCalc;
      }
    }

    #endregion

    #region Public Methods and Operators

    public void LoadInScope(AssignerScope assignerScope)
    {
      // Band meters are bound under a fixed "MeteredGraph" name, with each band's index set before
      // its control is built.
      AssignerScope scope = assignerScope.Extend("MeteredGraph");

      for (int index = 0; index < BandMeters.Length; index++)
      {
        scope.Index = index;
        scope.BuildAssignerControl(BandMeters[index], "");
      }
    }

    #endregion

    #region Methods
    public override void FirstViewAttached()
    {
      base.FirstViewAttached();
      // The handler is attached only while a view is shown and detached in LastViewDetached, so a
      // hidden graph is not refreshed.
      UpdateTimer.Elapsed += this.RefreshMeters;
      System.Threading.Interlocked.Increment(ref attachedCount);
      UpdateTimer.Enabled = true;
    }

    /// <inheritdoc />
    public override void LastViewDetached()
    {
      base.LastViewDetached();
      UpdateTimer.Elapsed -= this.RefreshMeters;
      // Because the timer is shared, it is stopped only once no instance has a view attached.
      if (System.Threading.Interlocked.Decrement(ref attachedCount) == 0)
      {
        UpdateTimer.Enabled = false;
      }
    }

    private DynamicEQMeteredGraphCoeffs GetLargestGainCoeffs(List<MeterGraphPrepareEventArgs.SourceInfo> sources)
    {
      DynamicEQMeteredGraphCoeffs largest = null;
      foreach (MeterGraphPrepareEventArgs.SourceInfo source in sources)
      {
        DynamicEQMeteredGraphCoeffs current = new DynamicEQMeteredGraphCoeffs();
        current.Update(source);
        // Selection is by magnitude, so a large cut wins over a smaller boost; on a tie the
        // earlier source is kept.
        if (largest == null || Math.Abs(largest.DynGainDb) < Math.Abs(current.DynGainDb))
        {
          largest = current;
        }
      }
      // An empty list gives coefficients with all zero values, whose zero w makes
      // GetEQGraphValueEventArgs return the flat section.
      return largest ?? new DynamicEQMeteredGraphCoeffs();
    }

    private void RefreshMeters(object sender, System.EventArgs e)
    {
      try
      {
        // This runs on a timer thread, so the source lists are read once here and the plot itself
        // is redrawn through UpdateUI.
        var sourceInfo = this.BandMeters.Select(bandMeter => bandMeter.SourceInfoList).ToArray();
        if (sourceInfo.Any(item => item == null || item.Count == 0))
        {
          // early bail for missing source info as will not be able to determine
          // number of data lines. (early out for each path will cause
          // inconsistent lines if they come on different frames)
          return;
        }
        for (int j = 0; j < sourceInfo.Length; j++)
        {
          DynamicEQMeteredGraphCoeffs c = this.GetLargestGainCoeffs(sourceInfo[j]);
          // Band j is written to calculator slot j; plot values are only recomputed once all bands
          // are updated.
          this.GraphCalc.Update(j, c.GetEQGraphValueEventArgs(), false);
        }
        UpdateUI(this.UpdatePlot, false);
      }
      catch (Exception ex)
      {
        // The error is logged first so that it is still recorded when the process is set to
        // terminate on an unhandled exception.
        traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("{0} caught exception: {1}", "RefreshMeters", ex));
        // Unhandled Exception causes process termination to preserve behavior of when RefreshMeters was executed as a lambda on the MeterUpdateTimer thread.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
        {
          throw;
        }
      }
    }

    private void UpdatePlot()
    {
      this.GraphCalc.UpdatePlotValues();
    }
    #endregion
  }
}
