using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace BroadcastAppManager
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public class BroadcastAppManagerMainWindow : Window, IComponentConnector
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BroadcastAppManagerMainWindow", SourceLevels.Warning);

		internal TextBlock pretendOnConsoleText;

		internal UsageLevelBar usageLevelBar;

		private bool contentLoaded;

		public BroadcastAppManagerMainWindow()
		{
			InitializeComponent();
			Stylus.SetIsPressAndHoldEnabled(this, false);
			if (ProcessUtil.PretendOnAConsole)
			{
				pretendOnConsoleText.Visibility = Visibility.Visible;
				s_trace.TraceEvent(TraceEventType.Warning, 0, "PretendOnAConsole flag is true, this breaks some features in the app manager");
			}
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}
			contentLoaded = true;
			Uri resourceLocator = new Uri("/BroadcastAppManager;component/mainwindow.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.pretendOnConsoleText = (TextBlock)target;
				break;
			case 2:
				this.usageLevelBar = (UsageLevelBar)target;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
}
