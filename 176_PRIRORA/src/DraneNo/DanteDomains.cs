/*
 * Manages the connection to a DDM and the choice of Dante domain, driven by user settings and
 * console commands. Setting changes, console commands and reconnection events each snapshot the
 * current settings into a BeginRequest and put it on a concurrent queue. A background thread runs
 * a polling state machine that takes one request at a time. That machine sends disconnect,
 * set-manual-DDM, initiate-connection and set-current-domain requests to the domain handler in
 * that order. Each request's callback puts a Response on a second queue, and the machine reads it
 * on its next poll. Domain handler events refresh read-only LED, domain list and current-domain
 * displays, and the availability of the reconnect button.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace DraneNo
{
    /// <summary>
    /// All state is static, so there is one state machine per process, and it starts when
    /// OpenSolution is called.
    /// </summary>
    internal static class DanteDomains
    {
        #region Local Classes

        /// <summary>
        /// Immutable copy of the DDM address, credentials and selected domain taken when a pass is
        /// requested. A pass uses these values even if the settings change while it is running.
        /// </summary>
        private class BeginRequest
        {
            private readonly BeginReason beginReason;
            private readonly string ddmNameOrIpAddress;
            private readonly string userName;
            private readonly string userPassword;
            private readonly string selectedDomainName;

            public BeginRequest(BeginReason beginReason,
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

            public BeginReason BeginReason
            {
                get { return beginReason; }
            }

            public string DdmNameOrIpAddress
            {
                get { return ddmNameOrIpAddress; }
            }

            public string UserName
            {
                get { return userName; }
            }

            public string UserPassword
            {
                get { return userPassword; }
            }

            public string SelectedDomainName
            {
                get { return selectedDomainName; }
            }

            /// <summary>
            /// Null and empty strings both count as missing, so a setting cleared to string.Empty
            /// disables the pass that depends on it.
            /// </summary>
            public bool HaveDdmDetails() { return !string.IsNullOrEmpty(DdmNameOrIpAddress); }
            public bool HaveUserDetails() { return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(UserPassword); }

            /// <summary>
            /// Checks only the DDM address and credentials; a missing selected domain is caught
            /// later by RequestSetCurrentDomain.
            /// </summary>
            public bool HaveAllDetails() { return HaveDdmDetails() && HaveUserDetails(); }
        }

        /// <summary>
        /// Carries a finished domain handler request from its callback to the state machine thread
        /// through the responses queue.
        /// </summary>
        private class Response
        {
            private readonly Request request;

            public Response(Request request)
            {
                this.request = request;
            }

            public Request Request
            {
                get { return request; }
            }
        }

        /// <summary>
        /// Why a pass was started; BeginPass uses it to pick the first step and to decide whether
        /// to reset or count reconnection attempts.
        /// </summary>
        private enum BeginReason
        {
            SystemInitialised = 0,
            DdmDisconnected = 1,
            DdmNameOrIpAddressChanged = 2,
            UserNameOrPasswordChanged = 3,
            SelectedDomainChanged = 4,
            ReconnectionRequested = 5
        }

        /// <summary>
        /// Each Requesting state means a request has been sent and the machine is waiting for its
        /// callback. Each Awaiting state means the callback succeeded and the machine is polling
        /// the handler's own state before the next step.
        /// </summary>
        private enum State
        {
            Stopped = 0,
            RequestingDisconnect = 1,
            AwaitingDisconnect = 2,
            RequestingSetManualDdm = 3,
            AwaitingSetManualDdm = 4,
            RequestingInitiateConnection = 5,
            AwaitingInitiateConnection = 6,
            RequestingSetCurrentDomain = 7
        }
        #endregion

        #region Constants

        /// <summary>
        /// Poll interval in milliseconds; every idle or waiting branch of the state machine sleeps
        /// this long.
        /// </summary>
        private const int sleepTime = 1000;
        /// <summary>
        /// Automatic DdmDisconnected passes stop once this many have been counted since the last
        /// reset. After that only a user reconnection or a settings change tries again.
        /// </summary>
        private const int maxReconnectionAttempts = 5;
        /// <summary>
        /// Longest time in milliseconds the machine may stay in one state. With 1000 ms sleeps that
        /// allows about ten polls before Stop.
        /// </summary>
        private const int stateTimeout = 10000;
        /// <summary>
        /// Fixed port sent with every set-manual-DDM request and shown read-only through
        /// ddmPortFunction.
        /// </summary>
        private const int ddmPort = 8443;

        /// <summary>
        /// OpenSolution waits at most this many milliseconds for the first connection before it
        /// carries on.
        /// </summary>
        private const int initialConnectionTimeout = 15000;

        private const AssignerRegularity domainsRegularity = (AssignerRegularity)5;

        #endregion

        #region Fields

        /// <summary>
        /// Trace output for this class; Verbose events are logged only if the source level is
        /// raised above Information.
        /// </summary>
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("DanteDomains", SourceLevels.Information);

        /// <summary>
        /// The request the current pass is working from. Stop sets it to null, and the Request*
        /// helpers then treat all details as missing.
        /// </summary>
        private static BeginRequest activeRequest;
        /// <summary>
        /// Written only by SwitchState; the state machine thread reads it and OpenSolution polls
        /// it.
        /// </summary>
        private static State state = State.Stopped;
        /// <summary>
        /// Environment.TickCount value recorded by the last SwitchState, used by TimeInState.
        /// </summary>
        private static int stateEnteredTime = 0;
        /// <summary>
        /// Set at the end of each BeginPass. It is true only when the request had all details and
        /// named a domain other than the preferred ad hoc one. It allows automatic reconnection and
        /// hides the reconnect button.
        /// </summary>
        private static bool reconnectionWanted;
        /// <summary>
        /// Counts DdmDisconnected passes. It is reset by user-driven passes and by a successful
        /// connection.
        /// </summary>
        private static int reconnectionAttempts;

        /// <summary>
        /// Filled by any thread through RequestBeginStateMachine; drained one item at a time by the
        /// state machine only while it is Stopped.
        /// </summary>
        private static readonly ConcurrentQueue<BeginRequest> beginRequests =
            new ConcurrentQueue<BeginRequest>();

        /// <summary>
        /// Filled by request callbacks; drained by WaitForResponse and ClearResponses on the state
        /// machine thread.
        /// </summary>
        private static readonly ConcurrentQueue<Response> responses =
            new ConcurrentQueue<Response>();

        /// <summary>
        /// Persisted DDM name or address; its change handler resets the selected domain and starts
        /// a new pass.
        /// </summary>
        private static readonly UserTextSetting ddmNameOrIpAddressFunction =
            new UserTextSetting(
                new FunctionId("DanteDomains.DdmNameOrIpAddress",
                               domainsRegularity,
                               AssignerRegularityHelper.Min(domainsRegularity),
                               0),
                string.Empty,
                new[] { "DdmN", "DDM Name/IP Address" });

        private static readonly ReadonlyStringAssignerFunction ddmPortFunction =
            new ReadonlyStringAssignerFunction(
                "DanteDomains.DdmPort",
                domainsRegularity,
                AssignerRegularityHelper.Min(domainsRegularity),
                0,
                ddmPort.ToString(),
                null);

        /// <summary>
        /// LED showing the domain handler state; UpdateDomainHandlerState sets its colour and
        /// flashing.
        /// </summary>
        private static readonly ReadonlyLedAssignerFunction domainHandlerStateFunction =
            new ReadonlyLedAssignerFunction(
                "DanteDomains.DomainHandlerState",
                domainsRegularity,
                AssignerRegularityHelper.Min(domainsRegularity),
                0,
                LedStatus.Off,
                null,
                LedColourType.Off);

        /// <summary>
        /// Text form of the domain handler state, from the state enum's ToString.
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction domainHandlerStateDescriptionFunction =
            new ReadonlyStringAssignerFunction("DanteDomains.DomainHandlerStateDescription",
                                               domainsRegularity,
                                               AssignerRegularityHelper.Min(domainsRegularity),
                                               0,
                                               "Disconnected",
                                               null);

        private static readonly UserTextSetting userNameFunction =
            new UserTextSetting(
                new FunctionId("DanteDomains.UserName",
                               domainsRegularity,
                               AssignerRegularityHelper.Min(domainsRegularity),
                               0),
                string.Empty,
                new[] { "UsrN", "User Name" });

        /// <summary>
        /// Password setting stored through the encrypted setting type; it is printed nowhere in
        /// this class.
        /// </summary>
        private static readonly UserEncryptedTextSetting userPasswordFunction =
            new UserEncryptedTextSetting(
                new FunctionId("DanteDomains.UserPassword",
                               domainsRegularity,
                               AssignerRegularityHelper.Min(domainsRegularity),
                               0),
                string.Empty,
                new[] { "UsrP", "User Password" });

        /// <summary>
        /// Shared empty list sent whenever no domains can be shown.
        /// </summary>
        private static readonly List<string> emptyDomainList = new List<string>();
        /// <summary>
        /// Read-only list of domain names from the DDM, sorted by UpdateAvailableDomains; empty
        /// while not connected.
        /// </summary>
        private static readonly ReadonlyStringListAssignerFunction availableDomainsFunction =
            new ReadonlyStringListAssignerFunction("DanteDomains.AvailableDomains",
                                                   domainsRegularity,
                                                   AssignerRegularityHelper.Min(domainsRegularity),
                                                   0,
                                                   new StringListValueEventArgs(emptyDomainList),
                                                   null);

        /// <summary>
        /// Domain the user wants; defaults to the preferred ad hoc name. Choosing it turns off
        /// automatic reconnection in BeginPass.
        /// </summary>
        private static readonly UserTextSetting selectedDomainFunction =
            new UserTextSetting(
                new FunctionId("DanteDomains.SelectedDomain",
                               domainsRegularity,
                               AssignerRegularityHelper.Min(domainsRegularity),
                               0),
                AdHocDomainExtensions.PreferredAdHocName,
                new[] { "SelD", "Selected Domain" });

        /// <summary>
        /// Domain actually in use, as last reported by the handler or by a set-current-domain
        /// callback.
        /// </summary>
        private static readonly ReadonlyStringAssignerFunction currentDomainFunction =
            new ReadonlyStringAssignerFunction("DanteDomains.CurrentDomain",
                                               domainsRegularity,
                                               AssignerRegularityHelper.Min(domainsRegularity),
                                               0,
                                               AdHocDomainExtensions.PreferredAdHocName,
                                               null);

        /// <summary>
        /// Reconnect button. OnAttemptReconnection runs when it is triggered, and
        /// UpdateReconnectButton marks its input valid or invalid.
        /// </summary>
        private static readonly LedEventTriggerSwitchAssignerFunction attemptReconnectionFunction =
            new LedEventTriggerSwitchAssignerFunction("DanteDomains.AttemptReconnection",
                                                      domainsRegularity,
                                                      AssignerRegularityHelper.Min(domainsRegularity),
                                                      0,
                                                      new[] { "Recon", "Reconnect" },
                                                      OnAttemptReconnection,
                                                      LedStatus.On,
                                                      LedStatus.Off,
                                                      LedColourType.Off);

        /// <summary>
        /// Shows whether the DDM address, user name and password are all non-empty; updated after
        /// each change to these settings.
        /// </summary>
        private static readonly ReadonlyBoolAssignerFunction haveAllDetailsFunction =
            new ReadonlyBoolAssignerFunction("DanteDomains.HaveAllDetails",
                                             domainsRegularity,
                                             AssignerRegularityHelper.Min(domainsRegularity),
                                             0,
                                             BoolValueEventArgs.False,
                                             new[] { "All", "Have All Details" });

        #endregion

        #region Event Handlers

        /// <summary>
        /// Startup entry point. It hooks handler events, starts the state machine thread and
        /// attaches the setting handlers. If all details are present, it blocks until the first
        /// pass finishes or initialConnectionTimeout expires, then registers the console commands.
        /// </summary>
        public static void OpenSolution()
        {
            // Called once here as well so the displays match the handler state before any event
            // has fired.
            DanteAPI.DomainHandler.StateChanged += (o, e) => UpdateDomainHandlerState();
            UpdateDomainHandlerState();

            DanteAPI.DomainHandler.DomainDataChanged += (o, e) => UpdateDomainData();

            // A background thread, so it does not keep the process alive on exit.
            Thread stateMachineThread = new Thread(StateMachineThread)
                                        { IsBackground = true,
                                          Name = "Dante Domains State Machine Thread",
                                          Priority = ThreadPriority.Normal };

            ThreadManager.Add(stateMachineThread);
            stateMachineThread.Start();

            ddmNameOrIpAddressFunction.SaveStub();
            userNameFunction.SaveStub();
            userPasswordFunction.SaveStub();
            selectedDomainFunction.SaveStub();

            // Handlers are attached after the stubs are saved and before the startup pass is
            // queued.
            ddmNameOrIpAddressFunction.queryEnabledAndgeneratorID += OnDdmNameOrIpAddressChanged;
            userNameFunction.queryEnabledAndgeneratorID += OnUserNameChanged;
            userPasswordFunction.PropertyChanged += OnUserPasswordChanged;
            selectedDomainFunction.queryEnabledAndgeneratorID += OnSelectedDomainChanged;

            if (HaveAllDetails())
            {
                haveAllDetailsFunction.SendValue(true);

                // Start of the startup wait; TickCount differences give elapsed milliseconds for
                // both the loop and the log lines.
                int startNow = Environment.TickCount;

                RequestBeginStateMachine(BeginReason.SystemInitialised);

                // Waits until the handler is Connected and the machine is back in Stopped.
                // Example: a pass that connects at 4000 ms and ends its set-current-domain step at
                // 5000 ms ends the loop at about 5000 ms. A failing pass stays in the loop until
                // 15000 ms.
                while ((DanteAPI.DomainHandler.State != DomainHandlerState.Connected
                        || state != State.Stopped)
                       && Environment.TickCount - startNow < initialConnectionTimeout)
                {
                    Sleep();
                }

                // Only the handler state is tested, so a connection made on time counts as success
                // even if setting the domain failed.
                if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
                {
                    traceSource.TraceInformation("Connected to DDM in {0} ms.", Environment.TickCount - startNow);
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error,
                                      0,
                                      "Unable to connect to DDM in {0} ms. Continuing in unmanaged domain.",
                                      Environment.TickCount - startNow);
                }
            }

            // Commands are added after the startup wait, so they are not available during it.
            AddCommands();
        }

        /// <summary>
        /// A new DDM is assumed not to have the old domain, so the selection goes back to the ad
        /// hoc name before the request snapshot is taken. That pass therefore runs with
        /// reconnectionWanted false.
        /// </summary>
        private static void OnDdmNameOrIpAddressChanged(object sender, string value)
        {
            selectedDomainFunction.SetValue(new TextValueEventArgs(AdHocDomainExtensions.PreferredAdHocName));

            haveAllDetailsFunction.SendValue(HaveAllDetails());
            RequestBeginStateMachine(BeginReason.DdmNameOrIpAddressChanged);
        }

        /// <summary>
        /// No pass is queued here. Clearing the password makes HaveAllDetails false until a
        /// password is entered, and that change starts the pass.
        /// </summary>
        private static void OnUserNameChanged(object sender, string value)
        {
            // Clear user password
            userPasswordFunction.SetValue(userPasswordFunction.InitValue);
            haveAllDetailsFunction.SendValue(HaveAllDetails());
        }

        /// <summary>
        /// Hooked to PropertyChanged rather than the event the other settings use. Every password
        /// change queues a pass, including the clear done by OnUserNameChanged; that pass stops
        /// early for lack of a password.
        /// </summary>
        private static void OnUserPasswordChanged(object sender, string value)
        {
            haveAllDetailsFunction.SendValue(HaveAllDetails());
            RequestBeginStateMachine(BeginReason.UserNameOrPasswordChanged);
        }

        /// <summary>
        /// The pass either just switches domain, if connected, or runs a full connect that ends by
        /// setting this domain.
        /// </summary>
        private static void OnSelectedDomainChanged(object sender, string value)
        {
            RequestBeginStateMachine(BeginReason.SelectedDomainChanged);
        }

        #endregion

        #region Misc Functions

        /// <summary>
        /// Maps the handler state to the LED: Connecting flashes amber, Connected is steady amber,
        /// and every other state is steady red. Runs on whatever thread raises StateChanged, and
        /// also once from OpenSolution.
        /// </summary>
        private static void UpdateDomainHandlerState()
        {
            DomainHandlerState handlerState = DanteAPI.DomainHandler.State;

            LedValueEventArgs ledState;
            switch (handlerState)
            {
                case DomainHandlerState.Connecting:
                    ledState = LedValueEventArgs.Create(LedStatus.Flashing, LedColourType.Amber, LedColourType.Off);
                    break;

                case DomainHandlerState.Connected:
                    ledState = LedValueEventArgs.Create(LedStatus.On, LedColourType.Amber, LedColourType.Off);
                    break;

                default:
                    ledState = LedValueEventArgs.Create(LedStatus.On, LedColourType.Red, LedColourType.Off);
                    break;
            }

            domainHandlerStateFunction.SendToDisplays(ledState);

            domainHandlerStateDescriptionFunction.SendValue(handlerState.ToString());

            // On disconnect the domain list and current domain are reset here, without asking the
            // handler.
            if (handlerState == DomainHandlerState.Disconnected)
            {
                availableDomainsFunction.SendValue(emptyDomainList);

                currentDomainFunction.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }

            // The button depends on the handler state, so it is recomputed on every state change
            // as well as after each pass.
            UpdateReconnectButton();
        }

        /// <summary>
        /// Runs on DomainDataChanged; both lookups are asynchronous and only update their display
        /// when the callback succeeds.
        /// </summary>
        private static void UpdateDomainData()
        {
            UpdateAvailableDomains();
            UpdateCurrentDomain();
        }

        /// <summary>
        /// When connected, asks the handler for all domains and shows their checked names in
        /// ordinal-independent Sort order. A failed request leaves the previous list on display.
        /// </summary>
        private static void UpdateAvailableDomains()
        {
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
            {
                DanteAPI.DomainHandler.RequestGetDomainData(
                    new GetDomainDataRequest
                        { Callback = request =>
                                     {
                                         if (request.WasSuccessful)
                                         {
                                             // A null DomainData gives the shared empty list
                                             // instead of throwing.
                                             List<string> contents =
                                                 request.DomainData?.Select(o => o.GetCheckedName())
                                                                  .ToList() ??
                                                 emptyDomainList;

                                             contents.Sort();

                                             availableDomainsFunction.SendValue(contents);
                                         }
                                     }
                        });
            }
            else
            {
                // Not connected: shows no domains without sending a request.
                availableDomainsFunction.SendValue(emptyDomainList);
            }
        }

        /// <summary>
        /// When connected, asks for the current domain's name, falling back to the preferred ad hoc
        /// name when the info is null. A failed request leaves the previous name shown.
        /// </summary>
        private static void UpdateCurrentDomain()
        {
            if (DanteAPI.DomainHandler.State == DomainHandlerState.Connected)
            {
                DanteAPI.DomainHandler.RequestGetCurrentDomainInfo(
                    new GetCurrentDomainInfoRequest
                    { Callback = request =>
                                 {
                                     if (request.WasSuccessful)
                                     {
                                         string currentDomainName =
                                             request.CurrentDomainInfo?.GetCheckedName() ??
                                             AdHocDomainExtensions.PreferredAdHocName;

                                         currentDomainFunction.SendValue(currentDomainName);
                                     }
                                 }
                    });
            }
            else
            {
                // Not connected: the handler can only be in the ad hoc domain, so its preferred
                // name is shown.
                currentDomainFunction.SendValue(AdHocDomainExtensions.PreferredAdHocName);
            }
        }

        /// <summary>
        /// Runs when the reconnect button is triggered; queues a ReconnectionRequested pass with
        /// the current settings.
        /// </summary>
        private static void OnAttemptReconnection()
        {
            RequestBeginStateMachine(BeginReason.ReconnectionRequested);
        }

        #endregion

        #region State Machine Functions

        /// <summary>
        /// Safe to call from any thread: it only enqueues, and the state machine picks the request
        /// up when it is next Stopped. Settings are read now, so later edits do not change this
        /// request.
        /// </summary>
        private static void RequestBeginStateMachine(BeginReason beginReason)
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "RequestBeginStateMachine with {0}",
                              beginReason);

            beginRequests.Enqueue(new BeginRequest(
                                           beginReason,
                                           ddmNameOrIpAddressFunction.CurrentTextValue.TxtValue,
                                           userNameFunction.CurrentTextValue.TxtValue,
                                           userPasswordFunction.CurrentTextValue.TxtValue,
                                           selectedDomainFunction.CurrentTextValue.TxtValue));
        }

        /// <summary>
        /// Main loop of the state machine thread. Each iteration does one step for the current
        /// state, and most branches sleep for sleepTime. It runs until application shutdown, and an
        /// exception ends the thread only when ProcessUtil says unhandled exceptions terminate the
        /// process.
        /// </summary>
        private static void StateMachineThread()
        {
            ThreadManager.Add((string)null);

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                try
                {
                    switch (state)
                    {
                        // Idle. New passes start only when the handler is neither NotSet nor
                        // Connecting, so requests queued during those states wait.
                        case State.Stopped:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.NotSet ||
                                DanteAPI.DomainHandler.State == DomainHandlerState.Connecting)
                            {
                                Sleep();
                            }
                            else
                            {
                                BeginRequest request;

                                // Queued requests come first; automatic reconnection is considered
                                // only when the queue is empty.
                                if (beginRequests.TryDequeue(out request))
                                {
                                    BeginPass(request);
                                }
                                else if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                                {
                                    // Auto-reconnect only when the last pass wanted a domain, no
                                    // ConMon client is connected or present, and fewer than five
                                    // attempts have been counted. The request is queued and
                                    // started on the next iteration.
                                    if (reconnectionWanted &&
                                        (!DanteAPI.ConMonClientExists ||
                                         DanteAPI.ConMonClient.State == ClientState.NoConnection) &&
                                        reconnectionAttempts < maxReconnectionAttempts)
                                    {
                                        traceSource.TraceEvent(TraceEventType.Error,
                                                          0,
                                                          "DDM is not connected. Requesting reconnection.");
                                        RequestBeginStateMachine(BeginReason.DdmDisconnected);
                                    }
                                    else
                                    {
                                        Sleep();
                                    }
                                }
                                else
                                {
                                    Sleep();
                                }
                            }

                            break;

                        // The disconnect callback must be a DomainHandlerRequest that succeeded;
                        // then the machine waits for the handler to report Disconnected.
                        case State.RequestingDisconnect:
                            WaitForResponse<DomainHandlerRequest>(State.AwaitingDisconnect);
                            break;

                        // Only a Disconnected handler moves on; anything else counts toward the
                        // ten-second timeout.
                        case State.AwaitingDisconnect:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnected)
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

                        // After the DDM is set, the handler must still be Disconnected before the
                        // login is sent.
                        case State.AwaitingSetManualDdm:
                            if (DanteAPI.DomainHandler.State == DomainHandlerState.Disconnected)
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

                        // Connecting keeps polling without a timeout check, so this state lasts as
                        // long as the handler stays Connecting.
                        case State.AwaitingInitiateConnection:
                        {
                            switch (DanteAPI.DomainHandler.State)
                            {
                                case DomainHandlerState.Connected:
                                    // A successful connection resets the DdmDisconnected count, so
                                    // later drops get five fresh attempts.
                                    reconnectionAttempts = 0;
                                    RequestSetCurrentDomain();
                                    break;

                                case DomainHandlerState.Connecting:
                                    Sleep();
                                    break;

                                // Any state other than Connected or Connecting, such as a refused
                                // login, ends the pass.
                                default:
                                    traceSource.TraceEvent(TraceEventType.Error,
                                                      0,
                                                      "Unexpected domain handler state {0} in state {1}. Stopping.",
                                                      DanteAPI.DomainHandler.State, state);
                                    Stop();
                                    break;
                            }
                            break;
                        }

                        // The last step; a successful response returns the machine to Stopped
                        // through Stop, which also clears activeRequest.
                        case State.RequestingSetCurrentDomain:
                            WaitForResponse<SetCurrentDomainRequest>(State.Stopped);
                            break;

                        // No state is left unhandled here; this branch only recovers from a
                        // corrupted value by returning to Stopped.
                        default:
                            Debug.Fail(string.Format("Unhandled state {0}", state));

                            Stop();
                            Sleep();
                            break;
                    }
                }
                catch (Exception e)
                {
                    // The loop continues in the same state after logging, so a step that keeps
                    // throwing is retried every iteration until its state changes.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "StateMachineThread error {0}", e);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Starts one pass from Stopped. Stale responses are cleared before the first request is
        /// sent. The first step depends on the reason and the handler state. Two cases send no
        /// request and leave the machine Stopped: a reconnection request while already connected,
        /// and a DdmDisconnected request while connected.
        /// </summary>
        private static void BeginPass(BeginRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Information,
                              0,
                              "Beginning with {0}",
                              request.BeginReason);

            // Stored before any Request* helper runs, because they read their details from
            // activeRequest.
            activeRequest = request;
            ClearResponses();

            switch (activeRequest.BeginReason)
            {
                // User-driven changes reset the attempt count. They always reconnect,
                // disconnecting first if already connected, so the new settings are applied.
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

                // A user reconnection resets the count only when not connected; when connected
                // this pass does nothing.
                case BeginReason.ReconnectionRequested:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts = 0;
                        RequestSetManualDdm();
                    }

                    break;

                // Example: attempts 0 to 4 become 1 to 5. At 5 the warning is logged, and the
                // Stopped branch will not queue another because 5 < 5 is false.
                case BeginReason.DdmDisconnected:
                    if (DanteAPI.DomainHandler.State != DomainHandlerState.Connected)
                    {
                        reconnectionAttempts++;

                        if (reconnectionAttempts == maxReconnectionAttempts)
                        {
                            traceSource.TraceEvent(TraceEventType.Warning,
                                              0,
                                              "Maximum reconnection attempts reached. Will not try again if this attempt fails.");
                        }

                        RequestSetManualDdm();
                    }

                    break;

                // A domain change needs no reconnect when connected; otherwise it runs the full
                // connect sequence, which ends by setting this domain.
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
                    PriroraAssert.Assert(false, $"Unhandled begin reason ({activeRequest.BeginReason})");
                    Stop();
                    break;
            }

            // activeRequest may already be null if a Request* helper stopped the pass for missing
            // details; the null check keeps this from throwing and makes the result false. The
            // comparison with the ad hoc name is exact and case-sensitive.
            reconnectionWanted = activeRequest != null &&  activeRequest.HaveAllDetails() && !activeRequest.SelectedDomainName.Equals(AdHocDomainExtensions.PreferredAdHocName, StringComparison.Ordinal);

            UpdateReconnectButton();
        }

        /// <summary>
        /// The button is offered only when the handler is neither connected nor connecting. It also
        /// needs automatic reconnection to be off, or the five attempts to be used up.
        /// </summary>
        private static void UpdateReconnectButton()
        {
            // Example: reconnectionWanted true with 3 attempts gives false. With 5 attempts and a
            // Disconnected handler it gives true.
            bool showButton = (!reconnectionWanted || reconnectionAttempts == maxReconnectionAttempts) &&
                              DanteAPI.DomainHandler.State != DomainHandlerState.Connected &&
                              DanteAPI.DomainHandler.State != DomainHandlerState.Connecting;
            attemptReconnectionFunction.SetInputValidity(showButton
                                         ? InputValidity.InputValid
                                         : InputValidity.InputInvalid,
                                     true);
        }

        private static void RequestDisconnect()
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "Requesting disconnect");

            // The state is set before the request goes out, so the timeout clock covers the whole
            // wait for the callback.
            SwitchState(State.RequestingDisconnect);

            DanteAPI.DomainHandler.RequestDisconnect(new DomainHandlerRequest
                                               { Callback = DomainHandlerRequestCallback });
        }

        /// <summary>
        /// Callbacks only enqueue; all state changes happen on the state machine thread.
        /// </summary>
        private static void DomainHandlerRequestCallback(DomainHandlerRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "DomainHandlerRequestCallback");

            responses.Enqueue(new Response(request));
        }

        /// <summary>
        /// Needs a non-empty DDM address in activeRequest; without one the pass stops at once
        /// rather than sending an empty address.
        /// </summary>
        private static void RequestSetManualDdm()
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "Requesting set manual DDM");

            string ddmNameOrIpAddress = activeRequest?.DdmNameOrIpAddress;

            if (!string.IsNullOrEmpty(ddmNameOrIpAddress))
            {
                SwitchState(State.RequestingSetManualDdm);

                DanteAPI.DomainHandler.RequestSetManualDdm(
                    new SetManualDdmRequest(ddmNameOrIpAddress, ddmPort)
                        { Callback = SetManualDdmRequestCallback });
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose,
                                  0,
                                  "State {0} cannot set manual DDM without all data. Stopping.", state);

                Stop();
            }
        }

        /// <summary>
        /// Enqueues the response for the RequestingSetManualDdm state to check by type and success.
        /// </summary>
        private static void SetManualDdmRequestCallback(SetManualDdmRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "SetManualDdmRequestCallback");

            responses.Enqueue(new Response(request));
        }

        /// <summary>
        /// Sends the login from activeRequest. If the user name or password is empty, it logs which
        /// one is missing and stops.
        /// </summary>
        private static void RequestInitiateConnection()
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "Requesting initiate connection");

            string userName = activeRequest?.UserName;
            string userPassword = activeRequest?.UserPassword;

            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(userPassword))
            {
                SwitchState(State.RequestingInitiateConnection);

                DanteAPI.DomainHandler.RequestInitiateConnection(new InitiateConnectionRequest(userName, userPassword)
                    { Callback = InitiateConnectionRequestCallback });
            }
            else
            {
                // The two booleans show which of name and password was present, without logging
                // the values.
                traceSource.TraceEvent(TraceEventType.Verbose,
                                  0,
                                  "State {0} cannot initiate connection without all data ({1}, {2}). Stopping.",
                                  state,
                                  !string.IsNullOrEmpty(userName),
                                  !string.IsNullOrEmpty(userPassword));

                Stop();
            }
        }

        /// <summary>
        /// Enqueues the response for the RequestingInitiateConnection state to check by type and
        /// success.
        /// </summary>
        private static void InitiateConnectionRequestCallback(InitiateConnectionRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "InitiateConnectionRequestCallback");

            responses.Enqueue(new Response(request));
        }

        /// <summary>
        /// Sends the selected domain from activeRequest; an empty name stops the pass.
        /// </summary>
        private static void RequestSetCurrentDomain()
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "Requesting set current domain");

            string selectedDomainName = activeRequest?.SelectedDomainName;

            if (!string.IsNullOrEmpty(selectedDomainName))
            {
                SwitchState(State.RequestingSetCurrentDomain);

                // Any name recognised as ad hoc is sent as the ad hoc domain id rather than by
                // name.
                if (selectedDomainName.IsAdHocDomainName())
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(
                        new SetCurrentDomainRequest(DanteDomainUuid.AdHoc) { Callback = SetCurrentDomainRequestCallback});
                }
                else
                {
                    DanteAPI.DomainHandler.RequestSetCurrentDomain(new SetCurrentDomainRequest(selectedDomainName)
                                                               { Callback = SetCurrentDomainRequestCallback});
                }
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Verbose,
                                  0,
                                  "State {0} cannot set current domain without all data. Stopping.", state);

                Stop();
            }
        }

        /// <summary>
        /// Enqueues the response for the state machine, then updates the current-domain display
        /// straight away on success. An empty returned name is shown as the preferred ad hoc name.
        /// </summary>
        private static void SetCurrentDomainRequestCallback(SetCurrentDomainRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "SetCurrentDomainRequestCallback");

            responses.Enqueue(new Response(request));

            if (request.WasSuccessful)
            {
                if (!string.IsNullOrEmpty(request.DomainName))
                {
                    currentDomainFunction.SendValue(request.DomainName);
                }
                else
                {
                    currentDomainFunction.SendValue(AdHocDomainExtensions.PreferredAdHocName);
                }
            }
        }

        /// <summary>
        /// Drains every queued response and judges only the last one dequeued. It must be of type T
        /// and successful to advance to nextState, and a nextState of Stopped goes through Stop.
        /// Any other response ends the pass. An empty queue only checks the timeout.
        /// </summary>
        private static void WaitForResponse<T>(State nextState)
        {
            Response response = null;

            // Empty the queue to guard against stale responses
            do
            {}
            while (responses.Count > 0 && responses.TryDequeue(out response));

            if (response != null)
            {
                traceSource.TraceEvent(TraceEventType.Verbose,
                                  0,
                                  "WaitForResponse got {0}", response.Request);

                // Type and success are both required; for example, a successful
                // SetManualDdmRequest seen while waiting for an InitiateConnectionRequest still
                // stops the pass.
                if (response.Request is T && response.Request.WasSuccessful)
                {
                    if (nextState == State.Stopped)
                    {
                        Stop();
                    }
                    else
                    {
                        SwitchState(nextState);
                    }
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error,
                                      0,
                                      "State {0} request failed ({1}). Stopping.", state, response.Request);

                    Stop();
                }
            }
            else
            {
                CheckForTimeout();
            }
        }

        /// <summary>
        /// Stops the pass when more than stateTimeout has passed since the last SwitchState;
        /// otherwise sleeps one poll interval.
        /// </summary>
        private static void CheckForTimeout()
        {
            // Example: entered at tick 50000, checked at 60001, gives 10001 > 10000, so the pass
            // stops.
            if (TimeInState > stateTimeout)
            {
                traceSource.TraceEvent(TraceEventType.Error,
                                  0,
                                  "Timed out in state {0}. Stopping.", state);

                Stop();
            }
            else
            {
                Sleep();
            }
        }

        private static void Sleep()
        {
            Thread.Sleep(sleepTime);
        }

        /// <summary>
        /// Ends a pass: forgets its request, drops pending responses so they cannot affect the next
        /// pass, and resets the state timer.
        /// </summary>
        private static void Stop()
        {
            activeRequest = null;
            ClearResponses();
            SwitchState(State.Stopped);
        }

        /// <summary>
        /// Used at the start of each pass and by Stop; responses are only ever meaningful to the
        /// pass that sent the request.
        /// </summary>
        private static void ClearResponses()
        {
            Response _;

            // Empty the queue to guard against stale responses
            do
            {}
            while (!responses.IsEmpty && responses.TryDequeue(out _));
        }

        /// <summary>
        /// Every state change goes through here so that stateEnteredTime and the timeout stay in
        /// step with state.
        /// </summary>
        private static void SwitchState(State newState)
        {
            traceSource.TraceEvent(TraceEventType.Verbose,
                              0,
                              "Switching to state {0}", newState);

            state = newState;
            stateEnteredTime = Environment.TickCount;
        }

        /// <summary>
        /// Elapsed milliseconds since SwitchState, from a TickCount difference.
        /// </summary>
        private static int TimeInState
        {
            get { return Environment.TickCount - stateEnteredTime; }
        }

        /// <summary>
        /// Reads the live setting, unlike BeginRequest.HaveDdmDetails which reads the snapshot.
        /// </summary>
        private static bool HaveDdmDetails()
        {
            return !String.IsNullOrEmpty(ddmNameOrIpAddressFunction.CurrentTextValue.TxtValue);
        }

        private static bool HaveUserDetails()
        {
            return !String.IsNullOrEmpty(userNameFunction.CurrentTextValue.TxtValue) &&
                   !String.IsNullOrEmpty(userPasswordFunction.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Live-settings check used for the displayed flag and for whether OpenSolution makes a
        /// startup connection.
        /// </summary>
        private static bool HaveAllDetails()
        {
            return HaveDdmDetails() && HaveUserDetails();
        }

        #endregion

        #region Command Functions

        /// <summary>
        /// Registers the console commands under the DanteDomains level. The Set commands change the
        /// settings, so their change handlers queue passes just as user edits do.
        /// </summary>
        private static void AddCommands()
        {
            CmdLevel cmdLevel
                = Singleton<Interp>.Instance.FindOrAddLevel("DanteDomains", "The DraneNo class that drives the base Dante domains functionality.");

            cmdLevel.AddCmd(new Cmd("PrintDdmNameOrIpAddress",
                                    "Prints the name or IP address set for the DDM.",
                                    PrintDdmNameOrIpAddress));
            cmdLevel.AddCmd(new Cmd("SetDdmNameOrIpAddress",
                                    "Sets the name or IP address for the DDM.",
                                    SetDdmNameOrIpAddress,
                                    new MandatoryArgument("NameOrIpAddress", "The name or IP address for the DDM")));

            cmdLevel.AddCmd(new Cmd("PrintDdmUserCredentials",
                                    "Prints the user credentials for logging into the DDM.",
                                    PrintDdmUserCredentials));
            cmdLevel.AddCmd(new Cmd("SetDdmUserCredentials",
                                    "Sets the user credentials for logging into the DDM.",
                                    SetDdmUserCredentials,
                                    new MandatoryArgument("Name", "The user name"),
                                    new MandatoryArgument("Password", "The user password")));

            cmdLevel.AddCmd(new Cmd("PrintRequestedDomain",
                                    "Prints the domain that the user wants to connect to.",
                                    PrintRequestedDomain));
            cmdLevel.AddCmd(new Cmd("SetRequestedDomain",
                                    "Sets the domain that the user wants to connect to.",
                                    SetRequestedDomain,
                                    new MandatoryArgument("Name", "The name of the domain to request")));

            // Builds the help text by adding each reason name after a space, such as "
            // SystemInitialised DdmDisconnected ...".
            string reasons = string.Empty;

            foreach (string reason in Enum.GetNames(typeof(BeginReason)))
            {
                reasons += " " + reason;
            }

            cmdLevel.AddCmd(new Cmd("BeginStateMachine",
                                    "Begins a state machine pass with a given reason.",
                                    BeginStateMachineCmd,
                                    new MandatoryArgument("BeginReason", "The reason to begin the state machine pass. Reasons are:" + reasons)));
        }

        private static void PrintDdmNameOrIpAddress()
        {
            Console.WriteLine("DDM Name or IP Address: {0}", ddmNameOrIpAddressFunction.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Writes the setting, which runs OnDdmNameOrIpAddressChanged and so resets the selected
        /// domain.
        /// </summary>
        private static void SetDdmNameOrIpAddress(UserArgumentValues argumentValues)
        {
            if (!argumentValues.GetValueForArgument("NameOrIpAddress", out string ddmNameOrIpAddress))
            {
                Console.WriteLine("A name or IP address must be supplied.");
                return;
            }

            Console.WriteLine("Setting DDM name or IP address to {0}", ddmNameOrIpAddress);

            ddmNameOrIpAddressFunction.SetValue(new TextValueEventArgs(ddmNameOrIpAddress));
        }

        private static void PrintDdmUserCredentials()
        {
            // The password is never printed.
            Console.WriteLine("DDM user name: {0}, password not accessible", userNameFunction.CurrentTextValue.TxtValue);
        }

        private static void SetDdmUserCredentials(UserArgumentValues argumentValues)
        {
            if (!argumentValues.GetValueForArgument("Name", out string userName))
            {
                Console.WriteLine("A user name must be supplied.");
                return;
            }

            if (!argumentValues.GetValueForArgument("Password", out string userPassword))
            {
                Console.WriteLine("A user password must be supplied.");
                return;
            }

            Console.WriteLine("Setting DDM name {0}, password not shown", userName);

            // The name is written before the password, because OnUserNameChanged clears the
            // password and would wipe one written earlier.
            userNameFunction.SetValue(new TextValueEventArgs(userName));
            userPasswordFunction.SetValue(new TextValueEventArgs(userPassword));
        }

        private static void PrintRequestedDomain()
        {
            Console.WriteLine("Requested domain: {0}", selectedDomainFunction.CurrentTextValue.TxtValue);
        }

        /// <summary>
        /// Writes the setting; an empty or ad hoc name is handled by the pass it starts like any
        /// other selection.
        /// </summary>
        private static void SetRequestedDomain(UserArgumentValues argumentValues)
        {
            if (!argumentValues.GetValueForArgument("Name", out string domainName))
            {
                Console.WriteLine("A name must be supplied.");
                return;
            }

            Console.WriteLine("Setting requested domain to {0}", domainName);

            selectedDomainFunction.SetValue(new TextValueEventArgs(domainName));
        }

        /// <summary>
        /// Queues a pass with any reason, including DdmDisconnected, which the state machine
        /// normally only queues itself. The settings are read at that moment.
        /// </summary>
        private static void BeginStateMachineCmd(UserArgumentValues argumentValues)
        {
            // Enum.TryParse here is case-sensitive and also accepts numbers. For example "2" gives
            // DdmNameOrIpAddressChanged. A number with no named member reaches the default branch
            // of BeginPass, which asserts and stops.
            if (!argumentValues.GetValueForArgument("BeginReason", out string reasonStr) ||
                !Enum.TryParse(reasonStr, out BeginReason reason))
            {
                Console.WriteLine("Unhandled begin reason.");
                Console.WriteLine("Begin reasons are:");
                foreach (string name in Enum.GetNames(typeof(BeginReason)))
                {
                    Console.WriteLine(name);
                }

                return;
            }

            Console.WriteLine("Beginning state machine with {0}", reason);

            RequestBeginStateMachine(reason);
        }

        #endregion
    }
}
