namespace PRIRORA.GraphicsAssignerLib.Layers
{
  using NetworkTypes;

  /// <summary>
  /// Overview layer used on overview page 2, showing all stem outputs, for both broadcast and non-broadcast.
  /// </summary>
  public class OutputLayerAllStemRegularities : BaseOverviewLayer
  {
    /// <summary>
    /// Used only outside broadcast mode. In broadcast mode the layer returns a one-element array
    /// instead.
    /// </summary>
    private static readonly AssignerRegularity[] StemRegularities = 
    {
      AssignerRegularity.ASSIGNER_REG_MAIN_OUT, 
      AssignerRegularity.ASSIGNER_REG_CONTROL_ROOM_CUE_SEND
    };

    /// <summary>
    /// Constructor.
    /// </summary>
    public OutputLayerAllStemRegularities()
      : base(true)
    {
    }

    /// <summary>
    /// Broadcast mode returns a one-element array holding the enum's default value rather than an
    /// empty array. The layer keeps a single slot, and a fresh array is allocated on each call.
    /// </summary>
    protected override AssignerRegularity[] GetRegularities()
    {
      // Unfortunately for the time being broadcast mode allows an emulation of an old mixer overview page.
      return Options.Options.IsBroadcastFamily ? new AssignerRegularity[1] : StemRegularities;
    }
  }
}
