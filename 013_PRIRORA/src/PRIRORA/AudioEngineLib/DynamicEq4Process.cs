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
  public sealed class DynamicEq4Process
      : DynamicEqProcess
  {
    /// <summary>
    /// Passes 5 and 4, the main and side-chain start slots, base code 1900 and fourteen MsgCodes
    /// pairs, each an odd code then the even code below it. Pairs eleven to thirteen run 1927,
    /// 1925, 1923, out of numeric order.
    /// </summary>
    public DynamicEq4Process( ISendsToConnections connections, int deqNum )
        : base( connections, deqNum, 5, 4, FixedRoutes.DYNAMIC_EQ_4_START_SLOT, FixedRoutes.DYNAMIC_EQ_4_SC_START_SLOT, 1900,
        new MsgCodes( 1903, 1902 ), new MsgCodes( 1905, 1904 ), new MsgCodes( 1907, 1906 ), new MsgCodes( 1909, 1908 ), new MsgCodes( 1911, 1910 ),
        new MsgCodes( 1913, 1912 ), new MsgCodes( 1915, 1914 ), new MsgCodes( 1917, 1916 ), new MsgCodes( 1919, 1918 ), new MsgCodes( 1921, 1920 ),
        new MsgCodes( 1927, 1926 ), new MsgCodes( 1925, 1924 ), new MsgCodes( 1923, 1922 ), new MsgCodes( 1929, 1928 ) ) { }
  }
}
