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
  public sealed class DynamicEq1Process : DynamicEqProcess
  {
    /// <summary>
    /// Passes 7 and 1, the main and side-chain start slots, base code 5300 and fourteen MsgCodes
    /// pairs, each an odd code then the even code below it. Pairs eleven to thirteen run 5327,
    /// 5325, 5323, out of numeric order.
    /// </summary>
    public DynamicEq1Process( ISendsToConnections connections, int deqNum )
        : base( connections, deqNum, 7, 1, FixedRoutes.DYNAMIC_EQ_1_START_SLOT, FixedRoutes.DYNAMIC_EQ_1_SC_START_SLOT, 5300,
        new MsgCodes( 5303, 5302 ), new MsgCodes( 5305, 5304 ), new MsgCodes( 5307, 5306 ), new MsgCodes( 5309, 5308 ), new MsgCodes( 5311, 5310 ),
        new MsgCodes( 5313, 5312 ), new MsgCodes( 5315, 5314 ), new MsgCodes( 5317, 5316 ), new MsgCodes( 5319, 5318 ), new MsgCodes( 5321, 5320 ),
        new MsgCodes( 5327, 5326 ), new MsgCodes( 5325, 5324 ), new MsgCodes( 5323, 5322 ), new MsgCodes( 5329, 5328 ) ) { }
  }
}
