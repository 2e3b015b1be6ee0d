namespace BroadcastAudioServer
{
    using PRIRORA.RalneRen.AppInit;

    /// <summary>
    /// The class holding the program entry point.
    /// </summary>
    internal class Program
    {
        #region Static Fields

        /// <summary>
        /// The console application.
        /// </summary>
        private static readonly BroadcastAudioServerApp application = new BroadcastAudioServerApp();

        #endregion

        #region Methods

        /// <summary>
        /// Program entry point.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        private static void Main(string[] args)
        {
            // All start-up work is delegated to the shared application host; this entry point adds
            // nothing else, so any process-level setup belongs in that host.
            application.Main(args);
        }

        #endregion
    }
}
