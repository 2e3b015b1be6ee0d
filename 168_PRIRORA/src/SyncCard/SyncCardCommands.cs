using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.SyncCard;
using PRIRORA.UtilsLib;
using System;
using System.Globalization;

namespace SyncCard
{
	/// <summary>
	///     Commands to control the Sync Card functions via Tempest
	/// </summary>
	internal class SyncCardCommands
	{
		private readonly SyncCardManager m_syncCardMgr;

		/// <summary>
		///     Initialise some stuff.
		/// </summary>
		/// <param name="syncCardMgr">Reference to SyncCardMgr object</param>
		public SyncCardCommands(SyncCardManager syncCardMgr)
		{
			m_syncCardMgr = syncCardMgr;
			// Commands are registered as the object is built, so making a second instance would
			// register the same level again.
			AddCommands();
		}

		/// <summary>
		///     Add the commands to the environment via the Singleton<Interp> class.
		/// </summary>
		private void AddCommands()
		{
			// Each Cmd pairs a name with a help string and a handler; arguments listed as
			// MandatoryArgument are read by name in the handlers, so the names must stay in step.
			CmdLevel syncCardLevel = new CmdLevel("SYNCcard", "Sync Card commands");
			syncCardLevel.AddCmd(new Cmd("OPEN", "Start thread which opens sync card if not already running", LaunchSyncDiscovery));
			syncCardLevel.AddCmd(new Cmd("CLOSE", "Close all sync cards and stop the open thread", CloseSyncCard));
			syncCardLevel.AddCmd(new Cmd("Show", "Show information on the connected Sync Card", DisplaySyncCard));
			syncCardLevel.AddCmd(new Cmd("Play", "Send Play command to master", PlayCmd));
			syncCardLevel.AddCmd(new Cmd("Stop", "Send Stop command to master", StopCmd));
			syncCardLevel.AddCmd(new Cmd("ResetTimecode", "Send 00:00:00:00 timecode to master", ResetTimecodeCmd));
			syncCardLevel.AddCmd(new Cmd("GPO", "Set GPO # high or low", GpoCmd,
				new MandatoryArgument("num", "GPO number"),
				new MandatoryArgument("state", "0 or 1")));
			syncCardLevel.AddCmd(new Cmd("Config", "Show config data", Config));
			syncCardLevel.AddCmd(new Cmd("Main", "Show main status", Main));
			syncCardLevel.AddCmd(new Cmd("RGpi", "Request GPI Data", Rgpi));
			syncCardLevel.AddCmd(new Cmd("RGStatus", "Request General Status", Rgstatus));
			syncCardLevel.AddCmd(new Cmd("RError", "Request last error message", Rerror));
			syncCardLevel.AddCmd(new Cmd("REEprom", "Reset EEprom & set factory defaults", Reeprom));
			syncCardLevel.AddCmd(new Cmd("SETTcgenref", "Set timecode generator reference in config data EEPROM", Settcgenref,
				new MandatoryArgument("tcgenref", "TC Ref: Xtal, Video, Ltc, or Mtc")));
			syncCardLevel.AddCmd(new Cmd("SETStd", "Set timecode generator standard in config data EEPROM", Setsstd,
				new MandatoryArgument("tcstd", "TC Std: EbuPal, Smpte, Film or SmpteDrop")));
			syncCardLevel.AddCmd(new Cmd("SETMaster", "Set the current master machine in config data EEPROM", Setmaster,
				new MandatoryArgument("master", "Master: Rs422, Midi, Reader or Generator")));
			syncCardLevel.AddCmd(new Cmd("RESerror", "Reset the last error flag", Reserror));
			syncCardLevel.AddCmd(new Cmd("QStartstop", "Start or stop the quarter frame message", QStartStop,
				new MandatoryArgument("start", "Start or stop? t for start, f for stop.")));
			syncCardLevel.AddCmd(new Cmd("RReader", "Request timecode reader position", RReader));
			syncCardLevel.AddCmd(new Cmd("RGEnerator", "Request timecode generator position", RGenerator));
			syncCardLevel.AddCmd(new Cmd("Midicondev", "Set MIDI controller or device", MidiControllerOrDevice,
				new MandatoryArgument("cord", "Controller or Device")));
			syncCardLevel.AddCmd(new Cmd("MIDITimecode", "Enable or disable MIDI timecode", MidiTimecode,
				new MandatoryArgument("mted", "Enable or Disable")));
			syncCardLevel.AddCmd(new Cmd("MIDIPos", "Set MIDI position mode", MidiPositionMode,
				new MandatoryArgument("mpos", "Midi position mode: MtcFull or MtcLocate")));
			syncCardLevel.AddCmd(new Cmd("UPdate", "Perform firmware update", Update,
				new MandatoryArgument("filename", "Full file path of file to use")));
			syncCardLevel.AddCmd(new Cmd("CORE", "Request core status", Core));
			syncCardLevel.AddCmd(new Cmd("ResetCard", "Send card a reset message", ResetCard));
			syncCardLevel.AddCmd(new Cmd("ENablemain", "Send enable main program command to card", EnableMainProgram));
			syncCardLevel.AddCmd(new Cmd("TestClose", "Test closing of connection in response to fake error", TestClose));
			// The level is added to the shared interpreter only once all its commands are
			// attached.
			Singleton<Interp>.Instance.AddCmd(syncCardLevel);
		}

