namespace PRIRORA.GraphicsAssignerLib.Layers
{
  using NetworkTypes;

  /// <summary>
    /// Overview layer used on overview page 2, showing all master outputs, for both broadcast and non-broadcast.
    /// </summary>
    public class OutputLayerAllMasterRegularities : BaseOverviewLayer
    {
      /// <summary>
      /// Non-broadcast list. Broadcast mode uses the one-element default array returned below
      /// instead.
      /// </summary>
      private static readonly AssignerRegularity[] MasterRegularities = 
      {
        AssignerRegularity.ASSIGNER_REG_COMPRESSOR_GATE_OUTPUT,
        AssignerRegularity.ASSIGNER_REG_DIGITALTRIM_OUTPUT,
      };

      /// <summary>
      /// Constructor.
      /// </summary>
      public OutputLayerAllMasterRegularities()
        : base(true)
      {
      }

      /// <summary>
      /// In broadcast mode this returns a new one-element array holding the default regularity, so
      /// the layer keeps exactly one slot rather than none.
      /// </summary>
      protected override AssignerRegularity[] GetRegularities()
      {
        // Unfortunately for the time being broadcast mode allows an emulation of an old mixer overview page.
        return Options.Options.IsBroadcastFamily ? new AssignerRegularity[1] : MasterRegularities;
      }
  }
}
