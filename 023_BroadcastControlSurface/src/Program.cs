namespace BroadcastControlSurface
{
    class Program
    {
        private static readonly ControlSurfaceApp s_app = new ControlSurfaceApp();

        /// <summary>
        /// Entry point for application startup.
        /// </summary>
        private static void Main(string[] args)
        {
            // All start-up is delegated to the application object, which is built when the static
            // field is initialised.
            s_app.Main(args);
        }
    }
}
