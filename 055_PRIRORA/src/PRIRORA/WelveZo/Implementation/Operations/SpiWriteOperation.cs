namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 000000005 SpiWriteAP [..MAV.....-..B..A-X42].
    [OpCode(5)]
    public sealed class SpiWriteOperation : Operation
    {
    }
}
