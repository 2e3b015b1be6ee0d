namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
  using System;
  using System.Linq;

  using PRIRORA.DisplayUtils;
  using PRIRORA.UIFramework.Assigner;

  /// <summary>
  /// Represents a graph which plots frequency vs. amplitude for the equalizer's different bands.
  /// </summary>
  public class DynamicEQGraphViewModel : ContainerViewModel, ILoadsInAssignerScope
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
    /// The default ctrlNamePrefix for the graph.
    /// </summary>
    private readonly string ctrlNamePrefix;

    /// <summary>
    /// The list of EQGraphViewModels that will calculate filter responses.
    /// </summary>
    private readonly EQGraphViewModel[] filterList;

    /// <summary>
    /// The graph calculation object that calculates values for the graph.
    /// </summary>
    private readonly MultiEQGraphCalc graphCalc;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DynamicEQGraphViewModel"/> class.
    /// </summary>
    /// <param name="numBands">
    /// The number of bands that the graph will display.
    /// </param>
    /// <param name="ctrlNamePrefix">
    /// The default Name for the graph.
    /// </param>
    public DynamicEQGraphViewModel(int numBands, string ctrlNamePrefix)
    {
      // The prefix is kept only for LoadInScope, which extends the assigner scope with it so each
      // band control gets a name under this graph.
      this.ctrlNamePrefix = ctrlNamePrefix;

      // Both graphs plot from 20 Hz to 20 kHz over 400 points; the curve calculator is sized for
      // the same number of bands as filterList.
      this.graphCalc = new MultiEQGraphCalc(DB_MIN, DB_MAX, NUM_GRAPH_POINTS, numBands, true, false, 180d);

      // One band view-model per band, indexed 0 to numBands - 1; a numBands of zero gives an empty
      // graph with no bands.
      this.filterList = Enumerable.Range(1, numBands).Select(bandNumber => new EQGraphViewModel()).ToArray();

      foreach (EQGraphViewModel band in this.BandGraphs)
      {
        this.AddChildren(band);
        // Each band pushes its own parameter changes into the shared calculator, so the graph
        // never polls the bands.
        band.EQGraphParamsChanged += this.OnEQGraphParamsChanged;
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the list of parameters to evaluate for each band in the EQ.
    /// </summary>
    private EQGraphViewModel[] BandGraphs
    {
      get
      {
        return this.filterList;
      }
    }	

    /// <summary>
    /// Gets the graph's graph calculation object, containing all current graph settings.
    /// </summary>
    public MultiEQGraphCalc GraphCalc
    {
      get
      {
        return this.graphCalc;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the graph calculation when a band's graph parameters change.
    /// </summary>
    /// <param name="sender">
    /// The band whose parameters changed.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void OnEQGraphParamsChanged(object sender, System.EventArgs e)
    {
      EQGraphViewModel eqGraphViewModel = sender as EQGraphViewModel;

      // A band without parameters or without an assigned control id has no slot to update yet, so
      // the change is ignored rather than written to an unknown index.
      if (eqGraphViewModel?.EQGraphParams == null || eqGraphViewModel.ControlId == null)
      {
        return;
      }

      // The control id index picks the calculator slot, so it must match the band's position given
      // in LoadInScope.
      this.GraphCalc.Update(eqGraphViewModel.ControlId.Index, eqGraphViewModel.EQGraphParams);
    }

    public void LoadInScope(AssignerScope assignerScope)
    {
      AssignerScope scope = assignerScope.Extend(ctrlNamePrefix);

      // scope.Index is set before each build, so band i is bound with index i, the same slot
      // OnEQGraphParamsChanged later updates.
      for (int index = 0; index < BandGraphs.Length; index++)
      {
        scope.Index = index;
        scope.BuildAssignerControl(BandGraphs[index], "BandGraph");
      }
    }

    #endregion
  }
}
