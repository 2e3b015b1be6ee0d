/*
 * Adds a "Debugging" command level and prints group debugger events to the console. SplitFunction
 * subscribes the two handlers to GroupDebugger.Instance and then adds the commands. Both handlers
 * check one static flag before writing, and the flag starts false, so nothing prints until
 * EnableTerminalOutput turns it on. The GetRoot commands only pass a root type to RequestRootNode
 * and print nothing themselves.
 */
using System;
using PRIRORA.AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
	static class ContextList
	{
		private static bool outputEnabled;

		/// <summary>
		/// Each call subscribes the handlers again, so calling this twice prints every event twice.
		/// </summary>
		public static void SplitFunction(CmdLevel parentLevel)
		{
			SubscribeEvents();
			AddCommands(parentLevel);
		}

		private static void AddCommands(CmdLevel parentLevel)
		{
			CmdLevel debugLevel = new CmdLevel("Debugging", "Commands to debug groups and the group manager.");
			debugLevel.AddCmd(new Cmd("EnableTerminalOutput", "Enables/disables command feedback output printing to the terminal.", EnableOutput,
				new MandatoryArgument("Enabled", "Whether output should be enabled or not.")));
			debugLevel.AddCmd(new Cmd("GetRootFGNode", "Returns the root FunctionGroup node", DisplayFunctionTree));
			debugLevel.AddCmd(new Cmd("GetRootCGNode", "Returns the root ControlGroup node", DisplayControlTree));
			parentLevel.AddCmd(debugLevel);
		}

		private static void SubscribeEvents()
		{
			GroupDebugger.Instance.NodeDataUpdated += DataUpdated;
			GroupDebugger.Instance.StatusUpdated += StatusReceived;
		}

		private static void DataUpdated(object sender, GroupTreeNodeData nodeData)
		{
			if (outputEnabled)
			{
				Console.WriteLine(nodeData);
			}
		}

		private static void StatusReceived(object sender, string status)
		{
			if (outputEnabled)
			{
				Console.WriteLine(status);
			}
		}

		private static void EnableOutput(UserArgumentValues arguments)
		{
			// If the argument can't be read as a bool, the flag keeps its previous value.
			if (arguments.GetBoolValueForArgument("Enabled", out var enabled))
			{
				outputEnabled = enabled;
			}
		}

		private static void DisplayFunctionTree()
		{
			GroupDebugger.Instance.RequestRootNode(RootNodeType.Function);
		}

		private static void DisplayControlTree()
		{
			GroupDebugger.Instance.RequestRootNode(RootNodeType.Control);
		}

	}
}
