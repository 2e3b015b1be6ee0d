/*
 * Prints one element of a service's Ember+ tree to the console. PrintDir reads a service id and an
 * optional dot-separated index path and fetches the service from the manager. It then walks from
 * the root node with FindElement, prints the element's summary, and tabulates either a node's
 * children or the parameter itself.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

namespace PRIRORA.EmberPlus.Diagnostics {
	public class NodeBrowseCommand : IEmberPlusCommand {

		#region private fields

		private const string Desc = "Navigate the Ember+ Nodes of a Service.";

		private const string ServiceIndex = "id";
		private const string RootIndexPath = "path";

		/// <summary>
		/// Used for nodes whose children mix nodes and parameters, so it shows only the columns
		/// every element has.
		/// </summary>
		private static readonly Tabulator<EmberPlusElement> elementTabulator = new Tabulator<EmberPlusElement>(
			new ColumnDefinition<EmberPlusElement>("index", s => s.Index),
			new ColumnDefinition<EmberPlusElement>("name", s => s.Name),
			new ColumnDefinition<EmberPlusElement>("type", s => s is EmberPlusParameter ? "Parameter" : "Node"),
			new ColumnDefinition<EmberPlusElement>("hidden", s => s.Hidden.ToCheckMarkString()));

		/// <summary>
		/// Used for a single parameter, or for a node whose children are all parameters.
		/// </summary>
		private static readonly Tabulator<EmberPlusParameter> parameterTabulator = new Tabulator<EmberPlusParameter>(
			new ColumnDefinition<EmberPlusParameter>("index", s => s.Index),
			new ColumnDefinition<EmberPlusParameter>("name", s => s.Name),
			new ColumnDefinition<EmberPlusParameter>("data-type", s => s.ChangeAssistant),
			new ColumnDefinition<EmberPlusParameter>("access", s => s.Access),
			new ColumnDefinition<EmberPlusParameter>("value", s => s.DisposeSymbol),
			new ColumnDefinition<EmberPlusParameter>("hidden", s => s.Hidden.ToCheckMarkString()));

		#endregion //private fields

		#region IEmberPlusCommand Members

		public void AddToLevel(CmdLevel level) {
			level.AddCmd(new Cmd("NODEbrowse", Desc, this.PrintDir,
				new MandatoryArgument(ServiceIndex, "ID of Service to Query"),
				new OptionalArgument(RootIndexPath, "Dot separated path of indexes to an EmberPlusNode (i.e. 1.2.1)")));
		}

		#endregion //IEmberPlusCommand Members

		private void PrintDir(UserArgumentValues args) {
			uint serviceIndex;
			if (!args.GetUInt32ValueForArgument(ServiceIndex, out serviceIndex)) return;

			ushort[] treePath;
			string rootString;
			// A missing or empty path selects the root node. A path such as "1.2.1" becomes [1, 2,
			// 1], while a non-numeric, empty or over-65535 segment makes ushort.Parse throw.
			if (!args.GetValueForArgument(RootIndexPath, out rootString) || rootString.Length == 0) treePath = null;
			else treePath = rootString.Split('.').Select(ushort.Parse).ToArray();

			// The cast keeps the low 16 bits, so an id of 65537 selects service 1. An unknown
			// service ends the command without output.
			var data = EmberPlusServiceManager.Instance.GetService((ushort)serviceIndex);
			if (data == null) return;

			var target = treePath == null ? data.RootNode : data.RootNode.FindElement(treePath);

			// If FindElement yields null, only this bare summary line is printed, because neither
			// cast below matches.
			Console.WriteLine("Element Summary: " + target);
			var node = target as EmberPlusNode;
			if (node != null) {
				Console.WriteLine("Node Contents:");
				// All is also true for an empty child list, so a childless node gets the parameter
				// table with no rows.
				if (node.ChildElements.All(x => x is EmberPlusParameter)) {
					Console.WriteLine(parameterTabulator.Tabulate(node.ChildElements.OfType<EmberPlusParameter>(), false));
				} else {
					Console.WriteLine(elementTabulator.Tabulate(node.ChildElements, false));
				}
			}
			var parameter = target as EmberPlusParameter;
			if (parameter != null) {
				Console.WriteLine(parameterTabulator.Tabulate(new[] {parameter}, false));
			}
		}

	} //end class NodeBrowseCommand
} //end namespace PRIRORA.EmberPlus.Diagnostics
