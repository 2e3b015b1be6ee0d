/*
 * Adds a "SetCmd" command that sends a parameter and value pair to the device over its serial
 * connection. It prints nothing itself.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    sealed class SerialSetCommand : SerialConnectionCommand
    {
        public const string parameter = "parameter";
        /// <summary>
        /// "value" is the long name used both to declare the second mandatory argument and to read
        /// its value back.
        /// </summary>
        public const string optionValue = "value";

        private static readonly MandatoryArgument parameterArgument =
            new MandatoryArgument(parameter, "Parameter to modify");

        private static readonly MandatoryArgument valueArgument =
            new MandatoryArgument(optionValue, "Value to apply");

        public SerialSetCommand(IHostsConfigurableSerialConnection device,
            CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("SetCmd",
                "Send a Set Command to the serial connection.",
                setParameter, parameterArgument, valueArgument));
        }

        private void setParameter(UserArgumentValues userData)
        {
            // Both arguments must be read before anything is sent. If either lookup fails, the
            // handler returns silently and no message goes out.
            string parameterArg;
            if (!userData.GetValueForArgument(parameter, out parameterArg))
            {
                return;
            }

            string valueArg;
            if (!userData.GetValueForArgument(optionValue, out valueArg))
            {
                return;
            }

            device.SendSetMessage(parameterArg, valueArg);
        }
    }
}
