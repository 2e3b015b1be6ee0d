using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
    /// <summary>
    /// Assigns an LED function that reports whether console configuration is in progress and tracks its state.
    /// </summary>
    internal class ConsoleConfigMonitor
    {
        private AutoEventAssignerControl _autoControl;
        private readonly Server _server;
        private bool _consoleConfigInProgress;
        private readonly object _stateLock = new object();

        public ConsoleConfigMonitor(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// Thread-safe toggle for auto console configuration
        /// </summary>
        public bool ConsoleConfigInProgress
        {
            get
            {
                lock (_stateLock)
                {
                    return _consoleConfigInProgress;
                }
            }

            private set
            {
                lock (_stateLock)
                {
                    _consoleConfigInProgress = value;
                }
            }
        }
        /// <summary>
        /// Function to auto assign a led button to the console configuration function
        /// </summary>
        public void AssignConsoleConfigFunction()
        {
            // Listens for display changes of the console-config progress function and also binds
            // it to an LED.
            _autoControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.ConsoleConfigProgressFunction, 0,
                                      0);
            _autoControl.DisplayChanged += ConsoleConfigStateChanged;
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(_autoControl, new FunctionId("Console Config In Progress",
                AssignerRegularity.ConfigurationFunction, 0, 0), AssignerFunctionLocation.LedFunction);
        }

        /// <summary>
        /// Event handler for the console config in progress function
        /// </summary>
        /// <param name="sender">ignored</param>
        /// <param name="e">The new LED state</param>
        private void ConsoleConfigStateChanged(object sender, ValueEventArgs e)
        {
            var value = e as LedValueEventArgs;
            if (value != null)
            {
                // Any LED state other than On counts as not in progress.
                ConsoleConfigInProgress = value.LedStatus == LedStatus.On;
                if (value.LedStatus == LedStatus.On)
                {
                    // Console configuration taking over closes any modal dialog, such as the one
                    // from safe shutdown.
                    _server.ExitModalDialog();
                }
            }
        }
    }
}
