using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace BroadcastAppManager
{
	/// <summary>
	/// Application logic and initialization for AppManager
	/// </summary>
	public class App : Application
	{
		private bool contentLoaded;

		private readonly BroadcastAppManagerApp app = new BroadcastAppManagerApp();

		private BroadcastAppManagerApp BroadcastAppManagerApp
		{
			get
			{
				return app;
			}
		}

		public App()
		{
		}

		private void App_OnStartup(object sender, StartupEventArgs args)
		{
			BroadcastAppManagerApp.AppStartup(this, sender, args);
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void ResolveTreeNode()
		{
			if (contentLoaded)
			{
				return;
			}
			contentLoaded = true;
			base.Startup += new StartupEventHandler(App_OnStartup);
			Uri resourceLocator = new Uri("/BroadcastAppManager;component/app.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		/// <summary>
		/// Application Entry Point.
		/// </summary>
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[STAThread]
		public static void Main()
		{
			App app = new App();
			app.ResolveTreeNode();
			app.Run();
		}
	}
}
