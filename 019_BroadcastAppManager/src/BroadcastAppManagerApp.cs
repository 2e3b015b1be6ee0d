/*
 * Sets up the app manager's startup by overriding PriroraWpfApp hooks: it supplies init
 * parameters, picks the non-server assigner, sets the surface id provider and fills the base
 * class's init sections with named steps. The non-dispatcher begin section is filled with AddLast
 * in the order the steps depend on each other: build the view model, create functions, build
 * groups, load the view model, make assignments, load stored values, then run startup actions. The
 * view model is kept in dataRoot and shared by these steps. The window is created in the
 * dispatcher main section, and the view model becomes its DataContext through a queued dispatcher
 * call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.GenericFunctionLib;

namespace BroadcastAppManager
{
	internal sealed class BroadcastAppManagerApp : PriroraWpfApp
	{
		private BroadcastAppManagerViewModel dataRoot;

		private BroadcastAppManagerMainWindow menuWindow;

		private BroadcastAppManagerViewModel DataRoot
		{
			get
			{
				return dataRoot;
			}
			set
			{
				dataRoot = value;
			}
		}

		private BroadcastAppManagerMainWindow MenuWindow
		{
			get
			{
				return menuWindow;
			}
			set
			{
				menuWindow = value;
			}
		}

		public BroadcastAppManagerApp()
		{
		}

		/// <summary>
		/// Base parameters are added first, then app settings whose keys are named as
		/// "InitStep.Setting" for the base init step that reads them.
		/// </summary>
		protected override void ConfigureInitParameters()
		{
			base.ConfigureInitParameters();
			// Runs as a non-server assigner; CreateAssigner below returns the local BroadcastAppManagerAssigner.
			base.InitParameters.AddParameter("AddWpfInitSections.IsAssignerServer", false);
			base.InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "BroadcastAppManager");
			base.InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2449);
			base.InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);
			base.InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.Physical);
			base.InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.FrontPanelCardCage);
			base.InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastAppManager");
			base.InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", true);
			// Byte thresholds in falling order: 429496729 is about 409.6 MiB, 322122547 about
			// 307.2 MiB and 268435456 exactly 256 MiB.
			base.InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 429496729L);
			base.InitParameters.AddParameter("GarbageTest.HighMemoryUse", 322122547L);
			base.InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 268435456L);
			// The flags are combined with bitwise OR, so both application and database logging are
			// enabled.
			base.InitParameters.AddParameter("InitRalneRen.RalneRenInitFlags", RalneRenInitFlags.ApplicationLoggingMask | RalneRenInitFlags.DatabaseLoggingMask);
		}

		/// <summary>
		/// The base order is set up first; each app-specific section is then fetched from the base
		/// class and appended to.
		/// </summary>
		protected override void ConfigureInitOrder()
		{
			base.ConfigureInitOrder();
			ConfigureBeginSection(base.GetWpfAppBeginInitSection());
			ConfigureNonDispatcherBeginSection(base.GetWpfAppNonDispatcherBeginInitSection());
			ConfigureNonDispatcherMiddleSection(base.GetWpfAppNonDispatcherMiddleInitSection());
			ConfigureDispatcherMainSection(base.GetWpfAppDispatcherMainInitSection());
		}

		/// <summary>
		/// The parameters are not used; the provider is set through a static setter, so it applies
		/// to every AssignerControlViewModel in the process.
		/// </summary>
		protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
		{
			AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
		}

		protected override PRIRORA.AssignerLib.Assigner CreateAssigner(InitParameters parameters)
		{
			return new BroadcastAppManagerAssigner();
		}

		private void ConfigureBeginSection(InitSection section)
		{
			section.AddLast(base.CreateInitElement("ScreenConfiguration", (InitParameters parameters) => new ScreenConfiguration(null)));
		}

		private void ConfigureNonDispatcherBeginSection(InitSection section)
		{
			// The progress reporters from 30 to 80 sit between the steps, so reported progress
			// rises as each step ends.
			section.AddLast(base.CreateInitProgressReporter(30));
			section.AddLast(base.CreateInitElement("Build Data Root", BuildDataRoot));
			section.AddLast(base.CreateInitProgressReporter(40));
			// Sets the BroadcastAppManagerFunctions LoadByDefault properties; they stay null until this runs, so
			// the startup actions must come after it.
			section.AddLast(base.CreateInitElement("Create App Manager Functions", (InitParameters parameters) => BroadcastAppManagerFunctions.CopyActivity()));
			section.AddLast(base.CreateInitProgressReporter(50));
			// Runs after the functions exist, so that the groups built here can refer to them by
			// name.
			section.AddLast(base.CreateInitElement("Function and Control Groups", delegate
			{
				new BroadcastAppManagerGroups().BuildGroups();
			}));
			section.AddLast(base.CreateInitProgressReporter(60));
			// Loading needs the view model made by "Build Data Root" earlier in this same section.
			section.AddLast(base.CreateInitElement("Load Data Root", LoadDataRoot));
			section.AddLast(base.CreateInitProgressReporter(70));
			// Assignments are made on the loaded view model, which is why this step follows "Load
			// Data Root".
			section.AddLast(base.CreateInitElement("Make Initial Assignments", MakeInitialAssignments));
			section.AddLast(base.CreateInitProgressReporter(80));
			// Loads the console and user generic storage values from file before the startup
			// actions that depend on user settings.
			section.AddLast(base.CreateInitElement("CSGS/USGS Load", (InitParameters parameters) =>
			{
				ConsoleStorageGenericStorage.LoadValuesFromFile();
				UserStorageGenericStorage.LoadValuesFromFile();
			}));
			section.AddLast(base.CreateInitElement("Startup actions based on user settings", RunStartupActions));
		}

		private void ConfigureNonDispatcherMiddleSection(InitSection section)
		{
			// Uses DataRoot, which the begin section built and loaded earlier.
			section.AddLast(base.CreateInitElement("Set DataContext", SetDataContext));
		}

		private void ConfigureDispatcherMainSection(InitSection section)
		{
			section.AddLast(base.CreateInitElement("Create SolsaAppManager View Window", CreateViewWindow));
		}

		/// <summary>
		/// An exception is written to the console and rethrown, so a failed window creation still
		/// fails the init step.
		/// </summary>
		private void CreateMainWindow()
		{
			try
			{
				MenuWindow = new BroadcastAppManagerMainWindow();
				MenuWindow.Closing += MainWindow_Closing;
				// Setting App.MainWindow makes this window the target that ApplyDataContext later
				// assigns to.
				base.App.MainWindow = MenuWindow;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}

		/// <summary>
		/// On a console the close is always cancelled. When the app was started by the sequencer,
		/// the close is cancelled and an exit is requested from the sequencer instead. Otherwise
		/// the window closes normally.
		/// </summary>
		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole)
			{
				e.Cancel = true;
				return;
			}
			if (SystemStartSequencerClient.IsStartedUsingSss)
			{
				SystemStartSequencerClient.Instance.RequestExit();
				e.Cancel = true;
			}
		}

		private void BuildDataRoot(InitParameters sp)
		{
			DataRoot = new BroadcastAppManagerViewModel();
		}

		private void LoadDataRoot(InitParameters paras)
		{
			DataRoot.Load();
		}

		/// <summary>
		/// Skipped in design mode. Otherwise it walks the view model tree and calls
		/// MakeInitialAssignments on each node that implements IMakesInitialAssignments.
		/// </summary>
		private void MakeInitialAssignments(InitParameters sp)
		{
			if (!PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
			{
				DataRoot.PerformTreeAction<IMakesInitialAssignments>(delegate(IMakesInitialAssignments mia)
				{
					mia.MakeInitialAssignments();
				});
			}
		}

		private void RunStartupActions(InitParameters parameters)
		{
			DefaultAppsLauncher.UncheckDockingPane(DataRoot);
		}

		private void SetDataContext(InitParameters parameters)
		{
			// BeginInvoke queues ApplyDataContext to run later on the UI thread, not directly
			// within this non-dispatcher step.
			base.App.Dispatcher.BeginInvoke(new Action(ApplyDataContext));
		}

		private void ApplyDataContext()
		{
			base.App.MainWindow.DataContext = DataRoot;
		}

		private void CreateViewWindow(InitParameters parameters)
		{
			CreateMainWindow();
		}
	}
}
