/*
 * Hooks an OutputAction, looked up by a cue id and an action index, so that each time it fires
 * this event source pulses its status. Update first clears any earlier hook through Destroy. It
 * then fetches the action from the EventManager's IOActionProvider, saves the action's DoFire
 * delegate and installs OnDoFire in its place; Destroy puts the saved delegate back. Fire starts
 * PulseStatus on the thread pool and then forwards the fired value to the saved delegate.
 * ProcessStream, reached from both configuration paths, swaps the hook when the pair changes, and
 * the nested memento persists that pair.
 */
namespace EventManagement
{
    using System;
    using System.Threading.Tasks;

    using ProtoBuf;
    using PRIRORA.EventManagement;
    using PRIRORA.NetworkTypes.Events;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik.OutputActionLib;
    using PRIRORA.UtilsLib;

    using static PRIRORA.EventManagement.EventModuleHost;

    internal class AddinTablePaneEditor : EventSourceHost
    {
        /// <summary>
        /// Cue id of the watched action: 0 until configured, exposed as UnregisterSymbol and saved
        /// in the memento.
        /// </summary>
        protected int wrapperToken;

        /// <summary>
        /// Action index within that cue. It is paired with wrapperToken in every lookup and exposed
        /// as NavigateForm.
        /// </summary>
        protected int rootWindow;

        /// <summary>
        /// The action currently hooked; it is non-null only between an Update that found an action
        /// and the next Destroy.
        /// </summary>
        protected OutputAction outputToken;

        /// <summary>
        /// Bound once in the constructor to Fire, so the hooked DoFire path and InvokeTest both go
        /// through the same delegate.
        /// </summary>
        private readonly Action<int?> fireAction;

        /// <summary>
        /// The action's DoFire as it was before hooking. Fire forwards to it and Destroy reinstalls
        /// it.
        /// </summary>
        private OutputAction.DoFireFn originalDoFire;

        public AddinTablePaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource)
            : base(eventRoutingId, parentRoutingId, traceSource)
        {
            this.wrapperToken = 0;
            this.rootWindow = 0;
            this.fireAction = this.Fire;
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            "CueOutputActionEventSourceHost");

        /// <inheritdoc/>
        protected override string DebugTracableTypeName => "CueOutputActionEventSourceHost";

        public int UnregisterSymbol => this.wrapperToken;

        public int NavigateForm => this.rootWindow;

        protected OutputAction ShowXmlFile()
        {
            // Returns null when no IOActionProvider is set; Update treats any null result as
            // nothing to hook.
            return EventManager.Instance.IOActionProvider != null
                           ? EventManager.Instance.IOActionProvider.FindOutputAction(
                               this.wrapperToken,
                               this.rootWindow)
                           : null;
        }

        protected override void Update()
        {
            // Unhooking first restores the previously hooked action before the new lookup, which
            // may find a different action for a changed pair.
            this.Destroy();
            base.Update();

            this.outputToken = this.ShowXmlFile();
            if (this.outputToken != null)
            {
                // Destroy above restores and clears the original delegate, so repeated updates never
                // store this instance's own wrapper as the original and cause it to call itself.
                if (this.originalDoFire == null)
                {
                    this.originalDoFire = this.outputToken.DoFire;
                }

                this.outputToken.DoFire = this.OnDoFire;
            }
        }

        public override void Destroy()
        {
            if (this.outputToken != null)
            {
                this.outputToken.DoFire = this.originalDoFire;
                this.originalDoFire = null;
                this.outputToken = null;
            }

            base.Destroy();
        }

        public override void InvokeTest(bool on)
        {
            // Only the on case acts. Passing null pulses the status, but because Fire forwards
            // only when a value is present, the real action is not run.
            if (on)
            {
                this.fireAction(null);
            }
        }

