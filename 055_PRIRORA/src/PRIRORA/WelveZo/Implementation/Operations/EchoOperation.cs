namespace PRIRORA.WelveZo.Implementation.Operations
{
    // 000000004 Echo [..DC+.....].
    [OpCode(4)]
    public sealed class EchoOperation : Operation
    {
    }
}
