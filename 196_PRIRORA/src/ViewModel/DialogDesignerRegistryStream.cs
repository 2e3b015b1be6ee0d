/*
 * Lazily builds a "Status Messages" menu branch of soft-key status functions and hands the same
 * branch to every caller afterwards. The StatusFunctionsBranch getter takes a lock, calls
 * BuildStatusBranch once while the cached node is null, and then returns the cached node. The
 * branch always starts with an "Error Status" item. Four PSU items (engine 1 and engine 2, PSU A
 * and B, in that order) are added only when Options.Options.SupportsDspPsuStatusMessages is true
 * at build time. The option is read once, so later changes to it do not alter a branch that has
 * already been built.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes.SoftKeyAssignment;
using PRIRORA.UIFramework;

using Options;


namespace ViewModel
{
	/// <summary>
	/// Builds the menu branch holding the status message functions.
	/// </summary>
	internal sealed class DialogDesignerRegistryStream : DriveLayoutRegistryStream
	{
		/// <summary>
		/// Guards both the null check and the build, so concurrent first callers cannot build two
		/// branches or see one with only some of its children.
		/// </summary>
		private readonly object branchLock = new object();

		/// <summary>
		/// Stays null until the first read of StatusFunctionsBranch and is never reset, so the
		/// branch is built at most once per instance through the property.
		/// </summary>
		private MenuListNode statusBranch;

		public DialogDesignerRegistryStream()
		{
		}

		/// <summary>
		/// Gets the status messages branch, building it on first use.
		/// </summary>
		public MenuListNode StatusFunctionsBranch
		{
			get
			{
				// Callers wait here until the whole build is finished. This matters because
				// statusBranch is assigned before its children are added.
				lock (branchLock)
				{
					if (statusBranch == null)
					{
						BuildStatusBranch();
					}

					return statusBranch;
				}
			}
		}

		private void BuildStatusBranch()
		{
			// This second null check makes a repeated direct call a no-op, so children are never
			// added twice to an existing branch.
			if (statusBranch == null)
			{
				// HideVector comes from the base class and supplies the branch node. It is
				// assigned to the field first so the following AddChild calls can target it.
				statusBranch = HideVector("Status Messages");

				// Every item in this branch uses the same settings: latching, both numeric
				// arguments 0, OutsideMatrix, false and two nulls. Only the display name, the
				// output identifier and the long description differ from item to item.
				var statusFunc = new SoftKeyFunctionMenuItem("Error Status",
				                                             "StatusBarListenerOutput",
				                                             AssignerRegularity.Latching,
				                                             0,
				                                             0,
				                                             AssignerFunctionLocation.OutsideMatrix,
				                                             false,
				                                             null,
				                                             null,
				                                             "Error Status Bar Message");
				statusBranch
					.AddChild(new FunctionMenuListNode(statusFunc));

				// When this flag is false, the branch holds just the single Error Status item.
				if (Options.Options.SupportsDspPsuStatusMessages)
				{
					// Children appear in the order they are added: engine 1 PSU A, engine 1 PSU B,
					// engine 2 PSU A, engine 2 PSU B.
					var tempOneMainPsu = new SoftKeyFunctionMenuItem("T-Engine 1 - PSU A",
					                                                 "MainDspMainPsuOutput",
					                                                 AssignerRegularity.Latching,
					                                                 0,
					                                                 0,
					                                                 AssignerFunctionLocation.OutsideMatrix,
					                                                 false,
					                                                 null,
					                                                 null,
					                                                 "Tempest Engine 1 - PSU A");
					statusBranch
						.AddChild(new FunctionMenuListNode(tempOneMainPsu));

					var tempOneBackupPsu = new SoftKeyFunctionMenuItem("T-Engine 1 - PSU B",
					                                                   "MainDspBackupPsuOutput",
					                                                   AssignerRegularity.Latching,
					                                                   0,
					                                                   0,
					                                                   AssignerFunctionLocation.OutsideMatrix,
					                                                   false,
					                                                   null,
					                                                   null,
					                                                   "Tempest Engine 1 - PSU B");
					statusBranch
						.AddChild(new FunctionMenuListNode(tempOneBackupPsu));

					var tempTwoMainPsu = new SoftKeyFunctionMenuItem("T-Engine 2 - PSU A",
					                                                 "BackupDspMainPsuOutput",
					                                                 AssignerRegularity.Latching,
					                                                 0,
					                                                 0,
					                                                 AssignerFunctionLocation.OutsideMatrix,
					                                                 false,
					                                                 null,
					                                                 null,
					                                                 "Tempest Engine 2 - PSU A");
					statusBranch
						.AddChild(new FunctionMenuListNode(tempTwoMainPsu));

					var tempTwoBackupPsu = new SoftKeyFunctionMenuItem("T-Engine 2 - PSU B",
					                                                   "BackupDspBackupPsuOutput",
					                                                   AssignerRegularity.Latching,
					                                                   0,
					                                                   0,
					                                                   AssignerFunctionLocation.OutsideMatrix,
					                                                   false,
					                                                   null,
					                                                   null,
					                                                   "Tempest Engine 2 - PSU B");
					statusBranch
						.AddChild(new FunctionMenuListNode(tempTwoBackupPsu));
				}
			}
		}
	}
}