        private void PulseStatus()
        {
            try
            {
                // The debug name marks the pool thread for tracing and is cleared in the finally
                // block whether or not the status update throws.
                ThreadManager.AddAndSetDebugName("CueOutputActionEventSourceHost");
                this.SetCurrentStatus(new EventStatusPulseValueEventArgs());
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, 
                    "ThreadCallback: Exception: {0}", e);

                // Exceptions are logged and swallowed unless the process is set to terminate on
                // unhandled exceptions, in which case they propagate out of the task.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void OnDoFire(int value)
        {
            this.fireAction(value);
        }

        private void Fire(int? value)
        {
            // The pulse runs asynchronously, so the original action is forwarded without waiting
            // for the status update, and the order between the two is not fixed.
            Task.Run(this.RunPulseStatus);

            // In the shown code null comes only from InvokeTest, so test pulses never reach the
            // real action.
            if (this.originalDoFire != null && value.HasValue)
            {
                this.originalDoFire(value.Value);
            }
        }

        /// <summary>
        /// Updates the configuration of the event if the source information needs to be changed
        /// </summary>
        /// <param name="cueUniqueId">
        /// The ID of the module in which the cue is defined.
        /// </param>
        /// <param name="outputActionIndex">
        /// The action index of the <see cref="OutputAction"/> to referenced
        /// in the module specified as <paramref name="cueUniqueId"/>.
        /// </param>
        public void ProcessStream(int cueUniqueId, 
                                  int outputActionIndex)
        {
                // Example: applying (5, 2) twice does nothing the second time; changing to (5, 3)
                // unhooks the old action, stores the new pair and lets UpdateIfAllowed hook again.
                if (this.wrapperToken != cueUniqueId || this.rootWindow != outputActionIndex)
                {
                    this.Destroy();
                    this.wrapperToken = cueUniqueId;
                    this.rootWindow = outputActionIndex;

                    this.UpdateIfAllowed();
                }
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            if (memento is MenuItemTypePaneEditor settings)
            {
                // NavigateFile and DeployActivator carry the cue id and action index saved by
                // CreateMemento.
                this.ProcessStream(settings.NavigateFile, settings.DeployActivator);
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            if (args is CueEventSourceSettingsValueEventArgs settings)
            {
                this.ProcessStream(settings.CueUniqueId, settings.OutputActionIndex);
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            return new MenuItemTypePaneEditor(this.m_eventRoutingId, this.m_parentRoutingId, this.wrapperToken, this.rootWindow, this.SourceStatusIsIgnored);
        }

        /// <inheritdoc/>
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new CueEventSourceSettingsValueEventArgs(
                this.m_eventRoutingId,
                this.m_parentRoutingId,
                this.IsEnabled,
                this.CurrentStatusBool,
                this.wrapperToken,
                this.rootWindow,
                this.SourceStatusIsIgnored);
        }

        /// <inheritdoc/>
        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            // A duplicate starts unconfigured, with both ids 0 like a newly constructed instance,
            // so it does not hook the same action.
            return new CueEventSourceSettingsValueEventArgs(
                this.m_eventRoutingId,
                this.m_parentRoutingId,
                this.IsEnabled,
                this.CurrentStatusBool,
                0, // Do not copy the cueId
                0, // Do not copy the actionId
                this.SourceStatusIsIgnored);
        }

        private void RunPulseStatus()
        {
            this.PulseStatus();
        }

        /// <summary>
        /// Protobuf record of the cue id and action index as members 1 and 2; protobuf-net fills
        /// the readonly fields when deserializing through the parameterless constructor.
        /// </summary>
        [ProtoContract]
        public class MenuItemTypePaneEditor : EventSourceHostMemento
        {
            [ProtoMember(1)]
            private readonly int cueUniqueId;

            [ProtoMember(2)]
            private readonly int outputActionIndex;

            public MenuItemTypePaneEditor()
            {
            }

            public MenuItemTypePaneEditor(int eventRoutingId, 
                                          int parentRoutingId, 
                                          int cueUniqueId, 
                                          int outputActionIndex, 
                                          bool sourceStatusIsIgnored)
                : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, false, false)
            {
                // Both base flags after sourceStatusIsIgnored are fixed at false for this source;
                // only the ignore flag and the two ids are carried.
                this.cueUniqueId = cueUniqueId;
                this.outputActionIndex = outputActionIndex;
            }

            public int NavigateFile => this.cueUniqueId;

            public int DeployActivator => this.outputActionIndex;
        }
    }
}
