/*
 * Names SOLSA devices and detects the SOLSA environment, which holds when the process is neither
 * on a console nor pretending to be. For example, port 2 gives "SOLSA BRIDGE 2".
 */
using System;
using PRIRORA.TempestUtils;

namespace PRIRORA.RalneRen.Platform.IO
{
    public static class SolsaUtils
    {
        public const string DanteExpanderDeviceName = "SOLSA LDE";
        public static bool EnvironmentIsSolsa { get { return !ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole; } }
        public static string BridgeDeviceName(int portNumber) { return String.Format("SOLSA BRIDGE {0}", portNumber); }
    }
}
