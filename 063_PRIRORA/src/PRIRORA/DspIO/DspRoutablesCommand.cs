/*
 * Implements a console command that reports which DSP routables belong to an I/O Net domain, or
 * which domain a given soundcard input or output belongs to. ExitTemplate builds the command with
 * its four arguments and binds OnCommand as the callback. OnCommand picks the query. A domain name
 * is resolved to an address and passed to ListSources and ListDests, which enumerate through the
 * base-class finders and print formatted lines. Otherwise an index goes to ShowCardInput and
 * ShowCardOutput, which map it through the registry back to a domain name.
 */
using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Implements the "ROUTables" command that shows associations between DSP routables and I/O Net domains.
	/// </summary>
	internal class DspRoutablesCommand : RoutableDspCommandBase
	{
		#region constants

		/// <summary>
		/// Argument name used both when declaring the index switch and when reading its value back,
		/// so the two uses must stay in step.
		/// </summary>
		private const string indexArgument = "index";

		#endregion

		#region construct/destruct

		internal DspRoutablesCommand(DspIoRegistry registry)
			: base(registry) { }

		#endregion

		#region properties

		public CmdBase ExitTemplate
		{
			// Builds a new command on every read, passing the arguments to Cmd in the order
			// domainName, index, then the two switches.
			get
			{
				const string name = "ROUTables";
				const string description = "Queries associations between DSP routables and I/O Net domains.";

				var source = new SwitchArgument('s', currentPath, "Show source(s)");
				var dest = new SwitchArgument('d', currentWindow, "Show destination(s)");
				var domainName = new OptionalArgument(valuesDisposed, "I/O Net domain within which to display associated DSP routables.");
				var index = new SwitchValueArgument('i', indexArgument, "Zero-based index of OCP soundcard I/O (trumped by domainName).");

				return new Cmd(name, description, OnCommand, domainName, index, source, dest);
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Callback that evaluates the "ROUTables" command.
		/// </summary>
		private void OnCommand(UserArgumentValues userArgumentValues)
		{
			try
			{
				bool sourceSwitchPresent = userArgumentValues.ArgumentIsPresent(currentPath);
				bool destSwitchPresent = userArgumentValues.ArgumentIsPresent(currentWindow);

				string domainNameString;
				int index;

				// A domain name wins over an index, which is read only when no domain name was
				// given.
				if (userArgumentValues.GetValueForArgument(valuesDisposed, out domainNameString))
				{
					Address address = RegisterAddin.Resolve(new DomainName(domainNameString), default(RoutingAssignerArgs.IoStyle));
					// A fully masked address means the name could not be resolved, and the list
					// methods must not receive it.
					if (address.IsFullyMasked)
					{
						Console.WriteLine("Error: could not resolve domain name \"{0}\"", domainNameString);
						return;
					}

					// With neither switch both lists print, and with both switches both lists
					// print; for example, source true and dest false runs only ListSources.
					if (sourceSwitchPresent || !destSwitchPresent)
						ListSources(address);
					if (destSwitchPresent || !sourceSwitchPresent)
						ListDests(address);
				}
				else if (userArgumentValues.GetInt32ValueForArgument(indexArgument, out index))
				{
					if (sourceSwitchPresent || !destSwitchPresent)
						ShowCardInput(index);
					if (destSwitchPresent || !sourceSwitchPresent)
						ShowCardOutput(index);
				}
				else
					Console.WriteLine("Invalid arguments");
			}
			catch (Exception e)
			{
				// Any failure during a query is reported by its message only, so the callback does
				// not let the exception escape.
				Console.WriteLine("Encountered an error querying DSP I/O: " + e.Message);
			}
		}

		/// <summary>
		/// Lists DSP sources in the given I/O Net domain.
		/// </summary>
		private void ListSources(Address address)
		{
			// Callers must resolve the address first, since FindSources asserts the same condition.
			PriroraAssert.Assert(!address.IsFullyMasked);

			NamedDsp<IDspSource>[] sources = FindSources(address).ToArray();
			if (sources.Length == 0)
			{
				Console.WriteLine("No sources.");
				return;
			}

			Console.WriteLine("Sources:");
			foreach (string sourceInfo in global::DspIO.NamedDspFormatter.SplitFunction(sources))
				Console.WriteLine(sourceInfo);
		}

		/// <summary>
		/// Lists DSP destinations in the given I/O Net domain.
		/// </summary>
		private void ListDests(Address address)
		{
			// OnCommand checks IsFullyMasked before calling, so this holds for calls made from
			// there.
			PriroraAssert.Assert(!address.IsFullyMasked);

			NamedDsp<IDspDest>[] dests = FindDests(address).ToArray();
			if (dests.Length == 0)
			{
				Console.WriteLine("No destinations.");
				return;
			}

			Console.WriteLine("Destinations:");
			foreach (string destInfo in global::DspIO.NamedDspFormatter.SplitFunction(dests))
				Console.WriteLine(destInfo);
		}

		/// <summary>
		/// Shows the I/O Net domain of the DSP card input with the given index.
		/// </summary>
		private void ShowCardInput(int index)
		{
			// The user index is zero-based while Get takes one-based numbers, so index 0 asks for
			// card input 1.
			RoutableDspCardInput dspInput = RoutableDspCardInput.Get(index + 1);
			if (dspInput == null)
			{
				Console.WriteLine(string.Format("No DSP card input is associated with index {0}", index));
				return;
			}

			// An input that is not registered in any domain gives null here, and that case is
			// reported separately from a missing input.
			Domain domain = DspIoRegistry.Sources.GetDomain(dspInput);
			if (domain == null)
			{
				Console.WriteLine(string.Format("DSP card input {0} is not associated with any registered I/O domain", dspInput));
				return;
			}

			// Prints the input followed by the domain name found by looking its address back up.
			Console.WriteLine(string.Format("{0} := \"{1}\"", dspInput, RegisterAddin.Lookup(domain.Address)));
		}

		/// <summary>
		/// Shows the I/O Net domain of the DSP card output with the given index.
		/// </summary>
		private void ShowCardOutput(int index)
		{
			// Uses the same one-based shift as for inputs, but the domain is then resolved through
			// the destination registry.
			var dspOutput = RoutableDspCardOutput.Get(index + 1);
			if (dspOutput == null)
			{
				Console.WriteLine(string.Format("No DSP card output is associated with index {0}", index));
				return;
			}

			Domain domain = DspIoRegistry.Dests.GetDomain(dspOutput);
			if (domain == null)
			{
				Console.WriteLine(string.Format("DSP card output {0} is not associated with any registered I/O domain", dspOutput));
				return;
			}

			Console.WriteLine(string.Format("{0} := \"{1}\"", dspOutput, RegisterAddin.Lookup(domain.Address)));
		}

		#endregion
	}
}
