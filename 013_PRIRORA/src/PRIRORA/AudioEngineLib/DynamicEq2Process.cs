/*
 * Declares a sealed dynamic equaliser variant that inherits all of its behaviour from
 * DynamicEqProcess and only supplies constants.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
  /// <summary>
  /// Represents/controls a single instance of a dynamic equalizer in the mix engine.
  /// </summary>
  public sealed class DynamicEq2Process
      : DynamicEqProcess
  {
    /// <summary>
    /// Passes 6 and 2, the main and side-chain start slots, base code 5200 and fourteen MsgCodes
    /// pairs, each an odd code then the even code below it. Pairs eleven to thirteen run 5227,
    /// 5225, 5223, out of numeric order.
    /// </summary>
    public DynamicEq2Process( ISendsToConnections connections, int deqNum )
        : base( connections, deqNum, 6, 2, FixedRoutes.DYNAMIC_EQ_2_START_SLOT, FixedRoutes.DYNAMIC_EQ_2_SC_START_SLOT, 5200,
        new MsgCodes( 5203, 5202 ), new MsgCodes( 5205, 5204 ), new MsgCodes( 5207, 5206 ), new MsgCodes( 5209, 5208 ), new MsgCodes( 5211, 5210 ),
        new MsgCodes( 5213, 5212 ), new MsgCodes( 5215, 5214 ), new MsgCodes( 5217, 5216 ), new MsgCodes( 5219, 5218 ), new MsgCodes( 5221, 5220 ),
        new MsgCodes( 5227, 5226 ), new MsgCodes( 5225, 5224 ), new MsgCodes( 5223, 5222 ), new MsgCodes( 5229, 5228 ) ) { }
  }
}
