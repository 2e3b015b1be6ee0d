/*
 * Connects DanteAPI.DomainHandler to a DDM and a chosen domain, using the name/address,
 * credentials and domain held in editor objects, and reports the handler's state back through
 * read-only assigner functions. Editor changes, console commands, the reconnect switch and the
 * thread's own disconnect check all go through RequestBeginStateMachine, which snapshots the
 * current values into a BeginRequest on beginQueue. One background thread, started by SortAddin,
 * reads that queue only while Stopped. It then walks the disconnect, set-manual-DDM,
 * initiate-connection and set-current-domain steps. Each step is a Requesting state that waits for
 * its callback on responseQueue and an Awaiting state that polls the handler state. Callbacks only
 * enqueue, and only that thread changes currentState; any failure, timeout or missing value
 * returns it to Stopped through Stop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Domains;

namespace DraneNo
{
    /// <summary>
    /// All state is static, so there is one state machine per process, and the thread and console
    /// commands exist only after SortAddin has run.
    /// </summary>
    internal static class ResourceSitePaneEditor
    {
        static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("DanteDomains", SourceLevels.Information);

        /// <summary>
        /// Read and written by the state machine thread; it starts at Stopped so the first loop
        /// pass looks at beginQueue.
        /// </summary>
        static State currentState = State.Stopped;
        /// <summary>
        /// Environment.TickCount at the last SwitchToState; TimeInState and CheckForTimeout measure
        /// the per-state limit from it.
        /// </summary>
        static int stateEnteredTicks = 0;

        /// <summary>
        /// Begin requests from any caller; they are dequeued only in the Stopped case, so a request
        /// made mid-pass waits until the current pass ends.
        /// </summary>
        static readonly ConcurrentQueue<BeginRequest> beginQueue = new ConcurrentQueue<BeginRequest>();
        /// <summary>
        /// Callback results from DomainHandler requests; WaitForResponse uses only the newest, and
        /// Begin and Stop discard whatever is left.
        /// </summary>
        static readonly ConcurrentQueue<RequestContainer> responseQueue = new ConcurrentQueue<RequestContainer>();

        /// <summary>
        /// Snapshot driving the current pass; the Request* methods read values from it rather than
        /// from the live editors, and Stop sets it to null.
        /// </summary>
        static BeginRequest currentBegin;
        /// <summary>
        /// Set at the end of Begin: true when the snapshot had a DDM address, user name and
        /// password and a selected domain other than the preferred ad hoc name. It enables the
        /// automatic reconnect check in the Stopped case.
        /// </summary>
        static bool shouldBeConnected;
        /// <summary>
        /// Counts automatic DdmDisconnected passes; reset to 0 by reaching Connected, by
        /// ReconnectionRequested while not connected, and by the three settings-change reasons.
        /// </summary>
        static int reconnectionAttempts;

        /// <summary>
        /// Sleep between polls of the handler state and the response queue when nothing has
        /// changed.
        /// </summary>
        const int pollIntervalMs = 1000;
        /// <summary>
        /// Longest time, 10 000 ms, that a Requesting or Awaiting state may last before
        /// CheckForTimeout stops the pass.
        /// </summary>
        const int stateTimeoutMs = 1000 * 10;

        /// <summary>
        /// With 5, automatic reconnection stops after the fifth DdmDisconnected pass; see Begin and
        /// the Stopped case.
        /// </summary>
        const int maxReconnectionAttempts = 5;
        /// <summary>
        /// Port passed with every SetManualDdmRequest and shown through ddmPort.
        /// </summary>
        const int ddmPortNumber = 8443;

        /// <summary>
        /// Holds the DDM name or address; an empty value makes HaveDdmNameOrIpAddress false and
        /// makes RequestSetManualDdm stop the pass instead of sending.
        /// </summary>
        static readonly TreeNodeScopePaneEditor ddmNameOrIpAddress = new TreeNodeScopePaneEditor(
            new FunctionId(
                "DanteDomains.DdmNameOrIpAddress",
                AssignerRegularity.ReadOnly,
                AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
                0),
            string.Empty,
            new[] { "DdmN", "DDM Name/IP Address" });

        /// <summary>
        /// Shows the fixed port as invariant-culture text, so it reads 8443 in every locale.
        /// </summary>
        static readonly ReadonlyStringAssignerFunction ddmPort = new ReadonlyStringAssignerFunction(
            "DanteDomains.DdmPort",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            ddmPortNumber.ToString(CultureInfo.InvariantCulture),
            null);

        /// <summary>
        /// Lamp that UpdateDomainHandlerState colours according to the handler state.
        /// </summary>
        static readonly ReadonlyLedAssignerFunction domainHandlerStateLed = new ReadonlyLedAssignerFunction(
            "DanteDomains.DomainHandlerState",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            LedStatus.StaticOff,
            null,
            LedColourType.Colour1);

        /// <summary>
        /// Text of the handler state, replaced with the enum name by UpdateDomainHandlerState.
        /// </summary>
        static readonly ReadonlyStringAssignerFunction domainHandlerStateDescription = new ReadonlyStringAssignerFunction(
            "DanteDomains.DomainHandlerStateDescription",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            "Disconnected",
            null);

        /// <summary>
        /// User name for InitiateConnectionRequest; changing it resets userPassword in
        /// OnUserNameChanged.
        /// </summary>
        static readonly TreeNodeScopePaneEditor userName = new TreeNodeScopePaneEditor(
            new FunctionId(
                "DanteDomains.UserName",
                AssignerRegularity.ReadOnly,
                AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
                0),
            string.Empty,
            new[] { "UsrN", "User Name" });

        /// <summary>
        /// Password for InitiateConnectionRequest; the print command never writes it out.
        /// </summary>
        static readonly OutlineAttributePaneEditor userPassword = new OutlineAttributePaneEditor(
            new FunctionId(
                "DanteDomains.UserPassword",
                AssignerRegularity.ReadOnly,
                AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
                0),
            string.Empty,
            new[] { "UsrP", "User Password" });

        /// <summary>
        /// Shared empty list, sent whenever no domain data is available.
        /// </summary>
        static readonly List<string> noDomains = new List<string>();
        static readonly ReadonlyStringListAssignerFunction availableDomains = new ReadonlyStringListAssignerFunction(
            "DanteDomains.AvailableDomains",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            new StringListValueEventArgs(noDomains),
            null);

        /// <summary>
        /// Requested domain, starting at the preferred ad hoc name; while it equals that name, the
        /// thread does not reconnect automatically.
        /// </summary>
        static readonly TreeNodeScopePaneEditor selectedDomain = new TreeNodeScopePaneEditor(
            new FunctionId(
                "DanteDomains.SelectedDomain",
                AssignerRegularity.ReadOnly,
                AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
                0),
            AdHocDomainExtensions.PreferredAdHocName,
            new[] { "SelD", "Selected Domain" });

        /// <summary>
        /// Domain reported as current; it falls back to the preferred ad hoc name when not
        /// connected or when a reply carries no name.
        /// </summary>
        static readonly ReadonlyStringAssignerFunction currentDomain = new ReadonlyStringAssignerFunction(
            "DanteDomains.CurrentDomain",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            AdHocDomainExtensions.PreferredAdHocName,
            null);

        /// <summary>
        /// Reconnect switch that calls RequestReconnection; UpdateReconnectionValidity decides
        /// whether it is valid.
        /// </summary>
        static readonly LedEventTriggerSwitchAssignerFunction attemptReconnection = new LedEventTriggerSwitchAssignerFunction(
            "DanteDomains.AttemptReconnection",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            new[] { "Recon", "Reconnect" },
            RequestReconnection,
            LedStatus.VeryFastFlashing,
            LedStatus.StaticOff,
            LedColourType.Colour1);

        /// <summary>
        /// True when address, user name and password are all non-empty; sent by SortAddin and by
        /// the editor handlers.
        /// </summary>
        static readonly ReadonlyBoolAssignerFunction haveAllDetails = new ReadonlyBoolAssignerFunction(
            "DanteDomains.HaveAllDetails",
            AssignerRegularity.ReadOnly,
            AssignerRegularityHelper.Min(AssignerRegularity.ReadOnly),
            0,
            BoolValueEventArgs.False,
            new[] { "All", "Have All Details" });

        /// <summary>
        /// Adds the DanteDomains console level. It is called last in SortAddin, so these commands
        /// exist only after the startup connection wait.
        /// </summary>
        static void RegisterCommands()
        {
            var interpreter = Singleton<Interp>.Instance.FindOrAddLevel(
                "DanteDomains",
                "The DraneNo class that drives the base Dante domains functionality.");

            interpreter.AddCmd(
                new Cmd(
                    "PrintDdmNameOrIpAddress",
                    "Prints the name or IP address set for the DDM.",
                    PrintDdmNameOrIpAddress));

            interpreter.AddCmd(
                new Cmd(
                    "SetDdmNameOrIpAddress",
                    "Sets the name or IP address for the DDM.",
                    SetDdmNameOrIpAddress,
                    new MandatoryArgument("NameOrIpAddress", "The name or IP address for the DDM")));

            interpreter.AddCmd(
                new Cmd(
                    "PrintDdmUserCredentials",
                    "Prints the user credentials for logging into the DDM.",
                    PrintDdmUserCredentials));

            interpreter.AddCmd(
                new Cmd(
                    "SetDdmUserCredentials",
                    "Sets the user credentials for logging into the DDM.",
                    SetDdmUserCredentials,
                    new MandatoryArgument("Name", "The user name"),
                    new MandatoryArgument("Password", "The user password")));

            interpreter.AddCmd(
                new Cmd(
                    "PrintRequestedDomain",
                    "Prints the domain that the user wants to connect to.",
                    PrintRequestedDomain));

            interpreter.AddCmd(
                new Cmd(
                    "SetRequestedDomain",
                    "Sets the domain that the user wants to connect to.",
                    SetRequestedDomain,
                    new MandatoryArgument("Name", "The name of the domain to request")));

            // Builds a space-led list of BeginReason names for the help text, for example "
            // SystemInitialised DdmDisconnected ...".
            var validReasons = string.Empty;
            foreach (var validReason in Enum.GetNames(typeof(BeginReason)))
            {
                validReasons = validReasons + " " + validReason;
            }

            interpreter.AddCmd(
                new Cmd(
                    "BeginStateMachine",
                    "Begins a state machine pass with a given reason.",
                    BeginStateMachine,
                    new MandatoryArgument("BeginReason", "The reason to begin the state machine pass. Reasons are:" + validReasons)));
        }

        private static void PrintDdmNameOrIpAddress()
        {
            Console.WriteLine("DDM Name or IP Address: {0}", ddmNameOrIpAddress.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Console handler that writes through the editor's SetValue rather than queuing a pass
        /// itself.
        /// </summary>
        private static void SetDdmNameOrIpAddress(UserArgumentValues args)
        {
            string nameOrAddress;
            if (!args.GetValueForArgument("NameOrIpAddress", out nameOrAddress))
            {
                Console.WriteLine("A name or IP address must be supplied.");
                return;
            }

            Console.WriteLine("Setting DDM name or IP address to {0}", nameOrAddress);
            ddmNameOrIpAddress.SetValue(new TextValueEventArgs(nameOrAddress));
        }

        private static void PrintDdmUserCredentials()
        {
            Console.WriteLine("DDM user name: {0}, password not accessible", userName.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// The name is written before the password because OnUserNameChanged resets the password;
        /// if that handler runs, writing the password second keeps the supplied value.
        /// </summary>
        private static void SetDdmUserCredentials(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument("Name", out name))
            {
                Console.WriteLine("A user name must be supplied.");
                return;
            }

            string password;
            if (!args.GetValueForArgument("Password", out password))
            {
                Console.WriteLine("A user password must be supplied.");
                return;
            }

            Console.WriteLine("Setting DDM name {0}, password not shown", name);
            userName.SetValue(new TextValueEventArgs(name));
            userPassword.SetValue(new TextValueEventArgs(password));
        }

        private static void PrintRequestedDomain()
        {
            Console.WriteLine("Requested domain: {0}", selectedDomain.CurrentTextValue.TxtValue);
        }

        private static void SetRequestedDomain(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument("Name", out name))
            {
                Console.WriteLine("A name must be supplied.");
                return;
            }

            Console.WriteLine("Setting requested domain to {0}", name);
            selectedDomain.SetValue(new TextValueEventArgs(name));
        }

        /// <summary>
        /// Console handler. Enum.TryParse is case-sensitive here and also accepts numeric text, so
        /// "3" gives UserNameOrPasswordChanged, and a number outside the declared names reaches
        /// Begin's default branch.
        /// </summary>
        private static void BeginStateMachine(UserArgumentValues args)
        {
            string reasonText;
            BeginReason reason;
            if (!args.GetValueForArgument("BeginReason", out reasonText)
                || !Enum.TryParse(reasonText, out reason))
            {
                Console.WriteLine("Unhandled begin reason.");
                Console.WriteLine("Begin reasons are:");
                foreach (var validReason in Enum.GetNames(typeof(BeginReason)))
                {
                    Console.WriteLine(validReason);
                }

                return;
            }

            Console.WriteLine("Beginning state machine with {0}", reason);
            RequestBeginStateMachine(reason);
        }

        /// <summary>
        /// Milliseconds since the last SwitchToState; unchecked int subtraction of TickCount values
        /// stays correct across its wrap while the gap is under int.MaxValue milliseconds.
        /// </summary>
        private static int TimeInState => Environment.TickCount - stateEnteredTicks;

        /// <summary>
        /// These read the live editors; BeginRequest has its own copies that check the queued
        /// snapshot instead.
        /// </summary>
        private static bool HaveDdmNameOrIpAddress()
        {
            return !string.IsNullOrEmpty(ddmNameOrIpAddress.CurrentTextValue.TxtValue);
        }

        private static bool HaveUserCredentials()
        {
            return !string.IsNullOrEmpty(userName.CurrentTextValue.TxtValue)
                && !string.IsNullOrEmpty(userPassword.CurrentTextValue.TxtValue);
        }

        private static bool HaveAllDetails()
        {
            return HaveDdmNameOrIpAddress() && HaveUserCredentials();
        }

        /// <summary>
        /// Each step has a Requesting state, which waits for the request callback, and an Awaiting
        /// state, which polls DomainHandler.State. RequestingSetCurrentDomain has no Awaiting state
        /// and returns straight to Stopped.
        /// </summary>
        enum State
        {
            Stopped,
            RequestingDisconnect,
            AwaitingDisconnect,
            RequestingSetManualDdm,
            AwaitingSetManualDdm,
            RequestingInitiateConnection,
            AwaitingInitiateConnection,
            RequestingSetCurrentDomain
        }

        /// <summary>
        /// Why a pass was queued; Begin chooses the first step from this reason and from whether
        /// the handler is connected.
        /// </summary>
        private enum BeginReason
        {
            SystemInitialised,
            DdmDisconnected,
            DdmNameOrIpAddressChanged,
            UserNameOrPasswordChanged,
            SelectedDomainChanged,
            ReconnectionRequested
        }

        /// <summary>
        /// Startup: subscribes to handler events, starts the state machine thread and hooks the
        /// editors. Then, if all details exist, it queues a SystemInitialised pass and blocks the
        /// caller for up to 20 s before registering console commands.
        /// </summary>
        public static void SortAddin()
        {
            DanteAPI.DomainHandler.StateChanged += (sender, e) => UpdateDomainHandlerState();
            // Called once directly so the lamp, description and reconnect validity match the
            // handler before any event arrives.
            UpdateDomainHandlerState();
            DanteAPI.DomainHandler.DomainDataChanged += (sender, e) => UpdateDomainData();

            // A background thread, so it does not keep the process alive; its loop also ends when
            // LifetimeManagement reports shutdown.
            var stateMachineThread = new Thread(StateMachineThread)
            {
                IsBackground = true,
                Name = "Dante Domains State Machine Thread",
                Priority = ThreadPriority.Normal
            };
            ThreadManager.Add(stateMachineThread);
            stateMachineThread.Start();

            ddmNameOrIpAddress.UnregisterConnection();
            userName.UnregisterConnection();
            userPassword.UnregisterConnection();
            selectedDomain.UnregisterConnection();

            // Handlers are attached after the thread starts; any pass they queue is picked up once
            // the machine is Stopped.
            ddmNameOrIpAddress.optionsSetAndcurrentWindow += OnDdmNameOrIpAddressChanged;
            userName.optionsSetAndcurrentWindow += OnUserNameChanged;
            userPassword.optionsSetAndcurrentWindow += OnUserPasswordChanged;
            selectedDomain.optionsSetAndcurrentWindow += OnSelectedDomainChanged;

            // Example: with address, name and password set, the loop polls every 1000 ms until the
            // handler is Connected and the machine is back at Stopped, or 20 000 ms pass. In
            // either case startup continues, and only the log line differs.
            if (HaveAllDetails())
            {
                haveAllDetails.SendValue(true);
                var startTicks = Environment.TickCount;
                RequestBeginStateMachine(BeginReason.SystemInitialised);
                // Both conditions are needed: Connected alone can occur while the pass is still
                // setting the current domain.
                while ((DanteAPI.DomainHandler.State != DomainHandlerState.Connected || currentState != State.Stopped)
                    && Environment.TickCount - startTicks < 1000 * 20)
                {
                    Thread.Sleep(pollIntervalMs);
                }

                if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                {
                    traceSource.TraceInformation("Connected to DDM in {0} ms.", Environment.TickCount - startTicks);
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to connect to DDM in {0} ms. Session will continue in unmanaged domain.", Environment.TickCount - startTicks);
                }
            }

            RegisterCommands();
        }

        /// <summary>
        /// The selected domain is reset before queuing because RequestBeginStateMachine snapshots
        /// the editors, so the queued pass carries the preferred ad hoc name.
        /// </summary>
        private static void OnDdmNameOrIpAddressChanged(object sender, string value)
        {
            selectedDomain.SetValue(new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName));
            haveAllDetails.SendValue(HaveAllDetails());
            RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged);
        }

        /// <summary>
        /// Resets the password to its initial value and queues nothing; the pass for new
        /// credentials is queued by OnUserPasswordChanged.
        /// </summary>
        private static void OnUserNameChanged(object sender, string value)
        {
            userPassword.SetValue(userPassword.InitValue);
            haveAllDetails.SendValue(HaveAllDetails());
        }

        /// <summary>
        /// Queues a pass even when details are incomplete; RequestSetManualDdm or
        /// RequestInitiateConnection then stops it on an empty value.
        /// </summary>
        private static void OnUserPasswordChanged(object sender, string value)
        {
            haveAllDetails.SendValue(HaveAllDetails());
            RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
        }

        /// <summary>
        /// When connected, Begin only sets the current domain; otherwise it runs the full connect
        /// sequence.
        /// </summary>
        private static void OnSelectedDomainChanged(object sender, string value)
        {
            RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
        }

        /// <summary>
        /// Runs on each StateChanged event. Connecting gives slow flashing in colour 3, Connected
        /// gives very fast flashing in colour 3, and any other state gives very fast flashing in
        /// colour 2.
        /// </summary>
        private static void UpdateDomainHandlerState()
        {
            var handlerState = DanteAPI.DomainHandler.State; // Cache since property could return a different value on subsequent use
            LedValueEventArgs ledValue;
            switch (handlerState)
            {
                case DomainHandlerState.Connecting:
                    ledValue = LedValueEventArgs.Create(
                        LedStatus.SlowFlashing,
                        LedColourType.Colour3,
                        LedColourType.Colour1);
                    break;
                case DomainHandlerState.Connected:
                    ledValue = LedValueEventArgs.Create(
                        LedStatus.VeryFastFlashing,
                        LedColourType.Colour3,
                        LedColourType.Colour1);
                    break;
                default:
                    ledValue = LedValueEventArgs.Create(
                        LedStatus.VeryFastFlashing,
                        LedColourType.Colour2,
                        LedColourType.Colour1);
                    break;
            }

            domainHandlerStateLed.SendToDisplays(ledValue);
            domainHandlerStateDescription.SendValue(handlerState.ToString());

            // Only NotConnected clears the domain list and current domain; other non-connected
            // states keep the last values shown.
            if (handlerState == DomainHandlerState.NotConnected)
            {
                availableDomains.SendValue(noDomains);
                currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }

            // Handler state is part of the reconnect rule, so validity is recomputed on every
            // change.
            UpdateReconnectionValidity();
        }

        private static void UpdateDomainData()
        {
            UpdateAvailableDomains();
            UpdateCurrentDomain();
        }

        /// <summary>
        /// Asynchronous when connected: the list is sent from the callback, and a failed request
        /// leaves the previous list shown.
        /// </summary>
        private static void UpdateAvailableDomains()
        {
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
            {
                DanteAPI.DomainHandler.RequestGetDomainData(
                    new GetDomainDataRequest
                    {
                        Callback = request =>
                        {
                            if (request.WasSuccessful)
                            {
                                // Null domain data gives the shared empty list; names are sorted
                                // with the default string comparer before sending.
                                var domainNames = request.DomainData?
                                    .Select(domainInfo => domainInfo.GetCheckedName())
                                    .ToList()
                                    ?? noDomains;
                                domainNames.Sort();
                                availableDomains.SendValue(domainNames);
                            }
                        }
                    });
            }
            else
            {
                availableDomains.SendValue(noDomains);
            }
        }

        /// <summary>
        /// Same pattern as UpdateAvailableDomains for the single current domain; a successful reply
        /// with null domain info shows the preferred ad hoc name.
        /// </summary>
        private static void UpdateCurrentDomain()
        {
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
            {
                DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(
                    new GetCurrentDomainInfoRequest
                    {
                        Callback = request =>
                        {
                            if (request.WasSuccessful)
                            {
                                var domainName = request.CurrentDomainInfo?.GetCheckedName()
                                    ?? AdHocDomainExtensions.PreferredAdHocName;
                                currentDomain.SendValue(domainName);
                            }
                        }
                    });
            }
            else
            {
                currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }
        }

        private static void RequestReconnection()
        {
            RequestBeginStateMachine(BeginReason.ReconnectionRequested);
        }

        /// <summary>
        /// Copies the four editor values at call time, so later edits do not alter a queued or
        /// running pass.
        /// </summary>
        private static void RequestBeginStateMachine(BeginReason reason)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestBeginStateMachine with {0}", reason);
            beginQueue.Enqueue(new BeginRequest(reason, ddmNameOrIpAddress.CurrentTextValue.TxtValue, userName.CurrentTextValue.TxtValue, userPassword.CurrentTextValue.TxtValue, selectedDomain.CurrentTextValue.TxtValue));
        }

        /// <summary>
        /// The only consumer of both queues. Each loop pass handles one state; it sleeps
        /// pollIntervalMs when nothing changes and loops again at once after a transition, so the
        /// next state runs without delay.
        /// </summary>
        private static void StateMachineThread()
        {
            ThreadManager.Add((string)null);

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    switch (currentState)
                    {
                        case State.Stopped:
                            // While the handler is mid-transition, queued requests are left in the
                            // queue until it settles.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnecting
                                || DanteAPI.DomainHandler.State == DomainHandlerState.Connecting)
                            {
                                Thread.Sleep(pollIntervalMs);
                                break;
                            }

                            BeginRequest beginRequest;
                            // A queued request takes priority over the automatic disconnect check.
                            if (beginQueue.TryDequeue(out beginRequest))
                            {
                                Begin(beginRequest);
                            }
                            else if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                            {
                                // Automatic reconnection runs only when the last pass expected a
                                // connection, the ConMon client is absent or Idle, and fewer than
                                // 5 attempts have been made.
                                if (shouldBeConnected)
                                {
                                    if (!DanteAPI.ConMonClientExists
                                        || DanteAPI.ConMonClient.State == ClientState.Idle)
                                    {
                                        if (reconnectionAttempts < maxReconnectionAttempts)
                                        {
                                            traceSource.TraceEvent(TraceEventType.Error, 0, "DDM is not connected. Requesting reconnection.");
                                            RequestBeginStateMachine(BeginReason.DdmDisconnected);
                                            // Breaks without sleeping, so the next loop pass can
                                            // dequeue the new DdmDisconnected request at once.
                                            break;
                                        }
                                    }
                                }

                                Thread.Sleep(pollIntervalMs);
                            }
                            else
                            {
                                Thread.Sleep(pollIntervalMs);
                            }

                            break;

                        case State.RequestingDisconnect:
                            // Success moves to AwaitingDisconnect; a failed or wrong-type response
                            // stops the pass; no response yet waits up to the timeout.
                            WaitForResponse<DomainHandlerRequest>(State.AwaitingDisconnect);
                            break;

                        case State.AwaitingDisconnect:
                            // Waits for NotConnected before pointing the handler at the DDM.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.NotConnected)
                            {
                                RequestSetManualDdm();
                            }
                            else
                            {
                                CheckForTimeout();
                            }

                            break;

                        case State.RequestingSetManualDdm:
                            WaitForResponse<SetManualDdmRequest>(State.AwaitingSetManualDdm);
                            break;

                        case State.AwaitingSetManualDdm:
                            // After the DDM is set, the handler is expected to remain
                            // NotConnected; the connection itself is started by the next step.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.NotConnected)
                            {
                                RequestInitiateConnection();
                            }
                            else
                            {
                                CheckForTimeout();
                            }

                            break;

                        case State.RequestingInitiateConnection:
                            WaitForResponse<InitiateConnectionRequest>(State.AwaitingInitiateConnection);
                            break;

                        case State.AwaitingInitiateConnection:
                            // Reaching Connected ends the reconnect count and moves on to choosing
                            // the domain.
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                            {
                                reconnectionAttempts = 0; // Success
                                RequestSetCurrentDomain();
                            }
                            else
                            {
                                CheckForTimeout();
                            }

                            break;

                        case State.RequestingSetCurrentDomain:
                            // A successful response ends the pass through Stop.
                            WaitForResponse<SetCurrentDomainRequest>(State.Stopped);
                            break;

                        default:
                            // Not reachable with the states as declared; if reached, it resets to
                            // Stopped and waits one poll.
                            PriroraAssert.Assert(false, string.Format("Unhandled state ({0})", currentState));
                            Stop();
                            Thread.Sleep(pollIntervalMs);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Without a rethrow, the loop continues in the same state, so the current
                    // state runs again on the next pass.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StateMachineThread error {0}", ex);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw; // Unexpected exception, throw
                    }
                }
            }
        }

        /// <summary>
        /// Starts a pass from Stopped. ClearResponses drops callbacks left over from an earlier
        /// pass so they are not read as replies to this one.
        /// </summary>
        private static void Begin(BeginRequest beginRequest)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Beginning with {0}", beginRequest.BeginReason);
            currentBegin = beginRequest;
            ClearResponses();

            switch (currentBegin.BeginReason)
            {
                // Settings changes always reconnect: a connected handler is disconnected first;
                // otherwise the sequence starts at setting the DDM.
                case BeginReason.SystemInitialised:
                case BeginReason.DdmNameOrIpAddressChanged:
                case BeginReason.UserNameOrPasswordChanged:
                    reconnectionAttempts = 0;
                    if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                    {
                        RequestDisconnect();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }

                    break;

                // A manual reconnect does nothing while connected; otherwise it restarts the count
                // and runs a full connect.
                case BeginReason.ReconnectionRequested:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts = 0;
                        RequestSetManualDdm();
                    }

                    break;

                // Worked count: attempts go 1, 2, 3, 4, 5 across automatic passes. At 5 the
                // warning is logged and this is the last automatic try, because the Stopped case
                // requires fewer than 5.
                case BeginReason.DdmDisconnected:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts++;
                        if (reconnectionAttempts == maxReconnectionAttempts)
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, "Maximum reconnection attempts reached. Will not try again if this attempt fails.");
                        }

                        RequestSetManualDdm();
                    }

                    break;
                            
                // When connected, only the domain changes and the connection is kept; otherwise a
                // full connect runs, ending with setting the domain.
                case BeginReason.SelectedDomainChanged:
                    if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                    {
                        RequestSetCurrentDomain();
                    }
                    else
                    {
                        RequestSetManualDdm();
                    }

                    break;

                default:
                    PriroraAssert.Assert(false,
                        string.Format("Unhandled begin reason ({0})", currentBegin.BeginReason));
                    Stop();
                    break;
            }

            // currentBegin is null here when the first step has already called Stop for missing
            // data, which leaves shouldBeConnected false. A selection equal to the preferred ad
            // hoc name, compared ordinally, also turns automatic reconnection off.
            shouldBeConnected = currentBegin != null
                && currentBegin.HaveAllDetails()
                && !currentBegin.SelectedDomainName.Equals(AdHocDomainExtensions.PreferredAdHocName, StringComparison.Ordinal);
            UpdateReconnectionValidity();
        }

        /// <summary>
        /// The switch is valid only when the handler is neither Connected nor Connecting, and
        /// automatic reconnection is either off or exhausted. Example: shouldBeConnected true with
        /// 3 attempts gives Invalid; with 5 attempts it gives Valid.
        /// </summary>
        private static void UpdateReconnectionValidity()
        {
            var valid = (!shouldBeConnected || reconnectionAttempts == maxReconnectionAttempts)
                && DanteAPI.DomainHandler.State != DomainHandlerState.Connected
                && DanteAPI.DomainHandler.State != DomainHandlerState.Connecting;

            attemptReconnection.SetInputValidity(valid ? InputValidity.Valid : InputValidity.Invalid, true);
        }

        /// <summary>
        /// The state is switched before the request is sent, so the timeout clock includes the
        /// request call.
        /// </summary>
        private static void RequestDisconnect()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting disconnect");
            SwitchToState(State.RequestingDisconnect);
            DanteAPI.DomainHandler.RequestDisconnect(
                new DomainHandlerRequest {Callback = DomainHandlerRequestCallback});
        }

        /// <summary>
        /// Callbacks only enqueue; the state machine thread acts on them in WaitForResponse.
        /// </summary>
        private static void DomainHandlerRequestCallback(DomainHandlerRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "DomainHandlerRequestCallback");
            responseQueue.Enqueue(new RequestContainer(request));
        }

        /// <summary>
        /// Uses the snapshot's address; an empty or null address, or a null currentBegin, stops the
        /// pass instead of sending a request.
        /// </summary>
        private static void RequestSetManualDdm()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting set manual DDM");
            var nameOrAddress = currentBegin?.DdmNameOrIpAddress;
            if (!string.IsNullOrEmpty(nameOrAddress))
            {
                SwitchToState(State.RequestingSetManualDdm);
                DanteAPI.DomainHandler.RequestSetManualDdm(
                    new SetManualDdmRequest(nameOrAddress, ddmPortNumber)
                    {
                        Callback = SetManualDdmRequestCallback
                    });
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot set manual DDM without all data. Stopping.", currentState);
                Stop();
            }
        }

        private static void SetManualDdmRequestCallback(SetManualDdmRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetManualDdmRequestCallback");
            responseQueue.Enqueue(new RequestContainer(request));
        }

        /// <summary>
        /// Both name and password from the snapshot must be non-empty; the log shows only whether
        /// each was present.
        /// </summary>
        private static void RequestInitiateConnection()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting initiate connection");
            var name = currentBegin?.UserName;
            var password = currentBegin?.UserPassword;
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(password))
            {
                SwitchToState(State.RequestingInitiateConnection);
                DanteAPI.DomainHandler.RequestInitiateConnection(
                    new InitiateConnectionRequest(name, password)
                    {
                        Callback = InitiateConnectionRequestCallback
                    });
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot initiate connection without all data ({1}, {2}). Stopping.", currentState, !string.IsNullOrEmpty(name), !string.IsNullOrEmpty(password));
                Stop();
            }
        }

        private static void InitiateConnectionRequestCallback(InitiateConnectionRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "InitiateConnectionRequestCallback");
            responseQueue.Enqueue(new RequestContainer(request));
        }

        /// <summary>
        /// A name that IsAdHocDomainName accepts is sent as DanteDomainUuid.AdHoc; any other name
        /// is sent as text.
        /// </summary>
        private static void RequestSetCurrentDomain()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Requesting set current domain");
            var name = currentBegin?.SelectedDomainName;
            if (!string.IsNullOrEmpty(name))
            {
                SwitchToState(State.RequestingSetCurrentDomain);
                if (name.IsAdHocDomainName())
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(
                        new SetCurrentDomainRequest(DanteDomainUuid.AdHoc)
                        {
                            Callback = SetCurrentDomainRequestCallback
                        });
                }
                else
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(
                        new SetCurrentDomainRequest(name)
                        {
                            Callback = SetCurrentDomainRequestCallback
                        });
                }
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "State {0} cannot set current domain without all data. Stopping.", currentState);
                Stop();
            }
        }

        /// <summary>
        /// Besides queuing the response, it updates the current-domain display on success, using
        /// the preferred ad hoc name when the reply has no name.
        /// </summary>
        private static void SetCurrentDomainRequestCallback(SetCurrentDomainRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetCurrentDomainRequestCallback");
            responseQueue.Enqueue(new RequestContainer(request));
            if (request.WasSuccessful)
            {
                if (!string.IsNullOrEmpty(request.DomainName))
                {
                    currentDomain.SendValue(request.DomainName);
                }
                else
                {
                    currentDomain.SendValue(AdHocDomainExtensions.PreferredAdHocName);
                }
            }
        }

        /// <summary>
        /// Drains responseQueue and keeps the last item taken, which is the newest. The Count check
        /// runs first, so the loop stops before a TryDequeue that would fail and reset
        /// requestContainer to null. That newest response must be of type T and successful to
        /// advance.
        /// </summary>
        private static void WaitForResponse<T>(State nextState)
        {
            RequestContainer requestContainer = null;
            do
            {
                // Dequeue all but last request container in queue - we care about latest
            } while (responseQueue.Count > 0 && responseQueue.TryDequeue(out requestContainer));

            if (requestContainer != null)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "WaitForResponse got {0}", requestContainer.Request);
                if (requestContainer.Request is T
                    && requestContainer.Request.WasSuccessful)
                {
                    if (nextState == State.Stopped)
                    {
                        // Don't bother setting to stopped - Stop does that.
                        Stop();
                    }
                    else
                    {
                        SwitchToState(nextState);
                    }
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "State {0} request failed ({1}). Stopping.", currentState, requestContainer.Request);
                    Stop();
                }
            }
            else
            {
                CheckForTimeout();
            }
        }

        /// <summary>
        /// Stops the pass once more than 10 000 ms have passed since the last state switch;
        /// otherwise it sleeps one poll interval. Example: 10 500 ms in AwaitingInitiateConnection
        /// stops the pass.
        /// </summary>
        private static void CheckForTimeout()
        {
            if (TimeInState > stateTimeoutMs)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Timed out in state {0}. Stopping.", currentState);
                Stop();
            }
            else
            {
                Thread.Sleep(pollIntervalMs);
            }
        }

        /// <summary>
        /// Returns the machine to idle. Callbacks arriving after this are dropped again by Begin at
        /// the start of the next pass.
        /// </summary>
        private static void Stop()
        {
            currentBegin = null;
            ClearResponses();
            SwitchToState(State.Stopped);
        }

        /// <summary>
        /// Same drain pattern as WaitForResponse, keeping nothing; IsEmpty is checked before each
        /// TryDequeue.
        /// </summary>
        private static void ClearResponses()
        {
            RequestContainer oldRequest;
            do
            {
                // Dequeue any pending requests as this one is last
            } while (!responseQueue.IsEmpty && responseQueue.TryDequeue(out oldRequest));
        }

        /// <summary>
        /// The only place currentState changes; it also restarts the timeout clock for the new
        /// state.
        /// </summary>
        private static void SwitchToState(State state)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Switching to state {0}", state);
            currentState = state;
            stateEnteredTicks = Environment.TickCount;
        }

        /// <summary>
        /// Immutable snapshot of the editors at queue time; its Have* checks mirror the outer ones
        /// but read these fields.
        /// </summary>
        private class BeginRequest
        {
            readonly BeginReason beginReason;
            readonly string ddmNameOrIpAddress;
            readonly string userName;
            readonly string userPassword;
            readonly string selectedDomainName;

            public BeginRequest(
                BeginReason beginReason,
                string ddmNameOrIpAddress,
                string userName,
                string userPassword,
                string selectedDomainName)
            {
                this.beginReason = beginReason;
                this.ddmNameOrIpAddress = ddmNameOrIpAddress;
                this.userName = userName;
                this.userPassword = userPassword;
                this.selectedDomainName = selectedDomainName;
            }

            public BeginReason BeginReason => beginReason;

            public string DdmNameOrIpAddress => ddmNameOrIpAddress;

            public string UserName => userName;

            public string UserPassword => userPassword;

            public string SelectedDomainName => selectedDomainName;

            public bool HaveDdmNameOrIpAddress() => !string.IsNullOrEmpty(DdmNameOrIpAddress);

            public bool HaveUserCredentials() => !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserPassword);

            public bool HaveAllDetails()
            {
                return HaveDdmNameOrIpAddress() && HaveUserCredentials();
            }
        }

        /// <summary>
        /// Holds any Request subtype so responses of every kind share one queue; WaitForResponse
        /// checks the type.
        /// </summary>
        private class RequestContainer
        {
            readonly Request request;
            public RequestContainer(Request request)
            {
                this.request = request;
            }

            public Request Request => request;
        }
    }
}
