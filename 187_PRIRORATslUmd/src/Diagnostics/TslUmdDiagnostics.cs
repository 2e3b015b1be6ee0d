/*
 * Builds the TslUmd command level and registers it on the singleton command interpreter when
 * Initialise is called. The level always gets the GetPortNumber, SetPortNumber, GetScreenId and
 * SetScreenId commands. SendMessage, which sends a test packet, is added only in development mode.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.TslUmd.Diagnostics
{
    internal class TslUmdDiagnostics
    {
        private readonly CmdLevel m_tslUmdCmdLevel =
            new CmdLevel(
                "TslUmd",
                "Commands related to TSL UMD.");

        internal void Initialise()
        {
            Singleton<Interp>.Instance.AddCmd(
                m_tslUmdCmdLevel);

            if (ProcessUtil.IsInDevelopmentMode)
            {
                m_tslUmdCmdLevel.AddCmd(new SendMessageCommand().Cmd);
            }
            m_tslUmdCmdLevel.AddCmd(new GetPortNumberCommand().Cmd);
            m_tslUmdCmdLevel.AddCmd(new SetPortNumberCommand().Cmd);
            m_tslUmdCmdLevel.AddCmd(new GetScreenIdCommand().Cmd);
            m_tslUmdCmdLevel.AddCmd(new SetScreenIdCommand().Cmd);
        }
    }
}