		/// <summary>
		///     Start the thread which opens the Sync Card - if not already opened.
		/// </summary>
		private void LaunchSyncDiscovery()
		{
			// Opening and closing go through the shared Discovery instance and not through the
			// manager passed in.
			Singleton<Discovery>.Instance.Start();
		}

		/// <summary>
		///     Close all Sync Cards and close the open thread.
		/// </summary>
		private void CloseSyncCard()
		{
			Singleton<Discovery>.Instance.Stop();
		}

		/// <summary>
		///     Return the first Sync Card object in the vector, or null if none open.
		/// </summary>
		/// <returns>SyncCard</returns>
		private SyncCardConnection FirstSyncCard(string prefix = null)
		{
			// Only one card is ever taken from the manager, so every command below acts on that
			// card alone.
			SyncCardConnection syncCard = m_syncCardMgr.UnregisterActionAndDeleteImage;
			if (syncCard == null)
			{
				// The prefix lets callers indent the message to match their own output; with no
				// prefix, the null argument prints as nothing.
				Console.WriteLine("{0}No Sync Card found.", prefix);
				return null;
			}
			return syncCard;
		}

		/// <summary>
		///     Show information on the first Sync Card object in the vector, or report that there are none.
		/// </summary>
		private void DisplaySyncCard()
		{
			Console.WriteLine("Connected Sync Card:");
			// The header prints even when no card is found, so the "not found" line appears
			// indented beneath it.
			FirstSyncCard("  ")?.ListEmulator("  ");
		}

		/// <summary>
		///     Send Play command to first Sync Card master.
		/// </summary>
		private void PlayCmd()
		{
			FirstSyncCard()?.EnableDatabase.Play();
		}

		/// <summary>
		///     Send Stop command to first Sync Card master.
		/// </summary>
		private void StopCmd()
		{
			FirstSyncCard()?.EnableDatabase.Stop();
		}

		/// <summary>
		///     Send Reset timecode to first Sync Card master.
		/// </summary>
		private void ResetTimecodeCmd()
		{
			FirstSyncCard()?.EnableDatabase.ResetTimecode();
		}

		/// <summary>
		///     Set a GPO number <num> high or low.
		/// </summary>
		/// <param name="args"></param>
		private void GpoCmd(UserArgumentValues args)
		{
			// The card lookup happens before argument parsing, so with no card the arguments are
			// never checked and nothing is sent.
			if (FirstSyncCard() != null)
			{
				args.GetValueForArgument("num", out string numStr);
				args.GetValueForArgument("state", out string stateStr);
				// Convert.ToInt32 throws on text that is not a whole number, and this handler does
				// not catch that.
				int num = Convert.ToInt32(numStr, CultureInfo.InvariantCulture);
				int state = Convert.ToInt32(stateStr, CultureInfo.InvariantCulture);

				// GPO numbers count from 1, and 12 is the highest accepted; 0 and 13 are both
				// rejected.
				if ((num < 1) || (num > 12))
				{
					Console.WriteLine(String.Format("Sorry but \"num\" is out of range - it must be between 1 and {0}", 12));
					return;
				}
				if ((state < 0) || (state > 1))
				{
					Console.WriteLine("Sorry but \"state\" is out of range - it must be 0 or 1.");
					return;
				}

				// The output is set through the manager and not through the card object found
				// above; that lookup only serves as a presence check.
				m_syncCardMgr.SendSingleGpiOututState(new Gpio(num, (state == 1) ? Gpio.State.Set : Gpio.State.NotSet));
			}
		}

