namespace BroadcastAppManager
{
    using PRIRORA.AssignerLib;
    using PRIRORA.FrontPanel.Shared;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.RalneRen.AppInit;
    using PRIRORA.RalneRen.Platform;
    using PRIRORA.TalbeVik;
    using PRIRORA.SystemStartSequencerClientLib;
    using PRIRORA.TempestUtils;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform;
    using System;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    using System.Windows;

    public class QueueContext : System.Windows.Application
    {
        private bool _contentLoaded;

        private readonly ServerOptions _broadcastAppManagerApp = new ServerOptions();

        public QueueContext()
        {
        }

        private ServerOptions BroadcastAppManagerApp
        {
            get { return _broadcastAppManagerApp; }
        }

        private void App_OnStartup(object sender, StartupEventArgs args)
        {
            BroadcastAppManagerApp.AppStartup(this, sender, args);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void ConnectDevice()
        {
            if (_contentLoaded)
            {
                return; 
            }
            _contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(this.App_OnStartup);
            System.Uri resourceLocater = new System.Uri("/BroadcastAppManager;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void ExtractDrive()
        {
			QueueContext application = new QueueContext();
            application.ConnectDevice();
            application.Run();
        }
    }

	internal sealed class ServerOptions : PriroraWpfApp
	{
	public ServerOptions() {}

	    private ProjectInvoker DataRoot
	    {
		get { return m_dataRoot; }
		set { m_dataRoot = value; }
	    }

		private ProjectInvoker m_dataRoot;

        private DatabaseType MenuWindow
		{
			get { return m_mainWindow; }
			set  { m_mainWindow = value; }
        }

		private DatabaseType m_mainWindow;

		protected override void ConfigureInitParameters()
	    {
		base.ConfigureInitParameters();

		base.InitParameters.AddParameter<bool>("AddWpfInitSections.IsAssignerServer", false);
		base.InitParameters.AddParameter<string>("InitTelnetAndSeverity.Prompt", "BroadcastAppManager");
		base.InitParameters.AddParameter<int>("InitTelnetAndSeverity.TelnetPort", 2449);
		base.InitParameters.AddParameter<bool>("InitTelnetAndSeverity.ReadFromConsole", false);
		base.InitParameters.AddParameter<DetectionScope>("DetectNetworkAdapters.DetectionScope", DetectionScope.Discover);
		base.InitParameters.AddParameter<PRIRORA.NetworkDatabaseLib.NetworkComponentType>("StartNetworkDatabaseDiscovery.NetworkComponentType", PRIRORA.NetworkDatabaseLib.NetworkComponentType.Broadcast_AppManager);

		base.InitParameters.AddParameter<string>("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastAppManager");
		base.InitParameters.AddParameter<bool>("RegisterWithSystemStartSequencer.HasGui", true);
		base.InitParameters.AddParameter<long>("GarbageTest.MaximumMemoryUse", 429496729);
		base.InitParameters.AddParameter<long>("GarbageTest.HighMemoryUse", 322122547);
		base.InitParameters.AddParameter<long>("GarbageTest.NormalMemoryUse", 268435456);
		base.InitParameters.AddParameter<RalneRenInitFlags>("InitRalneRen.RalneRenInitFlags", RalneRenInitFlags.LateLicense | RalneRenInitFlags.LateGenlock);
		}

		protected override void ConfigureInitOrder()
		{
		base.ConfigureInitOrder();

		InsertPage(base.GetWpfAppBeginInitSection());
		OpenAction(base.GetWpfAppNonDispatcherBeginInitSection());
		ClearReference(base.GetWpfAppNonDispatcherMiddleInitSection());
		EnableContext(base.GetWpfAppDispatcherMainInitSection());
        }

		protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
	    {
		AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
		}

		protected override Assigner CreateAssigner(InitParameters parameters)
		{
		return new BroadcastAppManagerAssigner();
		}

		private void InsertPage(InitSection section)
		{
			section.AddLast(base.CreateInitElement("ScreenConfiguration", new InitElementImpl(ExitOptions)));
		}
		
		private void OpenAction(InitSection section)
		{
		section.AddLast(base.CreateInitProgressReporter(30));
		section.AddLast(base.CreateInitElement("Build Data Root", new InitElementImpl(UncheckDeployment)));
		section.AddLast(base.CreateInitProgressReporter(40));
		section.AddLast(base.CreateInitElement("Create App Manager Functions", new InitElementImpl(ResolveDevice))); 
		section.AddLast(base.CreateInitProgressReporter(50));
		section.AddLast(base.CreateInitElement("Function and Control Groups", new InitElementImpl(RegisterAddin)));
		section.AddLast(base.CreateInitProgressReporter(60));
		section.AddLast(base.CreateInitElement("Load Data Root", new InitElementImpl(EditStore)));
		section.AddLast(base.CreateInitProgressReporter(70));
		section.AddLast(base.CreateInitElement("Make Initial Assignments", new InitElementImpl(ReduceAction)));
		section.AddLast(base.CreateInitProgressReporter(80));
		section.AddLast(base.CreateInitElement("CSGS/USGS Load", new InitElementImpl(FindAspect)));
		section.AddLast(base.CreateInitElement("Startup actions based on user settings", new InitElementImpl(FindView)));   
		}

		private void ClearReference(InitSection section)
		{
		section.AddLast(base.CreateInitElement("Set DataContext", new InitElementImpl(DeployGroup)));
		}

		private void EnableContext(InitSection section)
		{
		section.AddLast(base.CreateInitElement("Create SolsaAppManager View Window", new InitElementImpl(SaveToolbox)));
		}

		private void CopyEditor()
		{
			try
			{
				MenuWindow = new DatabaseType();
				MenuWindow.Closing += DetachMethod;
				base.App.MainWindow = MenuWindow;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}

		private void DetachMethod(object sender, CancelEventArgs e)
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

		private void UncheckDeployment(InitParameters parameters)
		{
			DataRoot = new ProjectInvoker();
		}

		private void EditStore(InitParameters parameters)
		{
			DataRoot.Load();
		}

		private void ReduceAction(InitParameters parameters)
		{
			if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
			{
				return;
			}
			DataRoot.PerformTreeAction<IMakesInitialAssignments>(e => e.MakeInitialAssignments());
		}

		private void ExitOptions(InitParameters parameters)
		{
			new PRIRORA.ScreenConfigurationLib.ScreenConfiguration(null);
		}

		private void ResolveDevice(InitParameters parameters)
		{
			DiskHelper.OpenSolution();
		}

		private void RegisterAddin(InitParameters parameters)
		{
        	new DockingPaneEventArgs().BuildGroups();
		}

		private void FindView(InitParameters parameters)
		{
        	DiskContext.ListDomain(DataRoot);
		}

		private void DeployGroup(InitParameters parameters)
		{
		base.App.Dispatcher.BeginInvoke(new Action(CleanControl), new object[] {  });
		}

		private void CleanControl()
		{
		base.App.MainWindow.DataContext = DataRoot;
		}

		private void FindAspect(InitParameters parameters)
		{
			PRIRORA.GenericFunctionLib.ConsoleStorageGenericStorage.LoadValuesFromFile();
			PRIRORA.GenericFunctionLib.UserStorageGenericStorage.LoadValuesFromFile();
		}

		private void SaveToolbox(InitParameters parameters)
		{
		CopyEditor();
		}
	}
}
