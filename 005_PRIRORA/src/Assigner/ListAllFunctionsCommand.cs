using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;

namespace Assigner
{
	/// <summary>
	/// Lists functions from the supplied results delegate, narrowed by the standard filter
	/// arguments.
	/// </summary>
	internal sealed class ListAllFunctionsCommand : ListFunctionsCommand
	{
		private readonly ResultOutput.GetResults<AssignableFunction> _query;

		// Store the query and create the command that runs it
		public ListAllFunctionsCommand(string cmdName, string description, ResultOutput.GetResults<AssignableFunction> query)
			: base()
		{
            this._query = query;
			Cmd = new Cmd

				(
					cmdName, description, InvokeCommand, ListFunctionsCommand.StandardArguments.ToArray()
				);
		}

		// Modify the query with filter arguments set and then run it
		private void InvokeCommand(UserArgumentValues args)
		{
			// A fresh query is built per call, so filters never carry over between runs, and the
			// using block disposes it afterwards.
			using (Query<AssignableFunction> query = new Query<AssignableFunction>(this._query))
			{
				this.AddFiltersToQuery(args, query);
				RunQueries(args, query);
			}
		}
	}
}
