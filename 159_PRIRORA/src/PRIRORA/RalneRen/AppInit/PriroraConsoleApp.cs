using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.TalbeVik;
using System.Threading;
using System.Diagnostics;

namespace PRIRORA.RalneRen.AppInit
{
    /// <summary>
    /// Initialisation manager for an PRIRORA console based application.
    /// </summary>
    public class PriroraConsoleApp : TempestApp
    {
        /// <summary>
        /// Released by DoShutDownTasks; Main blocks on it after init, so the console process stays
        /// alive until shutdown is requested.
        /// </summary>
        static readonly AutoResetEvent s_appShutdownEvent = new AutoResetEvent(false);

        /// <summary>
        /// Standard PRIRORA main entry point for console based applications.
        /// </summary>
        [SuppressMessage( "Microsoft.Usage", "CA2202:Do not dispose objects multiple times" )]
        public void Main(string[] args)
        {
            try
            {
                PerformInit();
                // PerformInit returns once every section has run; this wait keeps the main thread
                // parked until DoShutDownTasks sets the event.
                s_appShutdownEvent.WaitOne();

                PriroraApp.s_trace.End();

            }
            catch (Exception e)
            {
                bool isSeverityInitialised;
                // Before the severity step has recorded success, the trace source may not be
                // usable, so the failure is written to standard error instead; a missing parameter
                // counts as not initialised.
                if (InitParameters.TryGetParameter<bool>("InitTelnetAndSeverity.SeverityInitialised", out isSeverityInitialised) && isSeverityInitialised)
                {
                    PriroraApp.s_trace.TraceEvent(TraceEventType.Critical, 0, "PriroraConsoleApp.Main failed with {0}", e);
                }
                else
                {
                    Console.Error.WriteLine("PriroraConsoleApp.Main failed with {0}", e);
                }

                // Rethrown after logging so the failure still ends the process rather than leaving
                // it waiting on the shutdown event.
                throw;
            }
        }

        #region Framework Initialisation Overrides


        protected override void ConfigureInitOrder()
        {
            // The base order must exist first because the console sections are positioned relative
            // to the app begin section it creates.
            base.ConfigureInitOrder();
            BuildInitSections();
        }

        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            // The main thread is assigned the name 'Main' rather than the usual 'Dispatcher'
            InitParameters.AddParameter<string>("AddMainThreadToThreadManager.ThreadName", "Main");
        }

        #endregion


