/*
 * Adds a "GetCmd" command that sends a get message for the named parameter over the device's
 * serial connection. The reply is not printed here; per the command's help text, it appears on the
 * verbose trace.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    sealed class SerialGetCommand : SerialConnectionCommand
    {
        public const string parameter = "parameter";

        private static readonly MandatoryArgument parameterArgument =
            new MandatoryArgument(parameter, "Parameter to query");

        public SerialGetCommand(IHostsConfigurableSerialConnection device,
            CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("GetCmd",
                "Send a Get Command to the serial connection. (Response data " +
                "should be on SerialConnection Verbose trace)",
                getParameter, parameterArgument));
        }

        private void getParameter(UserArgumentValues userData)
        {
            string parameterArg;
            // If the parameter value can't be read, the handler returns without sending anything
            // or printing a message.
            if (!userData.GetValueForArgument(parameter, out parameterArg))
            {
                return;
            }

            device.SendGetMessage(parameterArg);
        }
    }
}