		/// <summary>
		///     Show configuration data from first Sync Card.
		/// </summary>
		private void Config()
		{
			FirstSyncCard()?.CleanIcon();
		}

		/// <summary>
		///     Show main status from first Sync Card.
		/// </summary>
		private void Main()
		{
			FirstSyncCard()?.CloseMenu();
		}

		/// <summary>
		///     Request GPI data from first Sync Card.
		/// </summary>
		private void Rgpi()
		{
			FirstSyncCard()?.DisposeTemplate.RequestGpiData(true);
		}

		/// <summary>
		///     Request general status from first Sync Card.
		/// </summary>
		private void Rgstatus()
		{
			FirstSyncCard()?.OrderMenu();
		}

		/// <summary>
		///     Request error status from first Sync Card.
		/// </summary>
		private void Rerror()
		{
			FirstSyncCard()?.ClearMethod();
		}

		/// <summary>
		///     Reset Eeprom on first Sync Card.
		/// </summary>
		private void Reeprom()
		{
			FirstSyncCard()?.ExitDevice();
		}

		/// <summary>
		///     Set TC generator reference on first Sync Card in its Eeprom.
		/// </summary>
		/// <param name="args"></param>
		private void Settcgenref(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				// Text that does not parse leaves the EEPROM untouched.
				if (!args.GetEnumValueForArgument("tcgenref", out TimecodeGeneratorReference tcGenRef))
					return;
				Console.WriteLine("Write TC generator reference {0} to EEPROM...", tcGenRef);
				bool ok = pc.EnableDatabase.WriteTimecodeGeneratorReferenceToEeprom(tcGenRef);
				Console.WriteLine("WriteTimecodeGeneratorReferenceToEeprom returned {0}", ok);
			}
		}