        /// <summary>
        /// Gets the initialisation section containing the PriroraConsoleApp initialisation elements.
        /// </summary>
        protected InitSection GetConsoleAppBeginInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraConsoleApp.Begin");
        }

        /// <summary>
        /// Gets the initialisation section containing the PriroraConsoleApp main initialisation element.
        /// </summary>
        protected InitSection GetConsoleAppMainInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraConsoleApp.Main");
        }

        /// <summary>
        /// Gets the initialisation section containing the PriroraConsoleApp shutdown initialisation elements.
        /// </summary>
        protected InitSection GetConsoleAppEndInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraConsoleApp.End");
        }


        /// <summary>
        /// Initialise TopLevelInitSection
        /// </summary>
        void BuildInitSections()
        {
            // The PriroraConsoleApp.Begin initialisation section is based on all elements within the app begin initialisation section
            // plus the titling/shell start 
            InitSection consoleAppBeginInitSection = new InitSection("PriroraConsoleApp.Begin", false);
            consoleAppBeginInitSection.AddLast(CreateInitElement("SetTitle", SetConsoleTitle));
            consoleAppBeginInitSection.AddLast(CreateInitElement("StartCmdInterp", StartCmdInterp));
            consoleAppBeginInitSection.AddLast(CreateInitElement("AddCommonCommands", AddCommonCommands));


            // Placed directly after the app begin section, so the title, command interpreter and
            // common commands run before any application-specific section.
            TopLevelInitSection.AddAfter(GetAppBeginInitSection(), consoleAppBeginInitSection);

            // Left empty here so derived apps can add their own elements between begin and end
            // through GetConsoleAppMainInitSection.
            InitSection consoleAppMainInitSection = new InitSection("PriroraConsoleApp.Main", false); // Specific main Console app code goes here
            TopLevelInitSection.AddAfter(consoleAppBeginInitSection, consoleAppMainInitSection);

            bool isAssignerServer;
            // The return value is ignored; an absent parameter leaves the flag false, so the
            // optional steps it guards are simply not added.
            InitParameters.TryGetParameter<bool>("AddConsoleInitSections.IsAssignerServer", out isAssignerServer);

            bool hasProjectClient;
            InitParameters.TryGetParameter<bool>("AddConsoleInitSections.HasProjectClient", out hasProjectClient);

            bool hasTelnetAccessControl;
            InitParameters.TryGetParameter<bool>("AddConsoleInitSections.HasTelnetAccessControl", out hasTelnetAccessControl);

            // Console initialisation and shut down is a collection of explicit initialisation elements as follows:
            InitSection consoleAppEndInitSectionP1 = new InitSection("PriroraConsoleApp.End", false);
            if (hasTelnetAccessControl)
            {
                consoleAppEndInitSectionP1.AddLast(CreateInitElement("InitTelnetAccessControl", InitTelnetAccessControl)); // Init the Access Control App to send console commands
            }
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("InitGroupDebugging", InitGroupDebugging)); // Finalise Group/Module Debugging
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("EndInitialisation", EndInitialisation));         // Complete INI Config File updates
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("SaveIniFiles", SaveIniFiles));                  // Save the INI Config Files
            // Marks 80% once configuration files are saved, before the garbage and thread tests
            // and service opening.
            consoleAppEndInitSectionP1.AddLast(CreateInitProgressReporter(80));
            // Skipped when there is a project client, presumably because the client restore step
            // follows.
            if (!hasProjectClient)
            {
                consoleAppEndInitSectionP1.AddLast(CreateInitElement("ForceGc2", ForceGc2));  // Nasty hack to force a garbage collection early before Console app gets too busy
            }
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("StartThreadTest", StartThreadTest));        // Start thread count tesing if enabled.
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("StartGarbageTest", StartGarbageTest));        // Start garbage memory leak testing if enabled.

            // Added after the access control step so the service is not opened before access
            // control is in place.
            if (isAssignerServer)
            {
                consoleAppEndInitSectionP1.AddLast(CreateInitElement("OpenAssignerService", OpenAssignerService));  // Open Assigner Service (must be after AccessControl handler has been completed)
            }
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("MakeDiscoverable", MakeDiscoverable));      // Make published Objects / Channels Discoverable
            // Runs after MakeDiscoverable so clients can find the published objects before this
            // step waits for them to connect.
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("WaitForAssignerClientsToConnect", WaitForAssignerClientsToConnect));      // Delay progress for clients (usually SessionManager) to connect to servers

            if (hasProjectClient)
            {
                consoleAppEndInitSectionP1.AddLast(CreateInitElement("WaitForProjectClientRestore", WaitForProjectClientRestore));
            }
            consoleAppEndInitSectionP1.AddLast(CreateInitElement("CompleteTrace", CompleteTrace));				// Write completion time trace message
            // 100% is reported last, only after every client wait and the completion trace have
            // finished.
            consoleAppEndInitSectionP1.AddLast(CreateInitProgressReporter(100));

            // Appended at the very end of the top-level section so shutdown-order elements run
            // after everything added earlier.
            TopLevelInitSection.AddLast(consoleAppEndInitSectionP1);
        }

        /// <summary>
        /// Sets the console title using either the application's friendly name (if it is available) or a fixed title of "PRIRORA Console App".
        /// </summary>
        static void SetConsoleTitle(InitParameters captionSet)
        {
            try
            {
                // FriendlyName is normally the executable name; any failure setting the title
                // falls back to a fixed title.
                Console.Title = AppDomain.CurrentDomain.FriendlyName;
            }
            catch (Exception)
            {
                Console.Title = "PRIRORA Console App";
            }
        }

        protected override void DoShutDownTasks(object sender, EventArgs eventArgs)
        {
            base.DoShutDownTasks(sender, eventArgs);
            // Set after the base tasks so Main only resumes and ends tracing once shutdown work is
            // done.
            s_appShutdownEvent.Set();
        }
    }
}
