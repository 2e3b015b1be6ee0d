/*
 * Sets the Hidden flag of one element in a service's Ember+ tree from the console. HideNode
 * resolves the service and the optional index path the same way as the browse command. It then
 * reads the hide flag and assigns it to the node or parameter it found.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;

namespace PRIRORA.EmberPlus.Diagnostics {

	public class NodeHideCommand : IEmberPlusCommand {

		#region private fields

		private const string Desc = "Show or Hide an Ember+ Node of a Service.";

		private const string ServiceIndex = "id";
		private const string RootIndexPath = "path";
		private const string HideArg = "hide";

		#endregion //private fields

		#region IEmberPlusCommand Members

		public void AddToLevel(CmdLevel level) {
			level.AddCmd(new Cmd("NODEHide", Desc, this.HideNode,
				new MandatoryArgument(HideArg, "Whether to Hide the Node"),
				new MandatoryArgument(ServiceIndex, "ID of Service to Query"),
				new OptionalArgument(RootIndexPath, "Dot separated path of indexes to an EmberPlusNode (i.e. 1.2.1)")));
		}

		#endregion //IEmberPlusCommand Members

		private void HideNode(UserArgumentValues args) {
			uint serviceIndex;
			if (!args.GetUInt32ValueForArgument(ServiceIndex, out serviceIndex)) return;

			ushort[] treePath;
			string rootString;
			// An absent or empty path targets the root node itself. Each dot-separated segment is
			// parsed with ushort.Parse, which throws on a bad segment.
			if (!args.GetValueForArgument(RootIndexPath, out rootString) || rootString.Length == 0) treePath = null;
			else treePath = rootString.Split('.').Select(ushort.Parse).ToArray();

			var data = EmberPlusServiceManager.Instance.GetService((ushort)serviceIndex);
			if (data == null) return;

			EmberPlusElement target = treePath == null ? data.RootNode : data.RootNode.FindElement(treePath);
			if (target == null) return;

			bool hide;
			// The flag is read only after the target is found, and an unparsable value returns
			// before anything is changed.
			if (!args.GetBoolValueForArgument(HideArg, out hide)) return;

			target.Hidden = hide;
		}

	} //end class NodeHideCommand
} //end namespace PRIRORA.EmberPlus.Diagnostics
