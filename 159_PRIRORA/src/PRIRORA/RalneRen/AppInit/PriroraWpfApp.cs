using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Collections.Generic;
using PRIRORA.TalbeVik;
using PRIRORA.GUIUtils;
using PRIRORA.RalneRen.Platform;
using PRIRORA.Diagnostics.Platform.DispatcherWork;
using System.Windows.Threading;
using PRIRORA.Diagnostics.Platform.DispatcherWork.Commands;
using DispatcherUtils = PRIRORA.GUIUtils.DispatcherUtils;

namespace PRIRORA.RalneRen.AppInit
{
    /// <summary>
    /// Abstract class providing a base class initialisation manager for an PRIRORA WPF application.
    /// </summary>
    public abstract class PriroraWpfApp : TempestApp
    {
        string[] m_startupArgs;

        #region Overridable Framework Initialisation Properties


        /// <summary>
        /// Override this method to configure the network group settings.
        /// </summary>
        protected abstract void ConfigureNetworkGroupSettings(InitParameters parameters);

        #endregion




        #region Construction

        protected PriroraWpfApp()
        {
        }

        #endregion


        #region Public Functions

        [SuppressMessage("Microsoft.Usage", "CA2202:Do pnot dispose objects multiple times"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#")]
        public void AppStartup(Application app, object sender, StartupEventArgs args)
        {
            try
            {
                // Saved for GetStartupArgs, which enumerates this array and fails if it is read
                // before startup.
                m_startupArgs = args.Args;
                // Set before PerformInit because later elements use App for its dispatcher and
                // main window.
                App = app;

                PerformInit();
            }
            catch (Exception e)
            {
                bool isSeverityInitialised;
                // As in the console app, tracing is used only once severity is known to be
                // initialised; otherwise the console receives the message.
                if (InitParameters.TryGetParameter<bool>("InitTelnetAndSeverity.SeverityInitialised", out isSeverityInitialised) && isSeverityInitialised)
                {
                    PriroraApp.s_trace.TraceEvent(TraceEventType.Critical, 0, "PriroraWpfApp.AppStartup failed with {0}", e);
                }
                else
                {
                    Console.WriteLine("PriroraWpfApp.AppStartup failed with {0}", e);
                }

                throw;
            }
        }

        #endregion
        #region Framework Initialisation Overrides

        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();
            BuildInitSections();
        }

        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();
            // The main thread is assigned the name 'Dispatcher' rather than the usual 'Main'
            InitParameters.AddParameter<string>("AddMainThreadToThreadManager.ThreadName", "Dispatcher");
            // The WPF variant also routes dispatcher exceptions to the unhandled exception
            // handler, unlike the console variant.
            InitParameters.AddParameter<bool>("RegisterForUnhandledExceptions.IncludeDispatcherExceptions", true);
        }

