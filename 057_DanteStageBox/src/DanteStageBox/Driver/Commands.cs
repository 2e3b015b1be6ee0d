/*
 * Defines the stage box driver's console commands. StageBoxCommandLevel gathers the MEF-exported
 * commands into one STAGEbox command level. AutoGainCommand turns its switches into an
 * AutomatedGainChangeProgramme over the chosen stage boxes and keeps at most one programme until a
 * stop request clears it. ShowDevicesCommand prints every hosted device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteStageBox.Driver
{
	[Export(typeof(ICommand))]
	internal sealed class AutoGainCommand : PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand
	{
		private const string CommandName = "AUTOGAIN";
		private const string CommandDescription = "Runs a programme of automatic gain change sweeps across specified Stageboxes";
		private const string DevicesArgument = "Devices";
		private const string StopArgument = "Stop";
		private const string SweepDurationArgument = "Sweep duration ms";
		private const string TxPeriodArgument = "TX period";
		private const string LowGainArgument = "Low gain";
		private const string HighGainArgument = "High gain";

		public AutoGainCommand()
		{
			programme = null;
		}

		/// <summary>
		/// All the <see cref="DanteStageBox"/> devices available on the Dante network.
		/// </summary>
		private IEnumerable<ActivatorEventArgsPaneEditor> StageBoxes =>
			((DanteDevicesHost) DanteDevicesHost.Instance).HostedDevices.OfType<ActivatorEventArgsPaneEditor>();

		/// <summary>
		/// Adds the timer command to <see param="level"/>.
		/// </summary>
		/// <param name="level"></param>
		public void AddToLevel(CmdLevel level)
		{
			// The devices argument is optional, and every setting is a switch with a value. Any
			// switch left out keeps the programme's default, so with no switches a sweep runs from
			// 0 to 1 dB in 500 steps over 10000 ms.
			level.AddCmd(new Cmd(CommandName,
				CommandDescription,
				Run,
				new OptionalArgument(DevicesArgument,
					"Names of Stagebox devices whose gains are to be automated."),
				new SwitchArgument('s', StopArgument, "Stops any programme currently running."),
				new SwitchValueArgument('d', SweepDurationArgument, "Duration, in ms, of each complete gain sweep."),
				new SwitchValueArgument('c', TxPeriodArgument, "Number of steps during a sweep."),
				new SwitchValueArgument('l', LowGainArgument, "Low gain, in dB, to start each sweep at."),
				new SwitchValueArgument('h', HighGainArgument, "High gain, in dB, to sweep to and back down from.")));
		}

		private void Run(UserArgumentValues arguments)
		{
			// The stop switch wins over every other argument, so a stop request that carries other
			// switches only stops.
			if (arguments.ArgumentIsPresent(StopArgument))
			{
				StopProgramme();
				return;
			}

			// Only one programme may run for each command instance, and a second start is refused
			// until the stop switch clears the field.
			if (programme != null)
			{
				Console.WriteLine(@"Programme already underway.");
				return;
			}

			var devices = GetDevices(arguments);

			if (devices == null)
			{
				return;
			}

			Console.WriteLine(@"Using devices: {0}", devices.Select(device => device.Name).AsString(false, true));

			programme = new AutomatedGainChangeProgramme(devices);

			// Settings are applied before Start because the SweepDuration setter throws while the
			// timer is running.
			if (arguments.GetInt32ValueForArgument(SweepDurationArgument, out var duration))
			{
				programme.SweepDuration = (uint) duration;
			}

			if (arguments.GetInt32ValueForArgument(TxPeriodArgument, out var steps))
			{
				programme.StepCount = (uint) steps;
			}

			// Low gain is set before high gain, and each setter keeps the two at least 1 dB apart.
			// So with -l 20 -h 10, the low setter first lifts high to 21, then the high setter
			// sets high to 10 and pulls low down to 9.
			if (arguments.GetDoubleValueForArgument(LowGainArgument, out var low))
			{
				programme.LowGain = (float) low;
			}

			if (arguments.GetDoubleValueForArgument(HighGainArgument, out var high))
			{
				programme.HighGain = (float) high;
			}

			programme.Start();
		}

		private void StopProgramme()
		{
			if (programme == null)
			{
				Console.WriteLine(@"No programme underway.");
				return;
			}

			programme.Stop();
			programme = null;
			Console.WriteLine(@"Programme stopped.");
		}

		/// <summary>
		/// Converts the <paramref name="arguments"/> to the <see cref="ActivatorEventArgsPaneEditor"/> devices.
		/// </summary>
		private ActivatorEventArgsPaneEditor[] GetDevices(UserArgumentValues arguments)
		{
			// Without a devices argument, every hosted stage box is used.
			if (!arguments.GetValueForArgument(DevicesArgument, out string value))
			{
				return StageBoxes.ToArray();
			}

			// Names are comma-separated and only spaces are trimmed, so "A, B" gives A and B.
			var names = value.Split(',').Select(name => name.Trim(' ')).ToArray();
			if (names.Length == 0)
			{
				Console.WriteLine(@"Unable to determine any device names.");
				return null;
			}

			Console.WriteLine(@"Using device names: {0}", names.AsString(false, true));
			// Names that match no hosted stage box are dropped without a message, so the array can
			// be shorter than the name list, or even empty.
			return names.Select(FindDevice).WhereNotNull().ToArray();
		}

		/// <summary>
		/// Takes the first stage box whose name equals the given one exactly, case included, or
		/// null if none does.
		/// </summary>
		private ActivatorEventArgsPaneEditor FindDevice(string name)
		{
			return StageBoxes.FirstOrDefault(device => device.Name == name);
		}

		private AutomatedGainChangeProgramme programme;
	}

	[Export(typeof(IDeviceCommand))]
	internal sealed class StageBoxCommandLevel : InitComponentImporter<ICommand>, IDeviceCommand
	{
		public StageBoxCommandLevel()
		{
		}

		public CmdBase BuildCmd() => commandLevel;

		/// <summary>
		/// Runs once the imported commands are available and adds each one to the single shared
		/// level that BuildCmd returns.
		/// </summary>
		protected override void HandleImportsSatisfied()
		{
			base.HandleImportsSatisfied();
			foreach (var command in base.Components)
			{
				command.AddToLevel(commandLevel);
			}
		}

		private readonly CmdLevel commandLevel = new CmdLevel("STAGEbox", "PRIRORA Network IO Stage Box commands.");
	}

	/// <summary>
	/// Command that lists all hosted devices.
	/// </summary>
	[Export(typeof(ICommand))]
	internal class ShowDevicesCommand : PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand
	{
		public const string CommandName = "SHOWdevices";

		public const string CommandDescription = "Shows all stage boxes.";

		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd(CommandName, CommandDescription, ShowDevices));
		}

		private void ShowDevices(UserArgumentValues arguments)
		{
			// The foreach casts each hosted device to DeviceDriverBase and prints its string form.
			foreach (DeviceDriverBase device in ((DanteDevicesHost) DanteDevicesHost.Instance).HostedDevices)
			{
				Console.WriteLine(device);
			}
		}
	}
}
