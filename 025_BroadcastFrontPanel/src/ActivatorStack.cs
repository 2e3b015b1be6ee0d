/*
 * Sets up client initialization for a Windows panel component at the main client location. It
 * supplies an ordered list of eight load names and, after initialization, subscribes a static
 * handler to command-mode changes on the project's client.
 */
namespace BroadcastFrontPanel
{
	using System.Collections.Generic;
	using PRIRORA.FrontPanel.Shared.Helper;
	using PRIRORA.ProjectLib;
	using PRIRORA.UtilsLib;

	#region Activator

	internal class ActivatorStack : ClientInit
	{
		public override List<string> LoadOrderList 
		{
			get
			{
				var loadOrder = new List<string>{"Misc", "Layers", "MasterSelectedPath", "MasterFaderPath", "FocusFaderPath"};

				// These three names are appended after the initial five, so they come last in the
				// load order.
				loadOrder.Add("FocusLockMode");
				loadOrder.Add("Monitoring");
				loadOrder.Add("TileSoftKeyFunctionGroups");

				return loadOrder;
			}
		}

		public ActivatorStack()
			: base(PRIRORA.NetworkTypes.ComponentType.WindowsPanel, PRIRORA.ProjectLib.ClientLocation.Main)
		{
		}

		public override void DoLateInitTasks(Client client)
		{
			// Each call adds another subscription to the event.
			Singleton<Project>.Instance.Client.CommandModeChanged += ProjectCommandModeHandler.OnCommandModeChanged;
		}
	}
	#endregion
}
