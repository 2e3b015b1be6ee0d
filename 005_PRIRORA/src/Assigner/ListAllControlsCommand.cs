/*
 * Lists controls from a supplied query delegate, narrowed by the standard name, regularity,
 * regular and index switches, and either printed or exported to a CSV file.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;

namespace Assigner
{
	internal sealed class ListAllControlsCommand : ListControlsCommand
	{
		private readonly ResultOutput.GetResults<AssignableControl> _query;

		// Store the query and create the command that runs it
		public ListAllControlsCommand(string cmdName, string description, ResultOutput.GetResults<AssignableControl> query)
			: base()
		{
            this._query = query;
			Cmd = new Cmd

				(
					cmdName, description, InvokeCommand, ListControlsCommand.StandardArguments.ToArray()
				);
		}

		/// <summary>
		/// Each invocation builds a new Query around the stored delegate, adds filters for the
		/// switches given, runs it, and disposes it when the using block ends.
		/// </summary>
		private void InvokeCommand(UserArgumentValues args)
		{
			using (Query<AssignableControl> query = new Query<AssignableControl>(this._query))
			{
				this.AddFiltersToQuery(args, query);
				ListControlsCommand.RunQueries(args, query);
			}
		}
	}
}
