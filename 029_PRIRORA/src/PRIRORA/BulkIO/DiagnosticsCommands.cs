/*
 * Three MEF-exported console commands, CLEAR, FORCE and PARAM, act on devices on MADI ports
 * through CommandBase helpers: range and port lookup, DeviceManager and device settings. Each
 * builds its Cmd once in the constructor, with a delegate to its own OnExecute, and the bootstrap
 * collects these Cmd objects into the device command level. On execution a command reads the
 * parsed arguments and picks a scope: every port, one range or one port. Results and errors are
 * written to the console, and exceptions are caught and printed instead of reaching the
 * interpreter.
 */
using PRIRORA.BulkIO.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PRIRORA.BulkIO {
	
	[Export(typeof(CommandBase))]
	internal sealed class ClearDevicesCommand : CommandBase {
		private readonly Cmd cmd;

		public override Cmd Cmd {
			get {
				return this.cmd;
			}
		}

		[ImportingConstructor]
		private ClearDevicesCommand() {
			this.cmd = new Cmd("CLEAR", "Clears device(s) from I/O ports.", new CmdArgsDelegate(this.OnExecute), new Argument[] { CommandBase.OptionalHostArgument, CommandBase.OptionalPortArgument, CommandBase.SwitchAllArgument });
		}

		private void OnExecute(UserArgumentValues arguments) {
			try {
				// The all switch takes precedence, so host and port values are ignored when it is
				// present.
				if (arguments.ArgumentIsPresent("all")) {
					this.ClearAll();
				} else {
					int num = 0;
					if (!arguments.GetInt32ValueForArgument(CommandBase.OptionalHostArgument.Name, out num)) {
						Console.WriteLine("You must specify a host number or use the \"all\" argument.");
					} else {
						int num1 = 0;
						// A host number with no port clears every primary port of that range, and
						// adding a port clears only that one.
						if (arguments.GetInt32ValueForArgument(CommandBase.OptionalPortArgument.Name, out num1)) {
							this.ClearPort(num, num1);
						} else {
							this.ClearPortRange(num);
						}
					}
				}
			} catch (Exception exception) {
				Console.WriteLine("Encountered an error clearing devices: {0}", exception.Message);
			}
		}

		private void ClearPortRange(int rangeNumber) {
			MadiPortRangeDriver madiPortRange = base.GetMadiPortRange(rangeNumber);
			if (null != madiPortRange) {
				// ClearDevice runs inside the where filter, so enumerating the query is what
				// clears each primary port of the range. Only ports whose clear fails reach the
				// loop body and get reported.
				foreach (PrimaryMadiPortDriver primaryMadiPortDriver in
					from port in madiPortRange.PrimaryMadiPortDrivers
					where this.FailsToClear(port)
					select port) {
					Console.WriteLine("Failed to clear port {0} of range", primaryMadiPortDriver.IndexOnHost);
				}
			}
		}

		private void ClearPort(int rangeNumber, int portNumber) {
			MainDspCorePrimaryMadiPortDriver madiPort = base.GetMadiPort(rangeNumber, portNumber);
			if (null != madiPort) {
				string str = string.Format("{0}.{1}", rangeNumber, portNumber);
				// The label echoes the numbers as typed, so range 2 and port 5 print as "2.5".
				Console.WriteLine((base.DeviceManager.ClearDevice(madiPort.GlobalIndex, 0) ? "Cleared device on {0}." : "Failed to device on {0}."), str);
			}
		}

		private void ClearAll() {
			foreach (PrimaryMadiPortDriver madiPortDriver in
				from portRange in base.DeviceManager.MadiPortRangeDrivers
				from port in portRange.PrimaryMadiPortDrivers select port) {
				// Results are discarded, so a port that fails to clear produces no message on this
				// path.
				base.DeviceManager.ClearDevice(madiPortDriver.GlobalIndex, 0);
			}
		}

		private bool FailsToClear(PrimaryMadiPortDriver port) {
			return !base.DeviceManager.ClearDevice(port.GlobalIndex, 0);
		}
	}
	
	[Export(typeof(CommandBase))]
	internal sealed class ForceDevicesCommand : CommandBase {
		private readonly Cmd cmd;

		public override Cmd Cmd {
			get {
				return this.cmd;
			}
		}

		[ImportingConstructor]
		private ForceDevicesCommand() {
			this.cmd = new Cmd("FORCE", "Forces instances of device drivers on I/O ports.", new CmdArgsDelegate(this.OnExecute), new Argument[] { new MandatoryArgument("deviceType", "Type of device to configure (string - use \"supported\" switch to see valid input).", new object[0]), CommandBase.OptionalHostArgument, CommandBase.OptionalPortArgument, CommandBase.SwitchAllArgument });
		}

		private void OnExecute(UserArgumentValues arguments) {
			try {
				string str = null;
				// The device type is required before any scope is examined, even when the all
				// switch is given.
				if (!arguments.GetValueForArgument("deviceType", out str)) {
					Console.WriteLine("You must specify the type of device in order to force an instance of the driver.");
				} else if (arguments.ArgumentIsPresent("all")) {
					this.ForceOnAllPorts(str);
				} else {
					int num = 0;
					if (!arguments.GetInt32ValueForArgument(CommandBase.OptionalHostArgument.Name, out num)) {
						Console.WriteLine("You must specify a port range number or use the \"all\" argument.");
					} else {
						int num1 = 0;
						if (arguments.GetInt32ValueForArgument(CommandBase.OptionalPortArgument.Name, out num1)) {
							this.ForceOnPort(num, num1, str);
						} else {
							this.ForceOnPortRange(num, str);
						}
					}
				}
			} catch (Exception exception) {
				Console.WriteLine("Encountered an error forcing devices: {0}", exception.Message);
			}
		}

		private void ForceOnPortRange(int rangeNumber, string deviceType) {
			MadiPortRangeDriver madiPortRange = base.GetMadiPortRange(rangeNumber);
			if (null != madiPortRange) {
				foreach (PrimaryMadiPortDriver primaryMadiPortDriver in madiPortRange.PrimaryMadiPortDrivers) {
					// Device settings are looked up again for each primary port of the range.
					Console.WriteLine((base.DeviceManager.ForceDevice(base.GetDeviceSettings(deviceType), primaryMadiPortDriver.GlobalIndex) ? "Forced {0} on {1}." : "Failed to force {0} on {1}."), deviceType, rangeNumber);
				}
			}
		}

		private void ForceOnPort(int rangeNumber, int portNumber, string deviceType) {
			MainDspCorePrimaryMadiPortDriver madiPort = base.GetMadiPort(rangeNumber, portNumber);
			if (null != madiPort) {
				DeviceSettings deviceSettings = base.GetDeviceSettings(deviceType);
				// When no settings are found for the type, nothing is forced and nothing is
				// printed.
				if (null != deviceSettings) {
					string str = string.Format("{0}.{1}", rangeNumber, portNumber);
					Console.WriteLine((base.DeviceManager.ForceDevice(deviceSettings, madiPort.GlobalIndex) ? "Forced {0} on {1}." : "Failed to force {0} on {1}."), deviceType, str);
				}
			}
		}

		private void ForceOnAllPorts(string deviceType) {
			DeviceSettings deviceSettings = base.GetDeviceSettings(deviceType);
			if (null != deviceSettings) {
				// ForceDevice runs inside the where filter, so each primary port of each range is
				// forced as the query is enumerated, and only failures produce output. Labels are
				// one-based: a range with GlobalIndex 0 and a port with IndexOnHost 3 print as
				// "1.4".
				foreach (string str in
					from portRange in base.DeviceManager.MadiPortRangeDrivers
					from port in portRange.PrimaryMadiPortDrivers
					where !base.DeviceManager.ForceDevice(deviceSettings, port.GlobalIndex)
					select string.Format("{0}.{1}", portRange.GlobalIndex + 1, port.IndexOnHost + 1)) {
					Console.WriteLine("Failed to force device on {0}.", str);
				}
			}
		}
	}
	
	[Export(typeof(CommandBase))]
	internal sealed class ParamCommand : CommandBase {
		private readonly Cmd cmd;

		public override Cmd Cmd {
			get {
				return this.cmd;
			}
		}

		private static System.Collections.Generic.IEnumerable<Argument> Arguments {
			get {
				// Host and port come first, followed by the standard parameter arguments in their
				// own order. The flattened sequence becomes the Cmd's argument array.
				return Enumerables.Flatten<Argument>(new System.Collections.Generic.IEnumerable<Argument>[] { new Argument[] { CommandBase.MandatoryHostArgument, CommandBase.MandatoryPortArgument }, PRIRORA.IODevice.Parameter.DeviceParameterCommand.StandardArguments });
			}
		}

		[ImportingConstructor]
		private ParamCommand() {
			this.cmd = new Cmd("PARAM", "Gets/sets values of parameters of devices on MADI ports.", new CmdArgsDelegate(this.OnExecute), ParamCommand.Arguments.ToArray<Argument>());
		}

		private void OnExecute(UserArgumentValues arguments) {
			try {
				int num = 0;
				arguments.GetInt32ValueForArgument(CommandBase.MandatoryHostArgument.Name, out num);
				// Only a negative range number is rejected here, and the same check is applied to
				// the port below.
				if (num < 0) {
					Console.WriteLine("Invalid range number {0}.", num);
				} else {
					int num1 = 0;
					arguments.GetInt32ValueForArgument(CommandBase.MandatoryPortArgument.Name, out num1);
					if (num1 < 0) {
						Console.WriteLine("Invalid port number {0}.", num1);
					} else {
						MainDspCorePrimaryMadiPortDriver madiPort = base.GetMadiPort(num, num1);
						if (null == madiPort) {
							Console.WriteLine("Failed to find port {0} in object with range number {1}.", num1, num);
						} else {
							// The hosted devices are copied to an array so emptiness can be
							// tested. When several devices are hosted, only the first receives the
							// get or set request.
							DeviceDriverBase[] array = madiPort.DevicesHost.HostedDevices.ToArray<DeviceDriverBase>();
							if (array.Length == 0) {
								Console.WriteLine("No devices on {0}", madiPort);
							} else {
								DeviceDriverBase deviceDriverBase = array[0];
								PRIRORA.IODevice.Parameter.DeviceParameterCommand.Execute(arguments, deviceDriverBase);
							}
						}
					}
				}
			} catch (Exception exception) {
				Console.WriteLine("Encountered an error getting/setting device parameter values: {0}", exception.Message);
			}
		}
	}
}
