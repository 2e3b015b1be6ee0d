/*
 * Registers the Ember+ diagnostic level with the shared command interpreter and attaches six
 * command objects to it, each of which adds its own commands through AddToLevel.
 */
namespace PRIRORA.EmberPlus.Diagnostics
{
    using CmdInterp;

    using global::EmberPlus;

    using UtilsLib;

    public static class CommandBuilder
    {
        #region Static Fields

        /// <summary>
        /// Created once per process; Init adds it to the interpreter before the commands are
        /// attached to it.
        /// </summary>
        private static readonly CmdLevel EmberPlusLevel = new CmdLevel("EMBERplus", "Ember+ Diagnostics.");

        #endregion

        #region Public Methods and Operators
        public static void Init()
        {
            Singleton<Interp>.Instance.AddCmd(EmberPlusLevel);

            var cmdClientList = new ClientListCommand();
            cmdClientList.AddToLevel(EmberPlusLevel);

            var cmdNodeBrowse = new NodeBrowseCommand();
            cmdNodeBrowse.AddToLevel(EmberPlusLevel);

            var cmdNodeHide = new NodeHideCommand();
            cmdNodeHide.AddToLevel(EmberPlusLevel);

            var cmdList = new ServicesCommand();
            cmdList.AddToLevel(EmberPlusLevel);

            var cmdServicePortChange = new ServicePortChangeCommand();
            cmdServicePortChange.AddToLevel(EmberPlusLevel);

            var cmdServiceRun = new ServiceRunCommand();
            cmdServiceRun.AddToLevel(EmberPlusLevel);
        }
        #endregion
    }
}
