/*
 * Tracks whether a console configuration is in progress by watching the LED display of an
 * automatic assigner control bound to the reserved "Console Config In Progress" function. Start
 * creates the control, subscribes to its display changes and assigns it. After that, each LED
 * change updates ConfigInProgress, and an LED turning on also calls the server's
 * UncheckDeployment. The flag is read and written under a lock, so callers on other threads see
 * the latest value.
 */
using System;
using System.ServiceModel;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace Project
{
    class ConsoleConfigMonitor
    {
        private AutoEventAssignerControl consoleAssigner;
        private readonly Server server;
        /// <summary>
        /// Written only by the display-change handler, through the locked property setter.
        /// </summary>
        private bool configInProgress;
        private readonly object syncRoot = new object();

        public ConsoleConfigMonitor(Server server)
        {
            this.server = server;
        }

        public bool ConfigInProgress {
        get {
            lock (syncRoot)
            {
                return configInProgress;
            }
        }
        private set {
            lock (syncRoot)
            {
                configInProgress = value;
            }
        }}

        public void Start()
        {
            consoleAssigner = new AutoEventAssignerControl("Automatic", AssignerRegularity.AUTOMATIC, 0, 0);
            consoleAssigner.DisplayChanged += OnConsoleAssignerDisplayChanged;
            Assigner.TheAssigner.AssignById(consoleAssigner, new FunctionId("Console Config In Progress", AssignerRegularity.RESERVED, 0, 0), AssignerFunctionLocation.SERVER_FUNCTION);
        }

        private void OnConsoleAssignerDisplayChanged(object sender, ValueEventArgs args)
        {
            // Only LED-type display values are handled; any other ValueEventArgs leaves the flag
            // unchanged.
            if (args is LedValueEventArgs e)
            {
                // Any status other than ON clears the flag.
                ConfigInProgress = e.LedStatus.Equals(LedStatus.ON);
                if (e.LedStatus.Equals(LedStatus.ON))
                {
                    server.UncheckDeployment();
                }
            }
        }
    }
}
