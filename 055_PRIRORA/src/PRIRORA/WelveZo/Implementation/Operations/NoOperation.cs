namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 000000000 NoOp [..MAV.....].
    [OpCode(0)]
    public class NoOperation : Operation
    {
    }
}
