namespace PRIRORA.GraphicsAssignerLib.Layers
{
  using NetworkTypes;

  /// <summary>
  /// Overview layer used on overview page 2, showing all aux outputs, for both broadcast and non-broadcast.
  /// </summary>
  public class OutputLayerAllAuxRegularities : BaseOverviewLayer
  {
    /// <summary>
    /// Non-broadcast list of aux-type outputs shown on this layer.
    /// </summary>
    private static readonly AssignerRegularity[] AuxRegularities =
    {
      AssignerRegularity.ASSIGNER_REG_AUX_OUT,
      AssignerRegularity.ASSIGNER_REG_HEADPHONES_OUT,
    };

    /// <summary>
    /// Constructor.
    /// </summary>
    public OutputLayerAllAuxRegularities()
      : base(true)
    {
    }

    /// <summary>
    /// In broadcast mode this returns a one-element default array, which keeps a single slot in the
    /// layer.
    /// </summary>
    protected override AssignerRegularity[] GetRegularities()
    {
      // Unfortunately for the time being broadcast mode allows an emulation of an old mixer overview page.
      return Options.Options.IsBroadcastFamily ? new AssignerRegularity[1] : AuxRegularities;
    }
  }
}
