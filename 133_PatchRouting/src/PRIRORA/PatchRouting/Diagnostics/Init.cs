using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PatchRouting;

namespace PRIRORA.PatchRouting.Diagnostics
{
	/// <summary>
	/// patch routing Command initializer.
	/// </summary>
	public class Init
	{
		#region Fields and Properties

        /// <summary>
        /// The patch routing command level.
        /// </summary>
        private static readonly CmdLevel commandLevel = new CmdLevel("PatchRouting", "Commands relating to the PatchRouting namespace.");

        #endregion

        #region Methods

        /// <summary>
        /// Instantiates commands and adds them to the interpreter.
        /// </summary>
        public static void Build() {
            // The command level is registered with the interpreter before its child commands are
            // added.
            Singleton<Interp>.Instance.AddCmd(commandLevel);
            // Build adds the commands again every time it is called, because commandLevel is
            // static and shared.
            commandLevel.AddCmd(new ImportCommand().CreateCommand());
            commandLevel.AddCmd(new ExportCommand().CreateCommand());
        }
	    #endregion
	}
}
