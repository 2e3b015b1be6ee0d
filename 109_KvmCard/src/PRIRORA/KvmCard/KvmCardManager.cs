/*
 * Owns the single KVM card this process works with, which is either a physical card found by
 * device detection or a virtual one added from the console. The constructor builds the assigner
 * controls and screen position functions, registers the card information and proxy controls, and
 * adds the KVMcard console commands. It then binds the function and connection controls to a
 * regularity chosen by the current network mode, and rebinds them whenever that mode changes.
 * Detection starts only when BeginCardDetection is called; each detected device is opened, started
 * and stored, and card information is then sent out. The card reference is guarded by
 * kvmCardLocker, and mode handling by modeDataLocker.
 */
using System;
using System.Diagnostics;
using KvmCard;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.CmdInterp;
using PRIRORA.KvmCard;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.ValdaRio;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.KvmCard
{
    public class KvmCardManager : Singleton<KvmCardManager>
    {
        /// <summary>
        /// Passed to PriroraDeviceDetector.RegisterForDeviceInfo to select the devices that trigger
        /// DeviceDetectedCallback.
        /// </summary>
        private const string kvmDriverRegistryKey = "PRIRORA D122 KVM";

        private const int TraceId = 0;

        /// <summary>
        /// Indicates whether we are running in Server mode or Client mode.
        /// </summary>
        private readonly AppNetworkModeSettingsViewer.AppNetworkModeViewerControl appModeData;

        private readonly KvmScreenPositionAssignerFunction primaryScreenPositionAssignerFunction;
        private readonly KvmScreenPositionAssignerFunction secondaryScreenPositionAssignerFunction;
        private readonly KvmCardInformationAssignerControl kvmCardInformationAssignerControl;
        private readonly KvmCardFirmwareUpdater kvmCardFirmwareUpdater;
        private readonly KvmFunctionAssignerControl kvmFunctionAssigner;
        private readonly KvmConnectionAssignerControl kvmConnectionAssigner;

        /// <summary>
        /// Null until a card is detected or a dummy is added. It is set only when null and never
        /// cleared in this class, so a second card is refused.
        /// </summary>
        private KvmCard kvmCard;

        /// <summary>
        /// Guards writes to kvmCard and the console commands that use the card while holding it.
        /// </summary>
        private readonly object kvmCardLocker = new object();
        private readonly object modeDataLocker = new object();

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("KvmCardManager", SourceLevels.Information);

        /// <summary>
        /// Constructor.
        /// </summary>
        public KvmCardManager()
        {
            // All controls are built before any registration below, because the AssignByName calls
            // and the final AppModeDataOnValueChanged call read these fields.
            kvmFunctionAssigner = new KvmFunctionAssignerControl(this);
            // The primary and secondary functions differ only in the regular, 0 or 1, mapped
            // through ToRegular.
            primaryScreenPositionAssignerFunction = new KvmScreenPositionAssignerFunction(AssignerRegularityHelper.ToRegular(AssignerRegularity.KVM_Screen_Position, 0));
            secondaryScreenPositionAssignerFunction = new KvmScreenPositionAssignerFunction(AssignerRegularityHelper.ToRegular(AssignerRegularity.KVM_Screen_Position, 1));
            kvmConnectionAssigner = new KvmConnectionAssignerControl();
            kvmCardInformationAssignerControl = new KvmCardInformationAssignerControl();

            // KVM card information
            AssignerLib.Assigner.TheAssigner.AssignByName(((AssignableControl)KvmCardInformationAssignerControl).Id, AssignerControlLocation.Local, "Kvm Card Information", AssignerRegularity.KvmCardInformation, AssignerRegularityHelper.Min(AssignerRegularity.KvmCardInformation));

            // Proxy information from the server arrives through this local event control, and its
            // DisplayChanged handler assigns matching cards to a server.
            EventAssignerControl kvmCardProxyInfoAssigner = new EventAssignerControl("Kvm Card Proxy Information", AssignerRegularity.Boolean, AssignerRegularityHelper.Min(AssignerRegularity.Boolean));
            kvmCardProxyInfoAssigner.DisplayChanged += KvmCardProxyEventAssignerControlOnDisplayChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(((AssignableControl)kvmCardProxyInfoAssigner).Id, AssignerControlLocation.Local, "Kvm Card Proxy Information", AssignerRegularity.KvmCardInformation, AssignerRegularityHelper.Min(AssignerRegularity.KvmCardInformation));

            kvmCardFirmwareUpdater = new KvmCardFirmwareUpdater();

            RegisterForCommands();

            // A missing detector is logged as Critical on a console and as Information otherwise;
            // construction carries on in either case.
            if (!PriroraDeviceDetector.DeviceDetectorsRegisteredAndHasLibrary())
                traceSource.TraceEvent(TempestUtils.ProcessUtil.IsOnAConsole ? TraceEventType.Critical : TraceEventType.Information, TraceId, "No PRIRORA device detector registered. KVM cards will not be discovered.");

            // The handler runs once here so the function and connection controls are assigned for
            // the current mode straight away. It takes modeDataLocker again, which works because
            // C# locks are reentrant on the same thread.
            lock (modeDataLocker)
            {
                appModeData = AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData;
                appModeData.ValueChanged += AppModeDataOnValueChanged;
                AppModeDataOnValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// These are exposed inside the assembly so other classes send screen positions and card
        /// information through the same instances.
        /// </summary>
        internal KvmScreenPositionAssignerFunction PrimaryScreenPositionAssignerFunction => primaryScreenPositionAssignerFunction;
        internal KvmScreenPositionAssignerFunction SecondaryScreenPositionAssignerFunction => secondaryScreenPositionAssignerFunction;
        internal KvmCardInformationAssignerControl KvmCardInformationAssignerControl => kvmCardInformationAssignerControl;
        internal KvmCardFirmwareUpdater KvmCardFirmwareUpdater => kvmCardFirmwareUpdater;

        private void AppModeDataOnValueChanged(object sender, EventArgs e)
        {
            lock (modeDataLocker)
            {
                AppNetworkModeValueEventArgs modeData = appModeData.ModeDataValue;
                traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "AppModeDataOnValueChanged: Mode data is {0}", modeData);

                if (modeData == null)
                    return;

                // Server mode binds to the server command-control regularity; any other mode binds
                // to the from-a-client one.
                AssignerRegularity regularity = modeData.Mode == AppNetworkMode.Server ? AssignerRegularity.KVM_Card_Command_Control_From_Server : AssignerRegularity.KVM_Card_Command_Control_From_A_Client;

                // A missing connection index falls back to regular 1.
                int regular = modeData.ConnectionIndex ?? 1;

                traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "AppModeDataOnValueChanged: Connecting to regularity {0} regular {1}", regularity, regular);

                // Both controls go to the same regularity and regular, so functions and connection
                // reports travel together; each mode change reassigns them.
                AssignerLib.Assigner.TheAssigner.AssignByName(kvmFunctionAssigner, "KVM Command Function", regularity, regular);
                AssignerLib.Assigner.TheAssigner.AssignByName(kvmConnectionAssigner, "KVM Connection Function", regularity, regular);
            }
        }

        /// <summary>
        /// Matches only the one stored card by serial, and returns null when no card exists or the
        /// serial differs.
        /// </summary>
        private KvmCard GetKvmCard(string serial)
        {
            if (kvmCard != null && kvmCard.Serial == serial)
                return kvmCard;

            return null; //fail
        }

        /// <summary>
        /// Returns a reference to the KVM card - or null if the card has not been detected.
        /// </summary>
        public KvmCard GetKvmCard()
        {
            lock (kvmCardLocker)
            {
                return kvmCard;
            }
        }

        /// <summary>
        /// Physical cards are found only after this call; the detector then invokes
        /// DeviceDetectedCallback with the device's communication details.
        /// </summary>
        public void BeginCardDetection()
        {
            PriroraDeviceDetector.RegisterForDeviceInfo(kvmDriverRegistryKey, DeviceDetectedCallback);
        }

        private void KvmCardProxyEventAssignerControlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Values of any other type are ignored without a trace.
            KvmCardProxyListValueEventArgs cardListValue = e as KvmCardProxyListValueEventArgs;

            if (cardListValue != null)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "KvmCardProxyEventAssignerControlOnDisplayChanged: Received KVM card proxy list from server.");

                foreach (KvmCardProxyValueEventArgs cardValue in cardListValue.KvmCardList)
                {
                    // Entries whose serial does not match the local card are skipped, so only this
                    // machine's card is assigned.
                    KvmCard card = GetKvmCard(cardValue.Serial);

                    if (card != null)
                    {
                        SurfaceId surfaceId;

                        // A host surface id that cannot be parsed leaves the card's assignment
                        // unchanged and is traced as an error.
                        if (SurfaceId.TryParse(cardValue.HostSurfaceId, out surfaceId))
                        {
                            card.AssignToServer(surfaceId);
                        }
                        else
                        {
                            traceSource.TraceEvent(TraceEventType.Error, TraceId, "KvmCardProxyEventAssignerControlOnDisplayChanged: Invalid Surface ID: {0}", cardValue.HostSurfaceId);
                        }
                    }
                }
            }
        }

        private void DeviceDetectedCallback(PriroraDeviceCommunication deviceCommunication)
        {
            try
            {
                string serial = deviceCommunication.Identifier;

                // The 'as' cast treats a virtual card with the same serial as absent, so the
                // device is opened anyway but refused further down, because kvmCard is already
                // set.
                PhysicalKvmCard card = GetKvmCard(serial) as PhysicalKvmCard;

                // A physical card whose Connection is null was seen before but is offline, so it
                // is reconnected and reused rather than recreated.
                if (card?.Connection != null)
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "DeviceDetectedCallback: {0} already discovered and online", serial);
                    return; // already online.
                }

                PriroraDeviceProtocol connection = OpenNewKvmCardConnection(deviceCommunication);

                if (connection == null)
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "DeviceDetectedCallback: Failed to open FTDI connection to {0}", serial);
                    return;
                }

                traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "DeviceDetectedCallback: Opened FTDI connection to {0}", serial);

                // The connection is closed whenever startup fails, so no half-started device keeps
                // it open.
                if (!PhysicalKvmCard.ConnectSolution(connection))
                {
                    traceSource.TraceEvent(TraceEventType.Error, TraceId, "DeviceDetectedCallback: Failed to start KVM Card {0}", serial);
                    connection.Close();
                    return;
                }

                traceSource.TraceEvent(TraceEventType.Information, TraceId, "DeviceDetectedCallback: KVM card {0} started", serial);

                // A card is created only for a new serial; checking kvmCard again under the lock
                // keeps a single card even if two detections race.
                if (card == null)
                {
                    lock (kvmCardLocker)
                    {
                        if (kvmCard == null)
                        {
                            card = new PhysicalKvmCard(serial);
                            kvmCard = card;
                        }
                        else
                        {
                            // When a card is already present, the new connection is closed and
                            // card stays null, so ResolveForm is skipped but card information is
                            // still resent.
                            traceSource.TraceEvent(TraceEventType.Error, TraceId, "DeviceDetectedCallback: KVM card serial {0} detected but we already have a KVM card with serial {1}", serial, kvmCard.Serial);
                            connection.Close();
                        }
                    }
                }

                // Runs for a new card and a reconnected one alike, handing it the fresh connection
                // and the device description.
                card?.ResolveForm(connection, deviceCommunication.Description);

                // Called on every successful pass, including reconnects, so the published card
                // list is refreshed.
                KvmCardInformationAssignerControl.SendKvmCardInformation();
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, TraceId, "DeviceDetectedCallback: Exception: {0}", exception);
                // Errors are swallowed unless the process is configured to terminate on unhandled
                // exceptions.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        private static PriroraDeviceProtocol OpenNewKvmCardConnection(PriroraDeviceCommunication deviceCommunication)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "OpenNewKvmCardConnection " + deviceCommunication);

            PriroraDeviceProtocol connection = new PriroraDeviceProtocol(deviceCommunication);

            // A failed Open still calls Close before returning null, so the caller never has to
            // clean up a failed connection.
            if (!connection.Open())
            {
                connection.Close();
                traceSource.TraceEvent(TraceEventType.Error, TraceId, "OpenNewKvmCardConnection: Failed to open new connection " + deviceCommunication.Identifier);
                return null;
            }

            // Waits one second after opening and then flushes, before the connection is handed to
            // ConnectSolution.
            System.Threading.Thread.Sleep(1000);
            connection.Flush();

            return connection;
        }

        private void RegisterForCommands()
        {
            // All commands live under the KVMcard level of the shared interpreter, and each
            // handler below serves one command.
            CmdLevel kvmCardCmdLevel = new CmdLevel("KVMcard", "KVM Card commands");

            // Basic stuff
            kvmCardCmdLevel.AddCmd(new Cmd("Show", "Show the connected KVM card.", ShowCmd));
            kvmCardCmdLevel.AddCmd(new Cmd("GPO", "Set GPO # high or low", GpoCmd,
                new MandatoryArgument("num", "GPO number"),
                new MandatoryArgument("state", "0 or 1")));
            kvmCardCmdLevel.AddCmd(new Cmd("RGpi", "Request GPI Data", RGpiCmd));
            kvmCardCmdLevel.AddCmd(new Cmd("FakeGpi", "Fake some GPI data", FakeGpiCmd,
                new MandatoryArgument("num", "GPI number"),
                new MandatoryArgument("state", "0 or 1")));
            kvmCardCmdLevel.AddCmd(new Cmd("KVM", "Set the four KVM address bits", KVMCmd,
                new MandatoryArgument("add0", "Address bit 0"),
                new MandatoryArgument("add1", "Address bit 1"),
                new MandatoryArgument("add2", "Address bit 2"),
                new MandatoryArgument("add3", "Address bit 3")));
            kvmCardCmdLevel.AddCmd(new Cmd("KVMFunction", "Set the KVM address bits based on the function number 0-15", KVMFunctionCmd,
                new MandatoryArgument("function", "The KVM function number 0-15 as found in the mode table at the back of the circuit diagram")));


            kvmCardCmdLevel.AddCmd(new Cmd("Versions", "Show the KVM card firmware current and required versions", CurrAndReqdVersion));
            kvmCardCmdLevel.AddCmd(new Cmd("Update", "Update the KVM card firmware", UpdateFirmwareCmd, new OptionalArgument("filename", "Full file path of file to use")));

            kvmCardCmdLevel.AddCmd(new Cmd("SendProgEmuCmd", "Sends a USB_PROG_EMU_CMD message to the KVM card", SendProgEmuCmdCmd, new MandatoryArgument("VncProgSel", "VncProgSel value")));

            kvmCardCmdLevel.AddCmd(new Cmd("RequestKvmStates", "Shows a bit mask of the connected inputs and the current KvmFunction", KvmCardInformationCmd));

            // A cmd used for testing
            kvmCardCmdLevel.AddCmd(new Cmd("AddDummy", "Add a dummy card - for testing purposes.", AddDummyKvmCard));

            Singleton<Interp>.Instance.AddCmd(kvmCardCmdLevel);
        }

        /// <summary>
        /// A dummy can be added only while no card exists; after that, detection of a physical
        /// device with any serial is refused.
        /// </summary>
        private void AddDummyKvmCard()
        {
            lock (kvmCardLocker)
            {
                if (kvmCard == null)
                {
                    kvmCard = new VirtualKvmCard("Dummy");
                    KvmCardInformationAssignerControl.SendKvmCardInformation();
                }
                else
                {
                    Console.WriteLine($"Cannot add dummy card - a KVM card already exists (with serial {kvmCard.Serial})");
                }
            }
        }

        /// <summary>
        /// Held under kvmCardLocker so the card reference cannot change while Show prints it.
        /// </summary>
        private void ShowCmd()
        {
            lock (kvmCardLocker)
            {
                if (kvmCard == null)
                {
                    Console.WriteLine("No KVM card found.");
                    return;
                }

                Console.WriteLine("KVM card details:");
                kvmCard.Show("  ");
            }
        }

        /// <summary>
        /// Console command to show the connected inputs and the current KVM function
        /// </summary>
        private void KvmCardInformationCmd()
        {
            lock (kvmCardLocker)
            {
                if (kvmCard == null)
                {
                    Console.WriteLine("No KVM card found.");
                    return;
                }

                kvmCard.DeployView();
            }
        }

        /// <summary>
        /// Set the KVM Function
        /// </summary>
        /// <param name="kvmFunction">The new KVM Function</param>
        public void SetKvmFunction(KvmFunctions kvmFunction)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "SetKvmFunction: Got function: {0}", kvmFunction);

            // Any card type is accepted. With no card the call does nothing beyond the trace, and
            // exceptions from EditXmlFile are traced rather than thrown.
            KvmCard card = GetKvmCard();

            if (card != null)
            {
                try
                {
                    card.EditXmlFile(kvmFunction);
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, TraceId, "Failed to set KVM function. {0}", e);
                }
            }
        }

        /// <summary>
        /// Only forwards to the connection control, which caches the value and sends it once that
        /// control is prepared.
        /// </summary>
        public void SetConnectedInputs(NetworkTypes.Enums.KvmDisplayConnections connectedDisplays)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "SetConnectedInputs: Connected displays is {0}", connectedDisplays);

            kvmConnectionAssigner.SetConnectedDisplays(connectedDisplays);
        }

        /// <summary>
        /// Console function to set the GPOs
        /// </summary>
        private void GpoCmd(UserArgumentValues args)
        {
            string num; args.GetValueForArgument("num", out num);
            string state; args.GetValueForArgument("state", out state);

            // Unlike FakeGpiCmd, the arguments arrive as strings and are converted here; state 0
            // gives NotSet and any other number gives Set.
            int gpiNum = Convert.ToInt32(num);
            Gpio.State gpiState = (Convert.ToInt32(state) == 0) ? Gpio.State.NotSet : Gpio.State.Set;

            Gpio gpio = new Gpio(gpiNum, gpiState);

            // The card is read once under the lock and then used outside it.
            KvmCard card = GetKvmCard();

            if (card != null)
            {
                card.KvmCardGpioPort.SetOutputStates(new GpioCollection(gpio));
            }
            else
            {
                Console.WriteLine("No KVM card found.");
            }
        }

        /// <summary>
        /// Console command to fake GPIs
        /// </summary>
        private void FakeGpiCmd(UserArgumentValues args)
        {
            // Any nonzero state is treated as Active. GpioPort's SendInputStates injects input data
            // instead of driving an output.
            int num; args.GetInt32ValueForArgument("num", out num);
            int state; args.GetInt32ValueForArgument("state", out state);

            Gpio.State gpiState = state == 0 ? Gpio.State.NotSet : Gpio.State.Set;

            Gpio gpio = new Gpio(num, gpiState);

            KvmCard card = GetKvmCard();

            if (card != null)
            {
                card.KvmCardGpioPort.SendInputStates(new GpioCollection(gpio));
            }
            else
            {
                Console.WriteLine("No KVM card found.");
            }
        }

        /// <summary>
        /// Console command to request GPI data
        /// </summary>
        private void RGpiCmd()
        {
            KvmCard card = GetKvmCard();

            if (card != null)
            {
                // Accepts a physical or a virtual card alike.
                card.ListEmulator(true);
            }
            else
            {
                Console.WriteLine("No KVM card found.");
            }
        }

        /// <summary>
        /// Console command to set the KVM address pins
        /// </summary>
        private void KVMCmd(UserArgumentValues args)
        {
            bool add0; args.GetBoolValueForArgument("add0", out add0);
            bool add1; args.GetBoolValueForArgument("add1", out add1);
            bool add2; args.GetBoolValueForArgument("add2", out add2);
            bool add3; args.GetBoolValueForArgument("add3", out add3);

            // The flags form the function number with add3 as the most significant bit; for
            // example add0=true, add1=false, add2=true, add3=false gives 1|4 = 5.
            int function =
                (add3 ? 8 : 0) |
                (add2 ? 4 : 0) |
                (add1 ? 2 : 0) |
                (add0 ? 1 : 0);

            SetKvmFunction((KvmFunctions)function);
        }

        /// <summary>
        /// Console Command to set the KVM function.
        /// </summary>
        private void KVMFunctionCmd(UserArgumentValues args)
        {
            byte function;
            args.GetDecimalByteValueForArgument("function", out function);

            // A byte cannot be negative, so only the upper bound needs checking; 15 is the largest
            // value four address bits hold, matching KVMCmd.
            if (function > 15)
            {
                Console.WriteLine("Only values from 0 to 15 are valid");
                return;
            }

            SetKvmFunction((KvmFunctions)function);
        }

        /// <summary>
        /// Console command to show the current and required firmware versions on the KVM card.
        /// </summary>
        private void CurrAndReqdVersion()
        {
            // Both versions are read from the updater built in the constructor.
            Console.WriteLine("KVM Card Current Version: {0}, Required Version {1}", KvmCardFirmwareUpdater.CurrentVersion, KvmCardFirmwareUpdater.RequiredVersion);
        }

        /// <summary>
        /// Console command to update the KVM card firmware
        /// </summary>
        private void UpdateFirmwareCmd(UserArgumentValues args)
        {
            string filename; args.GetValueForArgument("filename", out filename);

            Console.WriteLine("Updating KVM card firmware");

            // Progress reports go to UpdateProgressChanged, which prints each one to the console.
            KvmCardFirmwareUpdater.UpdateFirmware(filename, UpdateProgressChanged);
        }

        private static void UpdateProgressChanged(bool inProgress, string progressInfo, int progressPercent)
        {
            Console.WriteLine("in progress {0}, '{1}' ({2}%)", inProgress, progressInfo, progressPercent);
        }

        /// <summary>
        /// Console Command to send a USB_PROG_EMU_CMD message to the KVM card
        /// </summary>
        private void SendProgEmuCmdCmd(UserArgumentValues args)
        {
            byte vncProgSel;
            args.GetDecimalByteValueForArgument("VncProgSel", out vncProgSel);

            // Only a physical card accepts this command; a virtual card gets the same message as
            // having no card.
            PhysicalKvmCard card = GetKvmCard() as PhysicalKvmCard;

            if (card != null)
                card.EnableDatabase(vncProgSel);
            else
                Console.WriteLine("No physical KVM card found.");
        }
    }
}
