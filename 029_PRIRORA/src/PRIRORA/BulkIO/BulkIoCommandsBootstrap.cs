/*
 * Creates one static DEVice command level for the type, adds the Cmd of every imported bulk I/O
 * command to it, and nests it under the command level from the imported provider. MEF composition
 * runs the constructor, and that is the step that registers the commands.
 */
using PRIRORA.BulkIO.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PRIRORA.BulkIO {
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class BulkIoCommandsBootstrap : ServerBootstrapComponent {
		private static readonly CmdLevel deviceCmdLevel;

		static BulkIoCommandsBootstrap() {
			BulkIoCommandsBootstrap.deviceCmdLevel = new CmdLevel("DEVice", "Commands relating to bulk I/O devices.");
		}

		[ImportingConstructor]
		private BulkIoCommandsBootstrap([Import] IProvidesBulkIoCmdLevel cmdLevelProvider, [ImportMany] IEnumerable<CommandBase> commands) {
			foreach (CommandBase command in commands) {
				BulkIoCommandsBootstrap.deviceCmdLevel.AddCmd(command.Cmd);
			}
			cmdLevelProvider.CmdLevel.AddCmd(BulkIoCommandsBootstrap.deviceCmdLevel);
		}
	}
}
