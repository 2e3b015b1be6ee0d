namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 000000006 SpiReadAP [..MAV.....-.....A----].
    [OpCode(6)]
    public sealed class SpiReadOperation : Operation
    {
    }
}
