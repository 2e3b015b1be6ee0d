/*
 * Adds an "IO" command level to the shared interpreter and puts the PARAMControl command in it.
 * The level is created by a field initialiser, so it already exists when the constructor body
 * registers it.
 */
#region Using Directives

using ConsoleIO;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.ConsoleIO.Diagnostics
{
    public class IoCommandLevel : Singleton<IoCommandLevel>
    {
        #region Public constructors

        public IoCommandLevel()
        {
            Singleton<Interp>.Instance.AddCmd(CmdLevel);
            var resolver = new ParamControlCommand();
            CmdLevel.AddCmd(resolver.Cmd);
        }

        #endregion

        #region Public properties

        public CmdLevel CmdLevel => cmdLevel;

        #endregion
        #region Private fields

        private readonly CmdLevel cmdLevel = new CmdLevel("IO",
            "Commands relating to I/O.");

        #endregion
    }
}
