/*
 * Implements a console command that reports which DSP routables are linked to I/O Net domains.
 * Given a domain name, it resolves the name to an address and lists the sources and destinations
 * found there. Without a name, it takes a zero-based soundcard index and prints the domain that
 * the card input or output at that index belongs to. ShowRoutables reads the arguments, picks one
 * of these two paths and catches any exception to print it.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace DspIO
{
    internal class RoutablesCommand : DomainDspCommandBase
	{
		private const string IndexArgument = "index";
		internal RoutablesCommand(DspIoRegistry registry) : base(registry) {}


		/// <summary>
		/// A domain name, when given, takes priority over the index switch. The s and d switches
		/// choose which sections are printed.
		/// </summary>
		public CmdBase UpdateReference =>
			new Cmd("Routables", "Queries associations between DSP routables and I/O Net domains.",
				ShowRoutables,

				new OptionalArgument(domainName, "I/O Net domain within which to display associated DSP routables."),
				new SwitchValueArgument('i', IndexArgument, "Zero-based index of OCP soundcard I/O (trumped by domainName)."),

				new SwitchArgument('s', sources, "Show source(s)"),
				new SwitchArgument('d', dests, "Show destination(s)"));



		private void ShowRoutables(UserArgumentValues args)
		{
			try
			{
				var showSources = args.ArgumentIsPresent(sources);
				var showDests = args.ArgumentIsPresent(dests);

				string domainName;
				if(args.GetValueForArgument(DomainDspCommandBase.domainName, out domainName))
				{
					var address = DeployFunction.Resolve(new DomainName(domainName), IoStyle.None);

					// A fully masked address means the name did not resolve. The method stops
					// here, before the helpers that assert on it.
					if(address.IsFullyMasked)
					{
						Console.WriteLine($"Error: could not resolve domain name \"{domainName}\"");
						return;
					}

					// With neither switch or both switches, both sections print. For example, -s
					// alone makes showSources true and showDests false, so only this line runs.
					if(showSources || !showDests) ShowSources(address);
					if(showDests || !showSources) ShowDestinations(address);
				}
				else
				{
					int ocpIoIndex;
					// The index is read only when no domain name is given. A missing or
					// non-integer index ends the command.
					if(!args.GetInt32ValueForArgument(IndexArgument, out ocpIoIndex))
					{
						Console.WriteLine("Invalid arguments");
						return;
					}

					if(showSources || !showDests)
						ShowCardInput(ocpIoIndex);

					if(showDests || !showSources)
						ShowCardOutput(ocpIoIndex);
				}
			}
			catch(Exception err)
			{
				Console.WriteLine($"Encountered an error querying DSP I/O: {err.Message}");
			}
		}


		private void ShowSources(Address address)
		{
			// Precondition: callers must pass an address that resolved.
			PriroraAssert.Assert(!address.IsFullyMasked);

			var sources = FindSources(address).ToArray();
			if(sources.Length == 0) { Console.WriteLine("No sources."); return; }

			Console.WriteLine("Sources:");
			foreach(var text in DomainNamedDspFormatter.Format(sources))
				Console.WriteLine(text);
		}


		private void ShowDestinations(Address address)
		{
			PriroraAssert.Assert(!address.IsFullyMasked);
			
			var dests = FindDests(address).ToArray();
			if(dests.Length == 0) { Console.WriteLine("No destinations."); return; }

			Console.WriteLine("Destinations:");
			foreach(var text in DomainNamedDspFormatter.Format(dests))
				Console.WriteLine(text);
		}


		private void ShowCardInput(int index)
		{
			// Get takes a number one higher than the user's index, so index 0 becomes 1.
			var instantiatedDspCardInput = RoutableDspCardInput.Get(index + 1);

			if(instantiatedDspCardInput == null)
			{
				Console.WriteLine($"No DSP card input is associated with index {index}");
				return;
			}

			// Inputs are looked up among the registered sources and outputs among the
			// destinations.
			var domain = DspIoRegistry.Sources.GetDomain(instantiatedDspCardInput);
			if(domain == null)
			{
				Console.WriteLine($"DSP card input {instantiatedDspCardInput} is not associated with any registered I/O domain");
				return;
			}

			// Prints the card input together with the domain name that maps back from the domain's
			// address.
			Console.WriteLine($"{instantiatedDspCardInput} := \"{DeployFunction.Lookup(domain.Address)}\"");
		}


		private void ShowCardOutput(int index)
		{
			var instantiatedDspCardOutput = RoutableDspCardOutput.Get(index + 1);
			
			if(instantiatedDspCardOutput == null)
			{
				Console.WriteLine($"No DSP card output is associated with index {index}");
				return;
			}

			var domain = DspIoRegistry.Dests.GetDomain(instantiatedDspCardOutput);
			if(domain == null)
			{
				Console.WriteLine($"DSP card output {instantiatedDspCardOutput} is not associated with any registered I/O domain");
				return;
			}

			Console.WriteLine($"{instantiatedDspCardOutput} := \"{DeployFunction.Lookup(domain.Address)}\"");
		}
	}
}
