namespace PRIRORA.GraphicsAssignerLib.Layers
{
  using NetworkTypes;

  /// <summary>
  /// Mixer overview output layer.
  /// </summary>
  public class OutputLayer : BaseOverviewLayer
  {
    /// <summary>
    /// Regularities and scopes to use.
    /// </summary>
    private static readonly AssignerRegularity[] BroadcastRegularities =
    {
      AssignerRegularity.ASSIGNER_REG_MAIN_OUT,
      AssignerRegularity.ASSIGNER_REG_COMPRESSOR_GATE_OUTPUT,
      AssignerRegularity.ASSIGNER_REG_AUX_OUT,
      AssignerRegularity.ASSIGNER_REG_MONO_SETUP,
      AssignerRegularity.ASSIGNER_REG_OSC_RECEIVER,
      AssignerRegularity.ASSIGNER_REG_VCA
    };


    /// <summary>
    /// Regularities and scopes to use.
    /// </summary>
    private static readonly AssignerRegularity[] NonBroadcastRegularities =
    {
      AssignerRegularity.ASSIGNER_REG_MAIN_OUT,
      AssignerRegularity.ASSIGNER_REG_CONTROL_ROOM_CUE_SEND,
      AssignerRegularity.ASSIGNER_REG_AUX_OUT,
      AssignerRegularity.ASSIGNER_REG_HEADPHONES_OUT,
      AssignerRegularity.ASSIGNER_REG_COMPRESSOR_GATE_OUTPUT,
      AssignerRegularity.ASSIGNER_REG_DIGITALTRIM_OUTPUT,
      AssignerRegularity.ASSIGNER_REG_VCA,
      AssignerRegularity.ASSIGNER_REG_OSC_RECEIVER_OUT,
      AssignerRegularity.ASSIGNER_REG_OSC_TO_DAW
    };


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="padded">
    /// Value indicating whether the group should be padded to have elements at regular 0 (Vca master, etc.)
    /// </param>
    public OutputLayer(bool padded = false)
      : base(padded)
    {
    }


    /// <summary>
    /// The two lists differ in both content and order. The order sets how regularities appear
    /// across the layer.
    /// </summary>
    protected override AssignerRegularity[] GetRegularities()
    {
      return Options.Options.IsBroadcastFamily ? BroadcastRegularities : NonBroadcastRegularities;
    }
  }
}
