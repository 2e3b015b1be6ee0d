/*
 * Turns event manager operations into assigner functions and defines three kinds of event
 * destination host. The three assigner functions differ in the DisplayAs value they pass to their
 * base, and two of them turn configure and test value events into calls on the event manager. Each
 * host keeps its target settings in fields and rebuilds its outputs in Update after tearing them
 * down through Destroy. Fire sends output only when the status is a BoolValueEventArgs. Settings
 * come in through ConfigureFromMemento or ConfigureFromEventArgs and go out through CreateMemento
 * and CollateEventArgs, with a nested protobuf memento class per host.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.Severity;

namespace EventManagement
{
    internal class ToolbarStreamPaneEditor : EventManagerAssignerFunction
    {
        public ToolbarStreamPaneEditor(string name, AssignerRegularity regularity, int regular, int number, EventManager eventManager)
            : base(name, regularity, regular, number, DisplayAs.EventDestinationHost, eventManager)
        {
            
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EventDestinationDisplay");
        /// <summary>
        /// Dispatches on the runtime type of the value event; any type other than the two checked
        /// here is ignored.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {   
            var cmd = e as ConfigureEventDestinationValueEventArgs;
            if (cmd != null)
            {
                m_eventManager.ConfigureEventDestination(cmd.UniqueId, cmd.DestinationUniqueId, cmd);
                return;
            }

            // A test event passes its On flag to RegisterToolbar along with both ids, rather than
            // a full configuration.
            var test = e as TestEventDestinationValueEventArgs;
            if (test != null)
            {
                m_eventManager.RegisterToolbar(test.UniqueId, test.DestinationUniqueId, test.On);
                return;
            }
            
        }
    }
    internal class WindowSitePaneEditor : EventManagerAssignerFunction
    {
        public WindowSitePaneEditor(string name, AssignerRegularity regularity, int regular, int number, EventManager eventManager)
            : base(name, regularity, regular, number, DisplayAs.EventDisplay, eventManager)
        {

        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EventDisplay");
    }
    internal class ToolbarSerializerPaneEditor : EventManagerAssignerFunction
    {
        public ToolbarSerializerPaneEditor(string name, AssignerRegularity regularity, int regular, int number, EventManager eventManager)
            : base(name, regularity, regular, number, DisplayAs.EventSourceHost, eventManager)
        { }
        /// <summary>
        /// Mirrors the destination function but for sources: a configure event goes to
        /// ConfigureEventSource, a test event's On flag goes to InsertConfig, and any other event
        /// type is ignored.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            var cmd = e as ConfigureEventSourceValueEventArgs;
            if (cmd != null)
            {
                m_eventManager.ConfigureEventSource(cmd.UniqueId, cmd.SourceUniqueId, cmd);
                return;
            }

            var test = e as TestEventSourceValueEventArgs;
            if (test != null)
            {
                m_eventManager.InsertConfig(test.UniqueId, test.SourceUniqueId, test.On);
                return;
            }

        }
    }
   
    /// <summary>
    /// Drives one assigner destination function chosen by a regularity and a regular number,
    /// sending a switch value to it on each fire. The target is dropped whenever the path number
    /// map no longer gives a display number for it.
    /// </summary>
    internal class StreamQueuePaneEditor : EventDestinationHost
    {
        private const string TypeName = "AfvEventDestinationHost";
        /// <summary>
        /// currentPath and currentWindow together select the target; default(AssignerRegularity)
        /// means no target, and Update builds nothing then.
        /// </summary>
        protected AssignerRegularity currentPath;
        protected int currentWindow;
        private bool inverted = false;
        /// <summary>
        /// Holds the assignments made by the last Update, keyed by function id; Destroy releases
        /// and empties it before each rebuild.
        /// </summary>
        protected Dictionary<NetworkFunctionId, EventAssignerControl> versionSet = new Dictionary<NetworkFunctionId, EventAssignerControl>();
        public StreamQueuePaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource trace)
            : base(eventRoutingId, parentRoutingId, trace)
        {
            // Subscribes to the shared viewer's map changes for the host's lifetime;
            // PrepareForDeletion removes the handler again.
            PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer.TheViewer.MapChanged += new EventHandler<AssignerRegularityEventArgs>(OnMapChanged);
        }
        protected override string DebugTracableTypeName
        {
            get
            {
                return TypeName;
            }
        }
        public AssignerRegularity DeployForm
        {
            get
            {
                return currentPath;
            }
        }
        public int HideVector
        {
            get
            {
                return currentWindow;
            }
        }
        public override void PrepareForDeletion()
        {
            base.PrepareForDeletion();
            // A fresh delegate removes the earlier subscription because delegates with the same
            // target and method compare equal.
            PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer.TheViewer.MapChanged -= new EventHandler<AssignerRegularityEventArgs>(OnMapChanged);
        }
        private bool HasDisplayNumber()
        {
            // GetDisplayNumber returns -1 when the current path and window have no display number;
            // any other value counts as present.
            return ! (PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer.TheViewer.GetDisplayNumber(currentPath, currentWindow) == -1);
        }
        private void OnMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            // Reacts only to changes for this host's regularity that leave the current window
            // without a display number. Update then clears the target, and the manager is asked to
            // refresh the selected module for this host's routing ids.
            if (e.Regularity == currentPath && HasDisplayNumber() == false)
            {
                UpdateIfAllowed();
                Singleton<EventManager>.Instance.RequestUpdateSelectedModule(m_eventRoutingId, m_parentRoutingId);
            }

        }
        protected override void Update()
        {
            // Releases the previous assignments first; this also keeps versionSet.Add below from
            // meeting a key that is already present.
            Destroy();
            base.Update();
            // A target that no longer maps to a display number is reset to no target before
            // anything is assigned.
            if (HasDisplayNumber() == false)
            {
                currentPath = default(AssignerRegularity);
                currentWindow = 0;
            }
            // Assigns only with a set path and a window at or above the regularity's minimum; a
            // window below the minimum leaves versionSet empty, so Fire sends nothing.
            if (currentPath != default(AssignerRegularity) && currentWindow >= AssignerRegularityHelper.Min(currentPath))
            {
                int[] repeaterLn = new[] { currentWindow };
        
                foreach (int regNbr in repeaterLn)
                {
                    // Builds the destination function id from the fixed function name, the path
                    // and the window; e.g. window 3 also gives the control id
                    // "AfvEventDestinationHost3" on the next line.
                    NetworkFunctionId pairsFunId = new NetworkFunctionId("AFVFire", currentPath, regNbr, 0, AssignerFunctionLocation.Destination);
                    EventAssignerControl nameAssign = new EventAssignerControl(new ControlId(TypeName + regNbr.ToString(), AssignerRegularity.Pair, m_eventRoutingId, m_parentRoutingId));
                    Assigner.TheAssigner.AssignById(nameAssign, pairsFunId, AssignerFunctionLocation.Destination);
                    versionSet.Add(pairsFunId, nameAssign);
                }
            }
        }
   
        public override void Destroy()
        {
            foreach (EventAssignerControl assigner in versionSet.Values)
            {
                assigner.PrepareForDestroy();
            }
            versionSet.Clear();
            base.Destroy();
        }
        public void ProcessStream(AssignerRegularity regularity, int regular)
        {
            // Only a real change to the path or window triggers a rebuild; calling again with the
            // same values does nothing.
            if (currentPath != regularity || currentWindow != regular)
            {
                currentWindow = regular;
                currentPath = regularity;
                UpdateIfAllowed();
            }
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            NetworkHelperPaneEditor hostMemento = memento as NetworkHelperPaneEditor;
            if (hostMemento != null)
            {
                // inverted is stored even when the path and window are unchanged and ProcessStream
                // skips the rebuild; Fire reads it at fire time.
                inverted = hostMemento.GenerateAction;
                ProcessStream(hostMemento.FreeStore, hostMemento.SplitNetwork);
            }
        }
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            var specificArgs = args as AfvEventDestinationSettingsValueEventArgs;
            if (specificArgs != null)
            {
                inverted = specificArgs.Inverted;
                ProcessStream(specificArgs.Regularity, specificArgs.Regular);
            }
        }
        public override EventModuleHostMemento CreateMemento()
        {
            return new NetworkHelperPaneEditor(m_eventRoutingId, m_parentRoutingId, currentPath, currentWindow, inverted);
        }
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new AfvEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, currentPath, currentWindow, inverted);
        }

        /// <summary>
        /// The duplicate keeps the enabled state, status and inversion but starts with no target:
        /// default regularity and window 0.
        /// </summary>
        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            return new AfvEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, default(AssignerRegularity), 0, inverted);
        }

        protected override void Fire(System.EventArgs forceStatusArgs = null)
        {
            // A forced status takes precedence over the current one; a status that is not a
            // BoolValueEventArgs sends nothing.
            var status = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;
            if (status != null)
            {
                var boolValue = status.BoolValue;
                // Inversion flips the outgoing value, e.g. status true with inverted set sends
                // Off.
                if (inverted)
                    boolValue = !boolValue;

                foreach (var assigner in versionSet)
                {
                    assigner.Value.Send(boolValue ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off);
                    // Each assignment gets the On or Off value followed by a Release.
                    assigner.Value.Send(SwitchValueEventArgs.Release);
                }
            }
        }
        /// <summary>
        /// Memento persisted with protobuf; the member numbers 1 to 3 identify the fields in stored
        /// data, so changing them breaks reading data written earlier.
        /// </summary>
        [global::ProtoBuf.ProtoContract]
        public class NetworkHelperPaneEditor : EventDestinationHostMemento
        {
            [global::ProtoBuf.ProtoMember(1)]
            private readonly AssignerRegularity regularity;
            [global::ProtoBuf.ProtoMember(2)]
            private readonly int regular;
            [global::ProtoBuf.ProtoMember(3)]
            private readonly bool inverted;

            /// <summary>
            /// Parameterless constructor for the serializer, which fills the readonly fields
            /// itself.
            /// </summary>
            public NetworkHelperPaneEditor() { }
            public NetworkHelperPaneEditor(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int regular, bool inverted) :
                base(eventRoutingId, parentRoutingId)
            {
                this.regularity = regularity;
                this.regular = regular;
                this.inverted = inverted;
            }
            public AssignerRegularity FreeStore { get { return regularity; } }
            public int SplitNetwork { get { return regular; } }
            public bool GenerateAction { get { return inverted; } }
        }
    }
    /// <summary>
    /// Fires a cue input action chosen by a cue unique id and an input action index whenever the
    /// status turns true.
    /// </summary>
    internal class ConditionLayoutPaneEditor : EventDestinationHost
    {
        protected int wrapperToken;
        protected int rootWindow;
        protected InputAction outputToken;
        public ConditionLayoutPaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource trace)
            : base(eventRoutingId, parentRoutingId, trace)
        {
            wrapperToken = 0;
            rootWindow = 0;
        }
        protected override string DebugTracableTypeName
        {
            get
            {
                return "CueInputActionEventDestinationHost";
            }
        }
        public int UnregisterSymbol
        {
            get
            {
                return wrapperToken;
            }
        }
        public int NavigateForm
        {
            get
            {
                return rootWindow;
            }
        }
        protected InputAction ShowXmlFile()
        {
            // Without an IO action provider there is no action, and Fire then does nothing until a
            // later Update finds one.
            if (Singleton<EventManager>.Instance.IOActionProvider != null)
                return Singleton<EventManager>.Instance.IOActionProvider.FindInputAction(wrapperToken, rootWindow);
            return null;
        }
        protected override void Update()
        {
            Destroy();
            base.Update();
            // The action is looked up again on every Update, so a changed id or index, or a newly
            // available provider, takes effect on the next rebuild.
            outputToken = ShowXmlFile();
        }
        protected override void Fire(System.EventArgs forceStatusArgs = null)
        {
            if (outputToken != null)
            {
                var boolValue = false;
                var status = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;
                if (status != null)
                    boolValue = status.BoolValue;

                // Only a true status fires the action; a false or non-Boolean status sends nothing
                // at all.
                if (boolValue)
                    outputToken.Fire(null);

            }
        }
        public void ProcessStream(int cueUniqueId, int inputActionIndex)
        {
            if (wrapperToken != cueUniqueId || rootWindow != inputActionIndex)
            {
                // Tears down before the new ids are stored; Update repeats Destroy, so the
                // teardown runs again when the rebuild happens.
                Destroy();
                wrapperToken = cueUniqueId;
                rootWindow = inputActionIndex;
                UpdateIfAllowed();
            }
        }
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            DockingPaneCollectionPaneEditor hostMemento = memento as DockingPaneCollectionPaneEditor;
            if (hostMemento != null)
            {
                ProcessStream(hostMemento.NavigateFile, hostMemento.DeployActivator);
            }
        }
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            var specificArgs = args as CueEventDestinationSettingsValueEventArgs;
            if (specificArgs != null)
            {
                ProcessStream(specificArgs.CueUniqueId, specificArgs.InputActionIndex);
            }
        }
        public override EventModuleHostMemento CreateMemento()
        {
            return new DockingPaneCollectionPaneEditor(m_eventRoutingId, m_parentRoutingId, wrapperToken, rootWindow);
        }
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new CueEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, wrapperToken, rootWindow);
        }

        /// <summary>
        /// The duplicate keeps the enabled state and status but clears the cue id and index to 0.
        /// </summary>
        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            return new CueEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, 0, 0);
        }
        /// <summary>
        /// Protobuf memento with member numbers 1 and 2; the parameterless constructor serves the
        /// serializer.
        /// </summary>
        [global::ProtoBuf.ProtoContract]
        public class DockingPaneCollectionPaneEditor : EventDestinationHostMemento
        {
            [global::ProtoBuf.ProtoMember(1)]
            private readonly int cueUniqueId;
            [global::ProtoBuf.ProtoMember(2)]
            private readonly int inputActionIndex;
            public DockingPaneCollectionPaneEditor() { }
            public DockingPaneCollectionPaneEditor(int eventRoutingId, int parentRoutingId, int cueUniqueId, int inputActionIndex) :
                base(eventRoutingId, parentRoutingId)
            {
                this.cueUniqueId = cueUniqueId;
                this.inputActionIndex = inputActionIndex;
            }
            public int NavigateFile { get { return cueUniqueId; } }
            public int DeployActivator { get { return inputActionIndex; } }
        }
    }

    /// <summary>
    /// Drives fader gain slot functions for one regular number or all regulars of a regularity,
    /// sending a fixed gain value on each true status.
    /// </summary>
    internal class VectorLayoutPaneEditor : EventDestinationHost
    {
        private const string TypeName = "FaderEventDestinationHost";
        protected AssignerRegularity currentPath;
        protected int currentWindow;
        protected bool queryEnabled;
        protected int dataInstance;
        protected FaderDestinationOption nameCount;
        protected Dictionary<NetworkFunctionId, EventAssignerControl> versionSet = new Dictionary<NetworkFunctionId, EventAssignerControl>();
        /// <summary>
        /// Gain sent on fire until settings replace it; a memento or settings event overwrites it.
        /// </summary>
        private double gainValue = -85;
        public VectorLayoutPaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource trace)
            : base(eventRoutingId, parentRoutingId, trace)
        {
            nameCount = FaderDestinationOption.Both;
        }
        protected override string DebugTracableTypeName
        {
            get
            {
                return TypeName;
            }
        }
        protected override void Update()
        {
            Destroy();
            base.Update();
            IEnumerable<int> enumLn;
            // With queryEnabled false only currentWindow is targeted; otherwise every regular of
            // the path is, as listed by AssignerRegularityHelper.AllRegulars.
            if (queryEnabled == false)
            {
                enumLn = new[] { currentWindow };
            }
            else
            {
                enumLn = AssignerRegularityHelper.AllRegulars(currentPath);
            }
            foreach (int regNbr in enumLn)
            {
                // Regulars below the path's minimum, or any regular while no path is set, are
                // skipped, so a host without a path assigns nothing.
                if (currentPath != default(AssignerRegularity) && regNbr >= AssignerRegularityHelper.Min(currentPath))
                {
                    // The fader index picks the function name: 0 gives "FaderGain", 1 gives
                    // "FaderGain2", 2 gives "FaderGain3".
                    NetworkFunctionId faderGainFunId = new NetworkFunctionId("FaderGain" + (dataInstance == 0 ? "" : (dataInstance + 1).ToString()), currentPath, regNbr, 0, AssignerFunctionLocation.Slot);
                    EventAssignerControl nameAssign = new EventAssignerControl(new ControlId(TypeName + regNbr.ToString(), AssignerRegularity.Pair, m_eventRoutingId, m_parentRoutingId));
                    Assigner.TheAssigner.AssignById(nameAssign, faderGainFunId, AssignerFunctionLocation.Slot);
                    versionSet.Add(faderGainFunId, nameAssign);
                }
            }
        }

        public override void Destroy()
        {
            foreach (EventAssignerControl assigner in versionSet.Values)
            {
                assigner.PrepareForDestroy();
            }
            versionSet.Clear();
            base.Destroy();
        }
        protected override void Fire(System.EventArgs forceStatusArgs = null)
        {
            var status = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;
            // Only a true status sends the gain to every assignment; false sends nothing, so the
            // gain is not restored here.
            if (status != null && status.BoolValue)
            {
                foreach (var assigner in versionSet)
                {
                    assigner.Value.Send(new RealValueEventArgs(gainValue));
                }
            }
        }
        /// <summary>
        /// Unlike the other hosts, every field is replaced and a rebuild is requested even when the
        /// values have not changed.
        /// </summary>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            MenuEditorPaneEditor hostMemento = memento as MenuEditorPaneEditor;
            if (hostMemento != null)
            {
                currentPath = hostMemento.FreeStore;
                currentWindow = hostMemento.SplitNetwork;
                queryEnabled = hostMemento.FormatServer;
                dataInstance = hostMemento.FormatPath;
                gainValue = hostMemento.QuoteResource;
                nameCount = hostMemento.DisconnectPane;
                UpdateIfAllowed();
            }
        }
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            var specificArgs = args as FaderEventDestinationSettingsValueEventArgs;
            if (specificArgs != null)
            {
                currentPath = specificArgs.Regularity;
                currentWindow = specificArgs.Regular;
                queryEnabled = specificArgs.IgnoreRegular;
                dataInstance = specificArgs.FaderIndex;
                gainValue = specificArgs.GainValue;
                nameCount = specificArgs.Option;
                UpdateIfAllowed();
            }
        }
        public override EventModuleHostMemento CreateMemento()
        {
            return new MenuEditorPaneEditor(m_eventRoutingId, m_parentRoutingId, currentPath, currentWindow, queryEnabled, dataInstance, gainValue, nameCount);
        }
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FaderEventDestinationSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, currentPath, currentWindow, queryEnabled, dataInstance, gainValue, nameCount);
        }
        /// <summary>
        /// Protobuf memento for all six fader settings; member numbers 1 to 6 identify the fields
        /// in stored data, and the parameterless constructor serves the serializer.
        /// </summary>
        [global::ProtoBuf.ProtoContract]
        public class MenuEditorPaneEditor : EventDestinationHostMemento
        {
            [global::ProtoBuf.ProtoMember(1)]
            private readonly AssignerRegularity regularity;
            [global::ProtoBuf.ProtoMember(2)]
            private readonly int regular;
            [global::ProtoBuf.ProtoMember(3)]
            private readonly bool ignoreRegular;
            [global::ProtoBuf.ProtoMember(4)]
            private readonly int faderIndex;
            [global::ProtoBuf.ProtoMember(5)]
            private readonly double gainValue;
            [global::ProtoBuf.ProtoMember(6)]
            private readonly FaderDestinationOption option;
            public MenuEditorPaneEditor() { }
            public MenuEditorPaneEditor(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int regular, bool ignoreRegular, int faderIndex, double gainValue, FaderDestinationOption option) :
                base(eventRoutingId, parentRoutingId)
            {
                this.regularity = regularity;
                this.regular = regular;
                this.ignoreRegular = ignoreRegular;
                this.faderIndex = faderIndex;
                this.gainValue = gainValue;
                this.option = option;
            }
            public AssignerRegularity FreeStore { get { return regularity; } }
            public int SplitNetwork { get { return regular; } }
            public bool FormatServer { get { return ignoreRegular; } }
            public int FormatPath { get { return faderIndex; } }
            public double QuoteResource { get { return gainValue; } }
            public FaderDestinationOption DisconnectPane { get { return option; } }
        }
    }
}
