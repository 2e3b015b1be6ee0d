using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Diagnostics
{
    /// <summary>
    /// Fixed arguments with which the diagnostics commands send an operation. They carry the
    /// provisional contract that a device is addressed with before a contract is agreed.
    /// </summary>
    public static class TestOperationArguments
    {
        /// <summary>
        /// The test arguments for the operation, or null when it has none (the SPI operations,
        /// which address device registers).
        /// </summary>
        public static Arguments GetTestArgs(Operation operation)
        {
            Arguments args;
            if (operation is RequestParameterOperation)
            {
                args = new Arguments(Result.Get, ParameterId.BulkStatus);
            }
            else if (operation is SetParameterOperation || operation is UpdateParameterOperation)
            {
                args = new Arguments(((ParameterOperation)operation).DefaultResult, new[]
                {
                    new ParameterStateCollection(ParameterId.InputAttention, new[] { new ParameterChannelData(0u, true) })
                });
            }
            else if (operation is EchoOperation || operation is NoOperation)
            {
                args = new Arguments(Result.None);
            }
            else
            {
                return null;
            }

            args.CommsContract = CommsContract.BuildWithLowestSupportedProtocolVersion(Version.None);
            return args;
        }
    }
}
