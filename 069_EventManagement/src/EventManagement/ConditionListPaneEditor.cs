/*
 * Shared base for commands that print one event's modules as a table. A subclass supplies the
 * module list through RegisterAddin. ResolveDevice reads that list, prints an error and stops when
 * it is null, and otherwise hands it to a static Tabulator, with the -v switch choosing verbose
 * output.
 */
using System;
using System.Collections.Generic;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal abstract class ConditionListPaneEditor<TModule, TModuleType> : ComponentInfoPaneEditor where TModule : EventModule<TModuleType>
	{
		protected ConditionListPaneEditor(string name, string description, CmdLevel level, int eventId) : base(level, eventId, name, description, new Argument[] { VerboseArgument })
		{
		}

		/// <summary>
		/// The first column set holds idx and type, and the second holds uid and rid. Here idx
		/// shows UniqueId directly, while the event listing maps it through ShowBookmark.
		/// </summary>
		private static readonly Tabulator<TModule> ModuleTabulator = new Tabulator<TModule>(new ColumnDefinition<TModule>[]
		{
			new ColumnDefinition<TModule>("idx", m => m.UniqueId),
			new ColumnDefinition<TModule>("type", m => m.Type)
		}, new ColumnDefinition<TModule>[]
		{
			new ColumnDefinition<TModule>("uid", m => m.UniqueId),
			new ColumnDefinition<TModule>("rid", m => m.RoutingId)
		});

		protected abstract List<TModule> RegisterAddin
		{
			get;
		}

		private static readonly Argument VerboseArgument = new SwitchArgument('v', "verbose",
			"Print verbose information instead of summaries.");

		protected override void ResolveDevice(UserArgumentValues arguments)
		{
			var modules = RegisterAddin;
			// Both subclasses return null when their event lookup fails. For an id of 7 with no
			// matching event, only the error line naming 7 is printed, and no table.
			if (modules == null)
			{
				Console.WriteLine("Error retrieving modules for UID {0}, try a refresh of the EventManager diagnostics", this.valuesDisposed);
				return;
			}

			var verbose = arguments.ArgumentIsPresent(VerboseArgument.Name);
			Console.WriteLine(ModuleTabulator.Tabulate(modules, verbose));
		}
	}
}
