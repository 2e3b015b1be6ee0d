/*
 * Exposes a sync card as a "SYNCcard" level of console shell commands and sends each command to
 * whichever card the manager currently holds. The constructor stores the manager and builds the
 * command table at once, so the commands exist as soon as an instance is created. OPEN and CLOSE
 * drive the discovery singleton directly. Every other handler first calls DeployDeployment, which
 * prints a notice and yields null when no card is connected, so the command does nothing further.
 * Handlers that take arguments read them from UserArgumentValues, and the enum setters write to
 * EEPROM only when parsing succeeds, printing the call's returned result.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.DeviceLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.SyncCard;
using PRIRORA.UtilsLib;

namespace SyncCard
{
    internal class ConnectionListPaneEditor
    {
        /// <summary>
        /// Manager that supplies the current card through ShowAddinAndSplitFunction and also sends
        /// GPIO output states; it is set once in the constructor.
        /// </summary>
        private readonly SyncCardManager valuesDisposed;
        #region Public classes & methods

        /// <summary>
        /// Constructor for commands
        /// </summary>
        public ConnectionListPaneEditor(SyncCardManager valuesDisposed)
        {
            this.valuesDisposed = valuesDisposed;  //Managers reference

            // Registration runs inside the constructor, so creating the editor is all that is
            // needed to make the commands reachable from the shell.
            SplitFunction();
        }

        /// <summary>
        /// Builds one CmdLevel in which each Cmd pairs a name and help text with a handler.
        /// Commands declared with MandatoryArgument descriptors are bound to handlers taking
        /// UserArgumentValues, and the others to parameterless handlers. The finished level is
        /// handed to the interpreter singleton at the end.
        /// </summary>
        private void SplitFunction()
        {
            // Local "controller" shell commands
            CmdLevel testCmds = new CmdLevel("SYNCcard", "Sync Card commands");

            testCmds.AddCmd(new Cmd("OPEN", "Start thread which opens sync card if not already running",
                ConnectDevice));
            testCmds.AddCmd(new Cmd("CLOSE", "Close all sync cards and stop the open thread",
                ExtractDrive));
            testCmds.AddCmd(new Cmd("Show", "Show information on the connected Sync Card",
                OpenSolution));
            testCmds.AddCmd(new Cmd("Play",
               "Send Play command to master",
               ConnectNetwork));
            testCmds.AddCmd(new Cmd("Stop",
               "Send Stop command to master",
               ExitOptions));
            testCmds.AddCmd(new Cmd("ResetTimecode",
               "Send 00:00:00:00 timecode to master",
               ResolveDevice));
            // Both GPO arguments arrive as text; RegisterAddin converts them and checks their
            // ranges.
            testCmds.AddCmd(new Cmd("GPO",
               "Set GPO # high or low",
               RegisterAddin,
                                   new MandatoryArgument("num", "GPO number"),
                                   new MandatoryArgument("state", "0 or 1")));
            testCmds.AddCmd(new Cmd("Config", "Show config data",
                ViewMemory));
            testCmds.AddCmd(new Cmd("Main", "Show main status",
                FindAspect));
            testCmds.AddCmd(new Cmd("RGpi", "Request GPI Data",
                ExitTemplate));
            testCmds.AddCmd(new Cmd("RGStatus", "Request General Status",
                UnregisterConfig));
            testCmds.AddCmd(new Cmd("RError", "Request last error message",
                ListEmulator));
            testCmds.AddCmd(new Cmd("REEprom", "Reset EEprom & set factory defaults",
                AttachToolbox));

            // The three SET commands take the enum names listed in their help text;
            // GetEnumValueForArgument in each handler does the parsing.
            testCmds.AddCmd(new Cmd("SETTcgenref", "Set timecode generator reference in config data EEPROM",
                UpdateProcess,
                new MandatoryArgument("tcgenref", "TC Ref: Xtal, Video, Ltc, or Mtc")));
            testCmds.AddCmd(new Cmd("SETStd", "Set timecode generator standard in config data EEPROM",
                AddSymbol,
                new MandatoryArgument("tcstd", "TC Std: EbuPal, Smpte, Film or SmpteDrop")));
            testCmds.AddCmd(new Cmd("SETMaster", "Set the current master machine in config data EEPROM",
                GenerateDevice,
                new MandatoryArgument("master", "Master: Rs422, Midi, Reader or Generator")));

            testCmds.AddCmd(new Cmd("RESerror", "Reset the last error flag",
                CheckLine));
            // "start" is read with GetBoolValueForArgument in InsertDatabase, so its accepted
            // spellings depend on that method.
            testCmds.AddCmd(new Cmd("QStartstop", "Start or stop the quarter frame message",
                InsertDatabase,
                new MandatoryArgument("start", "Start or stop? t for start, f for stop.")));
            testCmds.AddCmd(new Cmd("RReader", "Request timecode reader position",
                ListConnection));
            testCmds.AddCmd(new Cmd("RGEnerator", "Request timecode generator position",
                InsertPage));
            testCmds.AddCmd(new Cmd("Midicondev", "Set MIDI controller or device",
                OpenAction,
                new MandatoryArgument("cord", "Controller or Device")));
            testCmds.AddCmd(new Cmd("MIDITimecode", "Enable or disable MIDI timecode",
                ClearReference,
                new MandatoryArgument("mted", "Enable or Disable")));
            testCmds.AddCmd(new Cmd("MIDIPos", "Set MIDI position mode",
                EnableContext,
                new MandatoryArgument("mpos", "Midi position mode: MtcFull or MtcLocate")));

            // The path is passed through to the card unchanged, with no existence check here.
            testCmds.AddCmd(new Cmd("UPdate", "Perform firmware update",
                CopyEditor,
                new MandatoryArgument("filename", "Full file path of file to use")));
            testCmds.AddCmd(new Cmd("CORE", "Request core status",
                DetachMethod));
            testCmds.AddCmd(new Cmd("ResetCard",
               "Send card a reset message",
               UncheckDeployment));
            testCmds.AddCmd(new Cmd("ENablemain",
               "Send enable main program command to card",
               EditStore));
            testCmds.AddCmd(new Cmd("TestClose",
               "Test closing of connection in response to fake error",
               ReduceAction));

            // The level is added only after all commands are attached, so the interpreter receives
            // the complete table in one call.
            Singleton<Interp>.Instance.AddCmd(testCmds);
        }

        /// <summary>
        /// Starts discovery on the shared Discovery singleton and does not need a card to be
        /// present.
        /// </summary>
        private void ConnectDevice()
        {
            Singleton<Discovery>.Instance.Start();
        }

        private void ExtractDrive()
        {
            Singleton<Discovery>.Instance.Stop();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Fetches the current card from the manager and reports its absence. The parameter is a
        /// prefix printed before the message; for example, OpenSolution passes "  " so the text
        /// appears indented under its own header. Because the parameter shares the field's name,
        /// the field must be reached as this.valuesDisposed.
        /// </summary>
        private ControlLayoutPaneEditor DeployDeployment(string valuesDisposed = null)
        {
            ControlLayoutPaneEditor syncCardPaneEditor = this.valuesDisposed.ShowAddinAndSplitFunction;

            if (syncCardPaneEditor == null)
            {
                Console.WriteLine(@"{0}No Sync Card found.", valuesDisposed);
                return null;
            }
            return syncCardPaneEditor;
        }

        private void OpenSolution()
        {
            Console.WriteLine(@"Connected Sync Card:");
            // With no card, only the indented "No Sync Card found." follows the header; otherwise
            // the same two-space indent is passed on to the card's AddSymbol.
            DeployDeployment("  ")?.AddSymbol("  ");
        }

        private void ConnectNetwork()
        {
            // Play, Stop and ResetTimecode go through the card's InsertPage member, and the
            // null-conditional skips the call when no card is found.
            DeployDeployment()?.InsertPage.Play();
        }

        private void ExitOptions()
        {
            DeployDeployment()?.InsertPage.Stop();
        }

        private void ResolveDevice()
        {
            DeployDeployment()?.InsertPage.ResetTimecode();
        }

        /// <summary>
        /// The card lookup only acts as a guard here: the GPIO state itself is sent through the
        /// manager, reached as this.valuesDisposed because the parameter hides the field.
        /// </summary>
        private void RegisterAddin(UserArgumentValues valuesDisposed)
        {
            if (DeployDeployment() != null)
            {
                string numberString;
                // The success flags are ignored, which relies on both arguments being mandatory.
                valuesDisposed.GetValueForArgument("num", out numberString);
                string stateString;
                valuesDisposed.GetValueForArgument("state", out stateString);

                // Convert.ToInt32 throws FormatException on non-numeric text, and a null string
                // converts to 0, which then fails the range check.
                int number = Convert.ToInt32(numberString, System.Globalization.CultureInfo.InvariantCulture);
                int state = Convert.ToInt32(stateString, System.Globalization.CultureInfo.InvariantCulture);

                // Accepts GPO numbers 1 to 12 inclusive and states 0 or 1. For example, "GPO 3 1"
                // sends GPO 3 High, while "GPO 13 0" only prints the range message.
                if (number < 1 || number > 12)
                {
                    Console.WriteLine($@"Sorry but ""num"" is out of range - it must be between 1 and {12}");
                }
                else if (state < 0 || state > 1)
                {
                    Console.WriteLine(@"Sorry but ""state"" is out of range - it must be 0 or 1.");
                }
                else
                {
                    this.valuesDisposed.SendSingleGpiOututState(new Gpio(number, state == 1 ? Gpio.State.High : Gpio.State.Low));
                }
            }
        }

        private void ViewMemory()
        {
            DeployDeployment()?.SelectLine();
        }

        private void FindAspect()
        {
            DeployDeployment()?.DeployGroup();
        }

        private void ExitTemplate()
        {
            // Requests GPI data with a fixed argument of true; nothing is printed here.
            DeployDeployment()?.InsertDatabase.RequestGpiData(true);
        }

        private void UnregisterConfig()
        {
            DeployDeployment()?.FindVector();
        }

        private void ListEmulator()
        {
            DeployDeployment()?.ResolveActivity();
        }

        private void AttachToolbox()
        {
            DeployDeployment()?.AllocatePciture();
        }

        /// <summary>
        /// The `is` pattern both null-checks the card and binds it. Because &amp;&amp;
        /// short-circuits, the argument is not parsed at all when no card is connected.
        /// </summary>
        private void UpdateProcess(UserArgumentValues valuesDisposed)
        {
            // The write only happens when the argument parses as a valid enum name.
            if (DeployDeployment() is ControlLayoutPaneEditor item
                && valuesDisposed.GetEnumValueForArgument("tcgenref", out TimecodeGeneratorReference tcgInputString))
            {
                // The value is printed before the write and the returned result after it, so the
                // console shows what was attempted even if the call stalls.
                Console.WriteLine($"Write TC generator reference {tcgInputString} to EEPROM...");
                var res = item.InsertPage.WriteTimecodeGeneratorReferenceToEeprom(tcgInputString);
                Console.WriteLine($@"WriteTimecodeGeneratorReferenceToEeprom returned {res}");
            }
        }

        private void AddSymbol(UserArgumentValues valuesDisposed)
        {
            // As with the reference, the write only happens when the argument parses.
            if (DeployDeployment() is ControlLayoutPaneEditor item
                && valuesDisposed.GetEnumValueForArgument("tcstd", out TimecodeGeneratorStandard tcgstdInputString))
            {
                Console.WriteLine($"Write TC generator standard {tcgstdInputString} to EEPROM...");
                var res = item.InsertPage.WriteGeneratorStandardToEeprom(tcgstdInputString);
                Console.WriteLine($@"WriteGeneratorStandardToEeprom returns {res}");
            }
        }

        private void GenerateDevice(UserArgumentValues valuesDisposed)
        {
            // As with the reference, the write only happens when the argument parses.
            if (DeployDeployment() is ControlLayoutPaneEditor item
                && valuesDisposed.GetEnumValueForArgument("master", out MasterMachine masterMachine))
            {
                Console.WriteLine($"Write master machine {masterMachine} to EEPROM...");
                var res = item.InsertPage.WriteMasterMachineToEeprom(masterMachine);
                Console.WriteLine($@"WriteCurrentMasterMachineToEeprom returns {res}");
            }
        }

        /// <summary>
        /// Prints the boolean that UnregisterBookmark returns as the result of resetting the last
        /// error.
        /// </summary>
        private void CheckLine()
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                bool ok = item.UnregisterBookmark();
                Console.WriteLine($@"Reset last error returns {ok}");
            }
        }

        private void InsertDatabase(UserArgumentValues valuesDisposed)
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                // The success flag of the bool read is discarded, so whatever value the call
                // leaves in startStop is sent on.
                valuesDisposed.GetBoolValueForArgument("start", out bool startStop);
                var resp = item.InsertPage.StartStopQuarterFrame(startStop);
                Console.WriteLine($@"StartStopQuaterFrame returned success {resp}");
            }
        }

        private void ListConnection()
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                // Prints whatever the reader-position request returns, using its default string
                // form.
                var time = item.InsertPage.RequestTimecodeReaderPosition();
                Console.WriteLine($@"RequestTimecodeReaderPosition returns {time}");
            }
        }

        private void InsertPage()
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                var time = item.InsertPage.RequestTimecodeGeneratorPosition();
                Console.WriteLine($@"RequestTimecodeGeneratorPosition returns {time}");
            }
        }

        private void OpenAction(UserArgumentValues valuesDisposed)
        {
            // As with the earlier setters, the write only happens when the argument parses as a
            // valid enum name.
            if ((DeployDeployment()) is ControlLayoutPaneEditor item
                && valuesDisposed.GetEnumValueForArgument("cord", out MidiControllerOrDevice cord))
            {
                Console.WriteLine($"Set MIDI to {cord}...");
                var resp = item.InsertPage.WriteMidiControllerOrDeviceToEeprom(cord);
                Console.WriteLine($@"WriteMidiControllerOrDeviceToEeprom returns {resp}");
            }
        }

        private void ClearReference(UserArgumentValues valuesDisposed)
        {
            if ((DeployDeployment()) is ControlLayoutPaneEditor item
                && valuesDisposed.GetEnumValueForArgument("mted", out MidiTimeCodeEnableDisable mted))
            {
                Console.WriteLine($"Set MIDI timecode to {mted}...");
                var resp = item.InsertPage.WriteMidiTimecodeEnableToEeprom(mted);
                Console.WriteLine($@"MidiTimecodeEnableCmd returns {resp}");
            }
        }

        private void EnableContext(UserArgumentValues valuesDisposed)
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item
                && valuesDisposed.GetEnumValueForArgument("mpos", out MidiPosition mpos))
            {
                Console.WriteLine($"Write MIDI position to {mpos}...");
                var resp = item.InsertPage.WriteMidiPositionToEeprom(mpos);
                Console.WriteLine($@"WriteMidiPositionToEeprom returns {resp}");
            }
        }

        /// <summary>
        /// Unlike the GPO handler, this one uses the argument read's result as a condition, so an
        /// unread filename skips the update.
        /// </summary>
        private void CopyEditor(UserArgumentValues valuesDisposed)
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item
                && valuesDisposed.GetValueForArgument("filename", out string filename))
            {
                // The message says all fitted cards are updated, but the call is made on the
                // single card returned by DeployDeployment.
                Console.WriteLine($@"Firmware update for all fitted Sync cards from file ""{filename}""");
                // The second argument is passed as null.
                item.UncheckDeployment(filename, null);
            }
        }

        private void DetachMethod()
        {
            // Requests core status through the card's SortAddin; nothing else is printed here.
            DeployDeployment()?.SortAddin();
        }

        private void UncheckDeployment()
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                // The reset call runs inside the interpolation, so its result is printed in the
                // same statement.
                Console.WriteLine($@"Reset card returns {item.ViewDrive()}");
            }
        }

        private void EditStore()
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                Console.WriteLine($@"Enable main program returns {item.DisconnectControl()}");
            }
        }

        private void ReduceAction()
        {
            if (DeployDeployment() is ControlLayoutPaneEditor item)
            {
                Console.WriteLine(@"Testing closing of connection like there's been an error...");
                // Triggers the card's close path as if an error had occurred, so the
                // connection-loss handling can be exercised from the shell.
                item.OpenAction();
            }
        }
        #endregion
    }
}
