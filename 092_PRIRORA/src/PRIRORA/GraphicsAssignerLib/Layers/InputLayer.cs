using System.Diagnostics;
using System.Linq;

namespace PRIRORA.GraphicsAssignerLib.Layers
{
  using NetworkTypes;
  using Options;
  using Severity;

  /// <summary>
  /// Input layer in the mixer overview.
  /// </summary>
  public class InputLayer : BaseOverviewLayer
  {
    /// <summary>
    /// Severity trace source for this class.
    /// </summary>
    private static readonly SeverityTraceSource LayerTrace = new SeverityTraceSource("InputLayer");

    /// <summary>
    /// Regularities to display and the regular scopes to use.
    /// </summary>
    private static readonly AssignerRegularity[] BroadcastRegularities =
      new[]
        {
          AssignerRegularity.ASSIGNER_REG_CHANNEL,
        }.Concat(
          Options.HasDawControl
            ? new[]
              {
                AssignerRegularity.ASSIGNER_REG_DAW_TRACK
              }
            : new AssignerRegularity[] {}).ToArray();


    /// <summary>
    /// Regularities to display and the regular scopes to use.
    /// </summary>
    private static readonly AssignerRegularity[] NonBroadcastRegularities =
      new[]
        {
          AssignerRegularity.ASSIGNER_REG_CHANNEL,
          AssignerRegularity.ASSIGNER_REG_COMPRESSOR_GATE_INPUT,
          AssignerRegularity.ASSIGNER_REG_DIGITALTRIM
        }.Concat(
          Options.HasDawControl
            ? new[]
              {
                AssignerRegularity.ASSIGNER_REG_DAW_TRACK
              }
            : new AssignerRegularity[] {}).Concat(
          Options.SupportsOscControl
            ? new[]
              {
                AssignerRegularity.ASSIGNER_REG_OSC_SENDER
              }
            : new AssignerRegularity[] {}).ToArray();


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="padded">
    /// Value indicating whether the group should be padded to have elements at regular 0 (Vca master, etc.)
    /// </param>
    public InputLayer(bool padded = false)
      : base(padded)
    {
    }

    /// <summary>
    /// The arrays are built once in static initialisers, so Options.HasDawControl and
    /// Options.SupportsOscControl are read only when the class is first used. A later change to
    /// those options has no effect on these lists.
    /// </summary>
    protected override AssignerRegularity[] GetRegularities()
    {
      return Options.IsBroadcastFamily ? BroadcastRegularities : NonBroadcastRegularities;
    }

    /// <summary>
    /// Only adds a verbose trace of each lookup. The result comes straight from the base class.
    /// </summary>
    public override bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum elementFlag)
    {
      var ret = base.GetElementAt(index, out regular, out regularity, out elementFlag);
      LayerTrace.TraceEvent(TraceEventType.Verbose, 0, $"InputLayer {index} returns {ret} {regularity} {regular}");
      return ret;
    }
  }
}
