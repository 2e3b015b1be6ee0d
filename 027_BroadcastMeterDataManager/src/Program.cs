/*
 * Entry point that hands command-line arguments to a static MeterDataManagerApp instance.
 */
namespace BroadcastMeterDataManager
{
    internal class Program
    {
        public Program()
        {
        }

        static readonly MeterDataManagerApp App = new MeterDataManagerApp();

        static void Main(string[] args)
        {
            App.Main(args);
        }
    }
}
