using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    internal class ProfileCommand
    {
        #region Properties

        /// <summary>
        /// Returns a command for listing all profile data that's been recorded.
        /// </summary>
        public CmdBase ListDomain => new Cmd("PROFile", "Prints Dante runtime profile statistics.", PrintProfile);

        #endregion

        #region Helper methods

        private void PrintProfile()
        {
            // Printing is left to the runtime; this command only forwards the call.
            DanteAPI.DanteRuntime.PrintProfileData();
        }

        #endregion
    }
}
