/*
 * Console command that prints every open routing device whose name or actual name contains the
 * optional filter text. For each device it prints the device description followed by its
 * outstanding-request diagnostics. With no filter, every open device is listed, and when the list
 * is empty a single notice is printed instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class RequestsCommand : Command
	{
		private static readonly Argument currentWindow = new OptionalArgument("name", "Partial name filter.");
		public override Cmd Cmd => new Cmd("REQuests",
						"Print outstanding routing API requests.",
						ViewDrive, currentWindow);

		private void ViewDrive(UserArgumentValues valuesDisposed)
		{
			RoutingDevice[] devices = UnregisterBookmark(valuesDisposed);
			if(devices.Length == 0)
			{
				Console.WriteLine("No devices.");
				return;
			}

			// Each device gets its own builder holding both lines, so one WriteLine call writes a
			// device's whole block.
			foreach(StringBuilder builder in devices.Select(d=>new StringBuilder().AppendLine(d.ToString())
																				.AppendLine(d.GetRequestsDiagnosticString())))
			{
				Console.WriteLine(builder);
			}
		}

		private static RoutingDevice[] UnregisterBookmark(UserArgumentValues valuesDisposed)
		{
			NameFilter nameFilter = new NameFilter();
			IEnumerable<RoutingDevice> devices = RoutingDevice.GetAllOpenRoutingDevices().AsEnumerable();

			// The out argument writes the filter text straight into the NameFilter field, and the
			// Where predicate is added only when the argument was supplied.
			if(valuesDisposed.GetValueForArgument(currentWindow.Name, out nameFilter.valuesDisposed))
			{
				devices = devices.Where(nameFilter.SplitFunction);
			}
			return devices.ToArray();
		}

		private sealed class NameFilter
		{
			public string valuesDisposed;
			public NameFilter() { }
			internal bool SplitFunction(RoutingDevice valuesDisposed)
			{
				// This is an ordinal, case-sensitive substring test, and a match on either name is
				// enough.
				return valuesDisposed.Names.Name.Contains(this.valuesDisposed) || valuesDisposed.Names.ActualName.Contains(this.valuesDisposed);
			}
		}
	}
}