		/// <summary>
		///     Set TC generator standard on first Sync Card in its Eeprom.
		/// </summary>
		/// <param name="args"></param>
		private void Setsstd(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				// As with the reference, a failed parse leaves the EEPROM untouched.
				if (!args.GetEnumValueForArgument("tcstd", out TimecodeGeneratorStandard tcStd))
					return;
				Console.WriteLine("Write TC generator standard {0} to EEPROM...", tcStd);
				bool ok = pc.EnableDatabase.WriteGeneratorStandardToEeprom(tcStd);
				Console.WriteLine("WriteGeneratorStandardToEeprom returns {0}", ok);
			}
		}

		/// <summary>
		///     Set master machine on first Sync Card in its Eeprom.
		/// </summary>
		/// <param name="args"></param>
		private void Setmaster(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				// As with the reference, a failed parse leaves the EEPROM untouched.
				if (!args.GetEnumValueForArgument("master", out MasterMachine master))
					return;
				Console.WriteLine("Write master machine {0} to EEPROM...", master);
				bool ok = pc.EnableDatabase.WriteMasterMachineToEeprom(master);
				Console.WriteLine("WriteCurrentMasterMachineToEeprom returns {0}", ok);
			}
		}

		/// <summary>
		///     Reset the last error on first Sync Card.
		/// </summary>
		private void Reserror()
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				bool ok = pc.DetachForm();
				Console.WriteLine("Reset last error returns {0}", ok);
			}
		}

		/// <summary>
		///     Start/Stop quarter frame on first Sync Card.
		/// </summary>
		/// <param name="args"></param>
		private void QStartStop(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				// A failed parse still calls the card with whatever value comes back.
				args.GetBoolValueForArgument("start", out bool start);
				bool ok = pc.EnableDatabase.StartStopQuarterFrame(start);
				Console.WriteLine("StartStopQuaterFrame returned success {0}", ok);
			}
		}

		/// <summary>
		///     Request timecode reader position from first Sync Card.
		/// </summary>
		private void RReader()
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				Timecode tc = pc.EnableDatabase.RequestTimecodeReaderPosition();
				Console.WriteLine("RequestTimecodeReaderPosition returns {0}", tc);
			}
		}

		/// <summary>
		///     Request timecode generator position from first Sync Card.
		/// </summary>
		private void RGenerator()
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				Timecode tc = pc.EnableDatabase.RequestTimecodeGeneratorPosition();
				Console.WriteLine("RequestTimecodeGeneratorPosition returns {0}", tc);
			}
		}

		/// <summary>
		///     Set MIDI controller or device on first Sync Card.
		/// </summary>
		/// <param name="args"></param>
		private void MidiControllerOrDevice(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			// As with the EEPROM setters above, this one writes only when the argument parses, so
			// bad text does nothing and prints nothing.
			if (pc != null &&
				args.GetEnumValueForArgument("cord", out MidiControllerOrDevice cord))
			{
				Console.WriteLine("Set MIDI to {0}...", cord);
				bool ok = pc.EnableDatabase.WriteMidiControllerOrDeviceToEeprom(cord);
				Console.WriteLine("WriteMidiControllerOrDeviceToEeprom returns {0}", ok);
			}
		}

		/// <summary>
		///     Enable or disable the MIDI timecode on first Sync Card.
		/// </summary>
		/// <param name="args"></param>
		private void MidiTimecode(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			// The write happens only when the enable value parses; otherwise the command is
			// silent.
			if (pc != null &&
				args.GetEnumValueForArgument("mted", out MidiTimeCodeEnableDisable mted))
			{
				Console.WriteLine("Set MIDI timecode to {0}...", mted);
				bool ok = pc.EnableDatabase.WriteMidiTimecodeEnableToEeprom(mted);
				Console.WriteLine("MidiTimecodeEnableCmd returns {0}", ok);
			}
		}

		/// <summary>
		///     Set MIDI position mode on first Sync Card.
		/// </summary>
		/// <param name="args"></param>
		private void MidiPositionMode(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			// The write happens only when the position mode parses; otherwise the command is
			// silent.
			if (pc != null &&
				args.GetEnumValueForArgument("mpos", out MidiPosition mpos))
			{
				Console.WriteLine("Write MIDI position to {0}...", mpos);
				bool ok = pc.EnableDatabase.WriteMidiPositionToEeprom(mpos);
				Console.WriteLine("WriteMidiPositionToEeprom returns {0}", ok);
			}
		}

		/// <summary>
		///     Perform firmware update.
		/// </summary>
		/// <param name="args"></param>
		private void Update(UserArgumentValues args)
		{
			SyncCardConnection pc = FirstSyncCard();
			// A card must be present before any update is tried, even though the message speaks of
			// every fitted card.
			if (pc != null &&
				args.GetValueForArgument("filename", out string filename))
			{
				Console.WriteLine("Firmware update for all fitted Sync cards from file \"{0}\"", filename);
				// The null second argument is passed as it stands; what it controls is decided by
				// the card object.
				pc.RemoveVector(filename, null);
			}
		}

		/// <summary>
		///     Request core status from first Sync Card.
		/// </summary>
		private void Core()
		{
			FirstSyncCard()?.SaveDomain();
		}

		/// <summary>
		///     Reset first Sync Card.
		/// </summary>
		private void ResetCard()
		{
			SyncCardConnection pc = FirstSyncCard();
			// Without braces only this line depends on the null check, so any line added below
			// would run even when there is no card.
			if (pc != null)
				Console.WriteLine("Reset card returns {0}", pc.OpenSolution());
		}

		/// <summary>
		///     Enable first Sync Card's main program.
		/// </summary>
		private void EnableMainProgram()
		{
			SyncCardConnection pc = FirstSyncCard();
			// Same pattern as ResetCard: only the print statement is guarded by the check.
			if (pc != null)
				Console.WriteLine("Enable main program returns {0}", pc.JoinFunction());
		}

		/// <summary>
		///     Close a Sync Card as if there's been an error.
		/// </summary>
		private void TestClose()
		{
			SyncCardConnection pc = FirstSyncCard();
			if (pc != null)
			{
				Console.WriteLine("Testing closing of connection like there's been an error...");
				// The message is printed before the call, so it appears even if the close then
				// fails.
				pc.ConnectSolution();
			}
		}
	}
}
