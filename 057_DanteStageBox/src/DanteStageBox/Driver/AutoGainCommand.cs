/*
 * Registers the AUTOGAIN console command, which starts or stops a gain sweep programme over the
 * Stagebox drivers hosted by DanteDevicesHost. Run chooses the devices, builds one
 * AutomatedGainChangeProgramme, copies any switch values it was given into it, then starts it. The
 * programme field is the only state shared between calls, so only one programme runs until the
 * stop switch clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using System.Linq;
using PRIRORA.DraneNo.IODevice;

namespace DanteStageBox.Driver
{
	 [Export(typeof(ICommand))]
	 sealed class AutoGainCommand : ICommand
	 {
	 	const string CommandName = "AUTOGAIN";
	 	const string CommandDescription = "Runs a programme of automatic gain change sweeps across specified Stageboxes";
	 	const string DevicesArgument = "Devices";
	 	const string StopArgument = "Stop";
	 	const string SweepDurationArgument = "Sweep duration ms";
	 	const string SweepStepsArgument = "TX period";
	 	const string LowGainArgument = "Low gain";
	 	const string HighGainArgument = "High gain";

		AutomatedGainChangeProgramme programme;

		IEnumerable<UncompensatedDeviceDriverBase> StageBoxes
		{
			get { return DanteDevicesHost.Instance.HostedDevices.OfType<UncompensatedDeviceDriverBase>(); }
		}

		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd(CommandName, CommandDescription, Run,
			                     new OptionalArgument(DevicesArgument, "Names of Stagebox devices whose gains are to be automated."),
			                     new SwitchArgument('s', StopArgument, "Stops any programme currently running."),
			                     new SwitchValueArgument('d', SweepDurationArgument, "Duration, in ms, of each complete gain sweep."),
			                     new SwitchValueArgument('c', SweepStepsArgument, "Number of steps during a sweep."),
			                     new SwitchValueArgument('l', LowGainArgument, "Low gain, in dB, to start each sweep at."),
			                     new SwitchValueArgument('h', HighGainArgument, "High gain, in dB, to sweep to and back down from.")));
		}

		void Run(UserArgumentValues args)
		{
			// The stop switch takes priority, so a call that also names devices or settings only
			// stops the programme.
			if (args.ArgumentIsPresent(StopArgument))
			{
				StopProgramme();
				return;
			}

			if (programme != null)
			{
				Console.WriteLine("Programme already underway.");
				return;
			}

			var sequence = GetDevices(args);
			if (sequence == null)
				return;
			Console.WriteLine("Using devices: {0}", sequence.Select(device => device.Name).AsString(false, true));

			// Properties are set before Start because SweepDuration throws once the timer runs.
			// Low gain is applied before high, and each setter keeps high at least 1 dB above low.
			// With -l 10 -h 5, low first pushes high to 11, then high 5 pulls low down to 4.
			programme = new AutomatedGainChangeProgramme(sequence);

			int sweepDuration;
			// An absent switch leaves the default: 10000 ms over 500 steps gives a 20 ms timer
			// interval.
			if (args.GetInt32ValueForArgument(SweepDurationArgument, out sweepDuration))
				programme.SweepDuration = (uint) sweepDuration;

			int sweepSteps;
			if (args.GetInt32ValueForArgument(SweepStepsArgument, out sweepSteps))
				programme.SweepSteps = (uint) sweepSteps;

			double lowGain;
			if (args.GetDoubleValueForArgument(LowGainArgument, out lowGain))
				programme.LowGain = (float) lowGain;

			double highGain;
			if (args.GetDoubleValueForArgument(HighGainArgument, out highGain))
				programme.HighGain = (float) highGain;

			programme.Start();
		}

		void StopProgramme()
		{
			if (programme == null)
			{
				Console.WriteLine("No programme underway.");
				return;
			}

			programme.Stop();
			programme = null;
			Console.WriteLine("Programme stopped.");
		}

		UncompensatedDeviceDriverBase[] GetDevices(UserArgumentValues args)
		{
			string deviceNames;
			// With no names given, every hosted Stagebox driver is used.
			if (!args.GetValueForArgument(DevicesArgument, out deviceNames))
				return StageBoxes.ToArray();

			var splitDeviceNames = deviceNames.Split(',').Select(name => name.Trim(' ')).ToArray();
			if (splitDeviceNames.Length == 0)
			{
				Console.WriteLine("Unable to determine any device names.");
				return null;
			}
			Console.WriteLine("Using device names: {0}", splitDeviceNames.AsString(false, true));

			// Names that match no hosted driver are dropped without a message, so the array can be
			// empty.
			return splitDeviceNames.Select(FindDevice).WhereNotNull().ToArray();
		}

		/// <summary>
		/// Matching is exact and case-sensitive, and the first driver with a given name wins.
		/// </summary>
		UncompensatedDeviceDriverBase FindDevice(string name) { return StageBoxes.FirstOrDefault(device => device.Name == name); }
	}
}