        #endregion



        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppBeginInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.Begin");
        }

        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp non-dispatcher initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppNonDispatcherInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.NonDispatcherInit");
        }
        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp non-dispatcher initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppNonDispatcherBeginInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.NonDispatcherInit.Begin");
        }
        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp non-dispatcher initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppNonDispatcherMiddleInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.NonDispatcherInit.Middle");
        }
        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp non-dispatcher initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppNonDispatcherEndInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.NonDispatcherInit.End");
        }

        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp dispatcher initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppDispatcherBeginInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.DispatcherInit.Begin");
        }

        /// <summary>
        /// Gets the initialisation section containing the PriroraWpfApp dispatcher initialisation elements.
        /// </summary>
        protected InitSection GetWpfAppDispatcherMainInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraWpfApp.DispatcherInit.Main");
        }

        /// <summary>
        /// Initialise TopLevelInitSection
        /// </summary>
        void BuildInitSections()
        {
            // The PriroraWpfApp.Begin initialisation section is based on all elements within the app begin initialisation section
            //  plus the CreateLocalDispatchers explicit initialisation element.
            InitSection wpfAppBeginInitSection = new InitSection("PriroraWpfApp.Begin", false);
            // Local dispatchers are created first so later elements in this section can depend on
            // them.
            wpfAppBeginInitSection.AddLast(CreateInitElement("CreateLocalDispatchers", CreateLocalDispatchers));
            wpfAppBeginInitSection.AddLast(CreateInitElement("StartDispatcherProfiling", StartDispatcherProfiling));
            wpfAppBeginInitSection.AddLast(CreateInitElement("ConfigureNetworkGroupSettings", ConfigureNetworkGroupSettings));
            wpfAppBeginInitSection.AddLast(CreateInitElement("InitialiseAssigner", InitialiseAssigner));

            TopLevelInitSection.AddAfter(GetAppBeginInitSection(), wpfAppBeginInitSection);

            // The PriroraWpfApp.DispatcherInit.Begin initialisation section is initially empty but will also contain all elements added to TopLevelInitSection
            // after the SlWpfApp.DispatcherInit.Begin initialisation section.
            InitSection dispatcherInitBeginInitSection = new InitSection("PriroraWpfApp.DispatcherInit.Begin", false);
            // Left empty here; elements derived apps add to this section run before the
            // non-dispatcher work is released.
            TopLevelInitSection.AddAfter(wpfAppBeginInitSection, dispatcherInitBeginInitSection);

            // Created with true, unlike the others, so this section's children are treated
            // differently by InitSection, presumably running apart from the dispatcher thread.
            InitSection nonDispatcherInitSection = new InitSection("PriroraWpfApp.NonDispatcherInit", true);

            InitSection nonDispatcherBeginInitSection = new InitSection("PriroraWpfApp.NonDispatcherInit.Begin", false);
            nonDispatcherBeginInitSection.AddLast(CreateInitElement("StartCmdInterp", StartCmdInterp));
            nonDispatcherBeginInitSection.AddLast(CreateInitElement("AddCommonCommands", AddCommonCommands));
            nonDispatcherBeginInitSection.AddLast(CreateInitElement("InitRalneRen", InitRalneRen));
            nonDispatcherInitSection.AddLast(nonDispatcherBeginInitSection);

            // We can only start PriroraWpfApp.NonDispatcherInit after the PriroraWpfApp.DispatcherInit.Begin has completed
            // Create an explicit initialisation event signal and wait pair to add as elements to PriroraWpfApp.DispatcherInit.Begin and PriroraWpfApp.NonDispatcherInit.Middle
            InitEventSignal signalDispatcherInit;
            InitEventWait waitDispatcherInit;
            // The signal is the final element of the dispatcher main section and the wait sits in
            // the non-dispatcher middle section, so the remaining non-dispatcher steps block until
            // dispatcher init completes.
            PriroraApp.CreateInitEventSignalAndWaitPair("PriroraWpfApp.DispatcherInitComplete", out signalDispatcherInit, out waitDispatcherInit);

            bool hasTelnetAccessControl;
            InitParameters.TryGetParameter<bool>("AddWpfInitSections.HasTelnetAccessControl", out hasTelnetAccessControl);

            InitSection nonDispatcherMiddleInitSection = new InitSection("PriroraWpfApp.NonDispatcherInit.Middle", false);
            if (hasTelnetAccessControl)
            {
                nonDispatcherMiddleInitSection.AddLast(CreateInitElement("InitTelnetAccessControl", InitTelnetAccessControl)); // Init the Access Control App to send console commands
            }
            nonDispatcherMiddleInitSection.AddLast(CreateInitElement("InitGroupDebugging", InitGroupDebugging)); // Finalise Group/Module Debugging
            nonDispatcherMiddleInitSection.AddLast(CreateInitElement("EndInitialisation", EndInitialisation));         // Complete INI Config File updates
            nonDispatcherMiddleInitSection.AddLast(CreateInitElement("SaveIniFiles", SaveIniFiles));                  // Save the INI Config Files
            // Reports 60% before waiting on the dispatcher, so progress shows that configuration
            // is saved even while the wait is pending.
            nonDispatcherMiddleInitSection.AddLast(CreateInitProgressReporter(60));
            

            // Must stay last in the middle section so the end section, including ShowAppWindow,
            // never runs before dispatcher init finishes.
            nonDispatcherMiddleInitSection.AddLast(waitDispatcherInit);
            nonDispatcherInitSection.AddLast(nonDispatcherMiddleInitSection);

            bool isAssignerServer;
            InitParameters.TryGetParameter<bool>("AddWpfInitSections.IsAssignerServer", out isAssignerServer);
            
            bool hasProjectClient;
            InitParameters.TryGetParameter<bool>("AddWpfInitSections.HasProjectClient", out hasProjectClient);


            // Application initialisation and shut down is a collection of explicit initialisation elements as follows
            InitSection nonDispatcherEndInitSection = new InitSection("PriroraWpfApp.NonDispatcherInit.End", false);
            if (!hasProjectClient)
            {
                nonDispatcherEndInitSection.AddLast(CreateInitElement("ForceGc2", ForceGc2));  // Nasty hack to force a garbage collection early before app gets too busy
            }
            nonDispatcherEndInitSection.AddLast(CreateInitElement("StartThreadTest", StartThreadTest));        // Start thread count tesing if enabled.
            nonDispatcherEndInitSection.AddLast(CreateInitElement("StartGarbageTest", StartGarbageTest));        // Start garbage memory leak testing if enabled.

            if (isAssignerServer)
            {
                nonDispatcherEndInitSection.AddLast(CreateInitElement("OpenAssignerService", OpenAssignerService));  // Open Assigner Service (must be after AccessControl handler has been completed)
            }
            nonDispatcherEndInitSection.AddLast(CreateInitElement("MakeDiscoverable", MakeDiscoverable));      // Make published Objects / Channels Discoverable
            nonDispatcherEndInitSection.AddLast(CreateInitElement("WaitForAssignerClientsToConnect", WaitForAssignerClientsToConnect));      // Delay progress for clients (usually SessionManager) to connect to servers
            
            if (hasProjectClient)
            {
                nonDispatcherEndInitSection.AddLast(CreateInitElement("WaitForProjectClientRestore", WaitForProjectClientRestore));
            }

            // Run after client connection and project restore so the window appears only when the
            // app is ready.
            nonDispatcherEndInitSection.AddLast(CreateInitElement("ShowAppWindow", InvokeShowAppWindow));            // Run ShowAppWindow on the dispatcher of the App
            nonDispatcherEndInitSection.AddLast(CreateInitElement("CompleteTrace", CompleteTrace));				// Write completion time trace message
            nonDispatcherEndInitSection.AddLast(CreateInitProgressReporter(100));

            nonDispatcherInitSection.AddLast(nonDispatcherEndInitSection);

            // Placed after the dispatcher begin section and before the dispatcher main section.
            TopLevelInitSection.AddAfter(dispatcherInitBeginInitSection, nonDispatcherInitSection);


            InitSection wpfAppMainInitSection = new InitSection("PriroraWpfApp.DispatcherInit.Main", false);
            // AddFinal keeps the signal after any elements that derived apps add later, so the
            // wait is released only when the whole main section is done.
            wpfAppMainInitSection.AddFinal(signalDispatcherInit);
            TopLevelInitSection.AddAfter(nonDispatcherInitSection, wpfAppMainInitSection);
        }

        protected Application App { get; private set; }


        protected virtual void ShowAppWindow(InitParameters parameters)
        {
            // A missing main window is traced as an error rather than thrown, so init still
            // reaches 100%.
            if (App.MainWindow != null)
            {
                try
                {
                    App.MainWindow.Show();
                }
                catch (Exception e)
                {
                    PriroraApp.s_trace.TraceEvent(TraceEventType.Error, 0, "PriroraWpfApp: Failed to show app Window: {0}", e);
                }
            }
            else
            {
                PriroraApp.s_trace.TraceEvent(TraceEventType.Error, 0, "PriroraWpfApp.ShowAppWindow: no valid Window to show");
            }
        }


        void CreateLocalDispatchers(InitParameters captionSet)
        {
            bool doNotInit;
            // The LocalDispatchers.DoNotInit parameter lets an app skip dispatcher creation;
            // absent or false means initialise.
            if (captionSet.TryGetParameter<bool>("LocalDispatchers.DoNotInit", out doNotInit) && doNotInit)
            {
                return;
            }

            DispatcherUtils.LocalDispatchers.Init();
        }

        void StartDispatcherProfiling(InitParameters captionSet)
        {
            DispatcherProfilingCommands.Build(new DispatcherProfiler());
        }

        void InitRalneRen(InitParameters captionSet)
        {
            RalneRenInitFlags ralneRenInitFlags;
            // No default exists for these flags, so a missing parameter stops init with an
            // exception.
            if (!captionSet.TryGetParameter<RalneRenInitFlags>("InitRalneRen.RalneRenInitFlags", out ralneRenInitFlags))
            {
                throw new ArgumentException("Could not get parameter: InitRalneRen.RalneRenInitFlags");
            }

            RalneRen.Platform.RalneRenInit.Init(ralneRenInitFlags);
        }


        /// <summary>
        /// Yields lazily, so a null argument array only fails when the sequence is enumerated.
        /// </summary>
        protected IEnumerable<string> GetStartupArgs()
        {
            foreach (var arg in m_startupArgs)
            {
                yield return arg;
            }
        }

        protected override void DoShutDownTasks(object sender, EventArgs e)
        {
            base.DoShutDownTasks(sender, e); // do the things the base class does
            //Shut down WPF Dispatcher thread safely
            App.Dispatcher.BeginInvoke((Action)App.Shutdown, DispatcherPriority.Send);
        }

        void InvokeShowAppWindow(InitParameters captionSet)
        {
            // Invoke blocks this init thread until the window is shown, so CompleteTrace and the
            // 100% report follow it.
            App.Dispatcher.Invoke((Action<InitParameters>)ShowAppWindow, DispatcherPriority.Render, captionSet); // Need DispatcherPriority.Render as the theme resources have also only just been added to App.Resources.MergedDictionaries.
        }
    }
}
