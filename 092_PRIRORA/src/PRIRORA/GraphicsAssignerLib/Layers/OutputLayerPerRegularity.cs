namespace PRIRORA.GraphicsAssignerLib.Layers
{
  using NetworkTypes;

  /// <summary>
  /// Overview layer which displays just a single regularity across all regulars.
  /// </summary>
  public class OutputLayerPerRegularity: BaseOverviewLayer
  {
    /// <summary>
    /// Always holds exactly one element, set once in the constructor.
    /// </summary>
    private readonly AssignerRegularity[] _regularity;

    /// <summary>
    /// Constructor.
    /// </summary>
    public OutputLayerPerRegularity(AssignerRegularity regularity)
      : base(true)
    {
      _regularity = new[] { regularity };
    }

    /// <summary>
    /// The null fallback mirrors the one-element default array that the other output layers use.
    /// </summary>
    protected override AssignerRegularity[] GetRegularities()
    {
      return _regularity ?? new AssignerRegularity[1];
    }
  }
}
