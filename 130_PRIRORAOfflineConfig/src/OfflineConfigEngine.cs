/*
 * Builds the offline-config feature once. Init creates the singleton, whose constructor opens the
 * network service and then creates the browser function and subscriber associator that depend on
 * it. A control bound to the current showfile path passes each new text value to the command
 * handler's banned paths. The import events are forwarded accessors, so subscribers attach
 * directly to the command handler's events.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.OfflineConfig.Network;
using PRIRORA.TalbeVik.Platform;

namespace PRIRORA.OfflineConfig
{
	public class OfflineConfigEngine
	{
		private static OfflineConfigEngine s_instance;

		/// <summary>
		/// Returns null until Init has run; calling Init again replaces the instance.
		/// </summary>
		public static OfflineConfigEngine Instance { get { return s_instance; } }

		public static void Init()
		{
			s_instance = new OfflineConfigEngine();
		}

		private readonly OfflineConfigService m_service = new OfflineConfigService();

		private OfflineConfigBrowserAssignerFunction m_browserFunction;

		private OfflineConfigEngine()
		{
			CreateService();
			// Must follow CreateService, because the browser function and the associator take the
			// same m_service instance.
			StartFileHandler();
		}

		private void CreateService()
		{
			new SplitSingletonManagedService<IOfflineConfigService>(m_service, DefaultBindings.GetLargeMessageServiceBindings()).OpenService();
			new DiagnosticCmds(m_service);
		}

		private void StartFileHandler()
		{
			m_browserFunction = new OfflineConfigBrowserAssignerFunction("OfflineConfigBrowser", AssignerRegularity.AlwaysOnOther, 0, 0, m_service);
			new SubscriberFileAssociator(m_service, m_browserFunction.CommandHandler);
			SetupShowfilePathControl();
		}

		private void SetupShowfilePathControl()
		{
			var showfilePathControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.AlwaysOnDisplay, 0, 0);
			showfilePathControl.DisplayChanged += ShowfilePathOnDisplayChanged;
			AssignerLib.Assigner.TheAssigner.AssignById(showfilePathControl, new FunctionId("CurrentShowfilePath", AssignerRegularity.Regular, 0, 0));
		}

		private void ShowfilePathOnDisplayChanged( object sender, ValueEventArgs valueEventArgs )
		{
			var showfilePathEvent = valueEventArgs as TextValueEventArgs;
			// Display changes that are not text values are ignored.
			if ( showfilePathEvent != null )
			{
				m_browserFunction.CommandHandler.UpdateBannedPaths( showfilePathEvent.TxtValue );
			}
		}

		/// <summary>
		/// Adding or removing a handler here requires StartFileHandler to have run, which the
		/// constructor guarantees.
		/// </summary>
		public event EventHandler<ConfigImportEventArgs> ImportToClientsStarted
		{
			add
			{
				m_browserFunction.CommandHandler.ImportStarted += value;
			}
			remove
			{
				m_browserFunction.CommandHandler.ImportStarted -= value;
			}
		}

		public event EventHandler<ConfigImportEventArgs> ImportToClientsEnded
		{
			add
			{
				m_browserFunction.CommandHandler.ImportEnded += value;
			}
			remove
			{
				m_browserFunction.CommandHandler.ImportEnded -= value;
			}
		}
	}
}
