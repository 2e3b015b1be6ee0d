/*
 * Entry point that passes the command-line arguments to one static MeterDataManagerApp instance.
 */
using System.Runtime;

using PRIRORA.NetworkDatabaseLib;

namespace BroadcastMeterDataManager
{
    class Program
    {
        static readonly MeterDataManagerApp app = new MeterDataManagerApp();

        static void Main(string[] args)
        {
            Program.app.Main(args);
        }
    }
}
