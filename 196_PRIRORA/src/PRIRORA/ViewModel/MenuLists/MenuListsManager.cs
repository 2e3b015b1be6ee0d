/*
 * Builds the soft-key, event-source, event-destination and path-fader menu lists from a set of
 * per-area menu builders, and raises SoftKeyFunctionDisplayListChanged when those lists need
 * rebuilding. The constructor creates the builders. Initialise then prepares several of them,
 * assigns two display controls by name, and subscribes to path label and path number map changes
 * through batchers. Cue and event list updates arrive on those controls, refresh the builders, and
 * fill label dictionaries under locks; ContextLabels hands out merged copies of them. No change
 * notification is raised until UpdateOnAssignerClientsConnected sets the connected flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using ViewModel;

namespace PRIRORA.ViewModel.MenuLists
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// The public constructor does all the wiring: it creates controls, assigns them and subscribes
    /// to static and singleton events, so every instance created makes its own set of
    /// subscriptions.
    /// </summary>
    public class MenuListsManager : Singleton<MenuListsManager>
    {
        /// <summary>
        /// Selects the variant AssembleEventMenu builds and is passed on to several event builders;
        /// EventSource adds the status functions branch, while EventDestination adds the KVM and
        /// MIDI reset entries instead.
        /// </summary>
        public enum EventMenuType
        {
            EventSource,
            EventDestination,
        }
        #region Data Members

        /// <summary>
        /// Shared by both batchers and by the trace output of the batched handlers.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(MenuListsManager));
        /// <summary>
        /// The four builders without initialisers are created in the constructor, which is the only
        /// place a readonly field can be set after its declaration.
        /// </summary>
        private readonly PathFunctionsMenuBuilder pathFunctionsMenu;
        private readonly ConsoleFunctionsMenuBuilder cueListMenu = new ConsoleFunctionsMenuBuilder();
        private readonly QuickControlsMenuBuilder quickControlsMenu;
        private readonly MenuSelectMenuBuilder menuSelectMenu = new MenuSelectMenuBuilder();
        private readonly MonitorFunctionsMenuBuilder monitorFunctionsMenu = new MonitorFunctionsMenuBuilder();
        private readonly EventSelectMenuBuilder eventSelectMenu = new EventSelectMenuBuilder();
        private readonly EventPathFunctionsMenuBuilder eventPathFunctionsMenu;
        private readonly KvmFunctionsMenuBuilder kvmFunctionsMenu = new KvmFunctionsMenuBuilder();
        private readonly FxSlotMenuBuilder fxSlotMenu = new FxSlotMenuBuilder();
        private readonly MuteGroupMastersMenuBuilder muteGroupMastersMenu = new MuteGroupMastersMenuBuilder();
        private readonly PathLiveMenuBuilder pathLiveMenu = new PathLiveMenuBuilder();
        private readonly DawControlMenuBuilder dawControlMenu = new DawControlMenuBuilder();
        private readonly DynamicAutomationMenuBuilder dynamicAutomationMenu = new DynamicAutomationMenuBuilder();
        private readonly EventMonitorFunctionsMenuBuilder eventMonitorFunctionsMenu = new EventMonitorFunctionsMenuBuilder();
        private readonly EventConsoleFunctionsMenuBuilder eventConsoleFunctionsMenu = new EventConsoleFunctionsMenuBuilder();
        private readonly EventPathLiveMenuBuilder eventPathLiveMenu = new EventPathLiveMenuBuilder();
        private readonly StatusFunctionsMenuBuilder statusFunctionsMenu = new StatusFunctionsMenuBuilder();
        private readonly EventKvmFunctionsMenuBuilder eventKvmFunctionsMenu = new EventKvmFunctionsMenuBuilder();
        private readonly PathFaderMenuBuilder pathFaderMenu;
        private readonly EventDawControlMenuBuilder eventDawControlMenu = new EventDawControlMenuBuilder();
        private readonly EventDynamicAutomationMenuBuilder eventDynamicAutomationMenu = new EventDynamicAutomationMenuBuilder();
        private readonly MidiEventResetMenuBuilder midiEventResetMenu = new MidiEventResetMenuBuilder();

        /// <summary>
        /// Zero is treated as no current cue: while it stays 0, every cue list update rebuilds the
        /// cue menu and labels, even if the list is unchanged.
        /// </summary>
        private int currentCueId;

        /// <summary>
        /// Size of the last cue list seen. It starts at 0, so the first non-empty list always
        /// counts as a change.
        /// </summary>
        private int cueCount;

        /// <summary>
        /// Size of the last event list seen. An empty first list matches the initial 0, has no
        /// names to compare, and so triggers no rebuild.
        /// </summary>
        private int eventCount;

        /// <summary>
        /// Gate for all change notifications; it is set only in UpdateOnAssignerClientsConnected
        /// and is never cleared here.
        /// </summary>
        private bool assignerClientsConnected;

        /// <summary>
        /// Filled only by the static constructor, and only on the live family; otherwise it stays
        /// empty.
        /// </summary>
        private static readonly HashSet<SoftKeyFunctionMenuItem> obsoleteSoftKeyMenuItems;

        /// <summary>
        /// Cue keys always use AssignerRegularity.CueList and event keys
        /// AssignerRegularity.EventList, so the two dictionaries never share a key. Entries are
        /// only added or overwritten here, never removed, so labels for cues that have left the
        /// list remain.
        /// </summary>
        private readonly Dictionary<Tuple<AssignerRegularity, int>, string> cueLabels = new Dictionary<Tuple<AssignerRegularity, int>, string>();
        /// <summary>
        /// Scene names of the last cue list in list order, always holding cueCount entries so the
        /// comparison loop can index it by position.
        /// </summary>
        private readonly List<string> cueNames = new List<string>();
        private readonly Dictionary<Tuple<AssignerRegularity, int>, string> eventLabels = new Dictionary<Tuple<AssignerRegularity, int>, string>();
        private readonly List<string> eventNames = new List<string>();

        #endregion

        #region Construction and Finalization
        /// <summary>
        /// Runs once before first use of the type and fills the set through its public property.
        /// </summary>
        static MenuListsManager()
        {
            obsoleteSoftKeyMenuItems = new HashSet<SoftKeyFunctionMenuItem>();

            if (Options.Options.IsLiveFamily)
            {
                // Each entry pairs a display label with a function name. The two Global entries
                // use Switcher regularity and the rest use Screen; all use Embedded location
                // except GlobalRehearseMode, which uses LocalMachine.
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Global", @"GlobalRehearseModeSwitch", AssignerRegularity.Switcher, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Global", @"GlobalRehearseMode", AssignerRegularity.Switcher, 0, 0, AssignerFunctionLocation.LocalMachine, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Channel View", @"ScreenPageRootItem.ChannelView", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Automation", @"ScreenPageRootItem.Automation", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Overview", @"ScreenPageRootItem.Overview", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Effects", @"ScreenPageRootItem.Effects", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Matrix", @"ScreenPageRootItem.Matrix", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Screen Query", @"ScreenPageRootItem.ScreenQuery", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Console Configuration", @"ScreenPageSetupItem.ConsoleConfiguration", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Layer Manager", @"ScreenPageSetupItem.LayerManager", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"I/O", @"ScreenPageSetupItem.IO", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"XY Routing", @"ScreenPageSetupItem.XyRouting", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Console", @"ScreenPageSetupOptionsItem.Console", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"System", @"ScreenPageSetupOptionsItem.System", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Surface", @"ScreenPageSetupOptionsItem.Surface", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"User", @"ScreenPageSetupOptionsItem.User", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Remote", @"ScreenPageSetupOptionsItem.Remote", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Network", @"ScreenPageSetupOptionsItem.Network", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Presets", @"ScreenPageSetupItem.Presets", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
                ObsoleteSoftKeyMenuItemsToBePreserved.Add(new SoftKeyFunctionMenuItem(@"Showfiles", @"ScreenPageSetupItem.Showfiles", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.Embedded, false));
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// The event-select subscription is made before Initialise, so a change raised during its
        /// CheckTemplate call still reaches the handler, though it stays gated until clients
        /// connect. Initialise must come last because it calls into every builder assigned above.
        /// </summary>
        public MenuListsManager()
        {
            pathFunctionsMenu = new PathFunctionsMenuBuilder();
            quickControlsMenu = new QuickControlsMenuBuilder();

            eventSelectMenu.generatorCollection += OnEventSelectMenuChanged;
            eventPathFunctionsMenu = new EventPathFunctionsMenuBuilder();
            pathFaderMenu = new PathFaderMenuBuilder();
            Initialise();
        }

        /// <summary>
        /// Returns the set itself rather than a copy, so callers can read or add to the shared
        /// collection.
        /// </summary>
        public static HashSet<SoftKeyFunctionMenuItem> ObsoleteSoftKeyMenuItemsToBePreserved
        {
            get
            {
                return obsoleteSoftKeyMenuItems;
            }
        }

        /// <summary>
        /// The flag is set before notifying, so the one notification sent here goes through the
        /// gate and covers every change suppressed earlier.
        /// </summary>
        public void UpdateOnAssignerClientsConnected()
        {
            assignerClientsConnected = true;
            NotifyDisplayListChanged();
        }

        /// <summary>
        /// Each call builds a new dictionary, so callers may change the result without affecting
        /// the manager.
        /// </summary>
        public Dictionary<Tuple<AssignerRegularity, int>, string> ContextLabels
        {
            get
            {
                //Dictionary properties are not thread safe, so need guarded access:
                Dictionary<Tuple<AssignerRegularity, int>, string> cueLabelsCopy;
                // The handlers that fill cueLabels and eventLabels take these same locks while
                // writing.
                lock (cueLabels)
                {
                    cueLabelsCopy = new Dictionary<Tuple<AssignerRegularity, int>, string>(cueLabels);
                }

                Dictionary<Tuple<AssignerRegularity, int>, string> eventLabelsCopy;
                lock (eventLabels)
                {
                    eventLabelsCopy = new Dictionary<Tuple<AssignerRegularity, int>, string>(eventLabels);
                }

                // ToDictionary would throw on a duplicate key, but cue and event keys differ in
                // regularity, so the merge cannot collide.
                return cueLabelsCopy.Concat(eventLabelsCopy).ToDictionary(entry => entry.Key, entry => entry.Value);
            }
        }

        public event EventHandler? SoftKeyFunctionDisplayListChanged;
        private void OnSoftKeyFunctionDisplayListChanged()
        {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // after the null check cannot cause a null call.
            EventHandler? handler = SoftKeyFunctionDisplayListChanged;

            handler?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyDisplayListChanged()
        {
            // Before clients connect, every change request is dropped, not queued.
            if (assignerClientsConnected)
            {
                OnSoftKeyFunctionDisplayListChanged();
            }
        }


        private void AssignCueNavigatorDisplay()
        {
            // The handler is attached before AssignByName, so any DisplayChanged raised during
            // assignment is not missed.
            var control = new EventAssignerControl(@"AutomationControl", AssignerRegularity.Switcher, 0, 0);
            control.DisplayChanged += OnCueNavigatorDisplayChanged;

            Assigner.TheAssigner.AssignByName(control, @"Cue Navigator Display", AssignerRegularity.Switcher, 0, 0, AssignerFunctionLocation.LocalMachine);
        }

        private void AssignEventManagerList()
        {
            // Same pattern as the cue navigator: subscribe first, then assign by name on the local
            // machine.
            var control = new EventAssignerControl(@"EventManagerControl", AssignerRegularity.Switcher, 0, 0);
            control.DisplayChanged += OnEventManagerListChanged;

            Assigner.TheAssigner.AssignByName(control, @"EventManagerList", AssignerRegularity.Switcher, 0, 0, AssignerFunctionLocation.LocalMachine);
        }

        private void OnCueNavigatorDisplayChanged(object? sender, ValueEventArgs args)
        {
            // Updates with any other argument type are ignored and leave the stored cue state
            // untouched.
            if (args is not CueNavigatorValueEventArgs cueArgs)
            {
                return;
            }

            bool namesChanged = false;
            // Names are compared only when the count is unchanged. For example, a previous list
            // [A, B, C] followed by [A, X, C] finds a difference at index 1 and rebuilds. A
            // four-entry list skips the loop and rebuilds on the count alone.
            if (cueCount == cueArgs.CueList.Count)
            {
                for (int index = 0; index < cueArgs.CueList.Count; index++)
                {
                    if (cueNames[index] != cueArgs.CueList[index].SceneName)
                    {
                        namesChanged = true;
                        break;
                    }
                }
            }

            if ((currentCueId == 0 || cueCount != cueArgs.CueList.Count) || namesChanged)
            {
                // The builder receives the full update first; then labels are refreshed under the
                // same lock ContextLabels takes.
                cueListMenu.InsertAddin(cueArgs);
                lock (cueLabels)
                {
                    for (int index = 0; index < cueArgs.CueList.Count; index++)
                    {
                        var key = Tuple.Create(AssignerRegularity.CueList, cueArgs.CueList[index].RoutingId);
                        cueLabels[key] = cueArgs.CueList[index].SceneName;
                    }
                }

                NotifyDisplayListChanged();
            }

            // The stored state is updated on every valid call, even when nothing was rebuilt, so
            // the next update is compared with this one.
            currentCueId = cueArgs.CurrentCueId;
            cueCount = cueArgs.CueList.Count;
            cueNames.Clear();
            foreach (var cue in cueArgs.CueList)
            {
                cueNames.Add(cue.SceneName);
            }
        }

        private void OnEventManagerListChanged(object? sender, ValueEventArgs args)
        {
            // Mirrors the cue handler but has no current-id condition, so an unchanged event list
            // never causes a rebuild.
            if (args is not EventListValueEventArgs eventArgs)
            {
                return;
            }

            bool namesChanged = false;
            if (eventCount == eventArgs.EventList.Count)
            {
                for (int index = 0; index < eventArgs.EventList.Count; index++)
                {
                    if (eventNames[index] != eventArgs.EventList[index].Name)
                    {
                        namesChanged = true;
                        break;
                    }
                }
            }

            if (eventCount != eventArgs.EventList.Count || namesChanged)
            {
                // CheckPciture takes no arguments, so the builder is not handed the new event
                // list.
                eventSelectMenu.CheckPciture();
                lock (eventLabels)
                {
                    for (int index = 0; index < eventArgs.EventList.Count; index++)
                    {
                        var key = Tuple.Create(AssignerRegularity.EventList, eventArgs.EventList[index].RoutingId);
                        eventLabels[key] = eventArgs.EventList[index].Name;
                    }
                }

                NotifyDisplayListChanged();
            }

            eventCount = eventArgs.EventList.Count;
            eventNames.Clear();
            foreach (var eventItem in eventArgs.EventList)
            {
                eventNames.Add(eventItem.Name);
            }
        }


        public List<MenuListNode> AssembleSoftKeyMenu()
        {

            // The fixed entries come first, in this order. Optional branches are appended
            // afterwards, and several builder methods are called again on every assembly.
            var menu = new List<MenuListNode>
            {
                MenuBuilderBase.versionCollection,
                menuSelectMenu.MenuSelectBranch,
                monitorFunctionsMenu.MonitorFunctionsBranch,
                cueListMenu.OpenAction(),
                pathFunctionsMenu.JoinAction(),
                quickControlsMenu.ConnectDisk(),
                fxSlotMenu.CleanContext(),
                muteGroupMastersMenu.ShowServer(),
                kvmFunctionsMenu.KvmFunctionsBranch,
                pathLiveMenu.GenerateActivity()
            };
            // Feature options decide whether each optional branch is added. When an option is off,
            // that builder is never consulted.
            if (Options.Options.HasDawControl)
            {
                menu.Add(dawControlMenu.DawControlBranch);
            }

            if (Options.Options.SupportsDynamicAutomation)
            {
                menu.Add(dynamicAutomationMenu.OrderBitmap());
            }

            // The property is read once into a local so the null test and the add use the same
            // value; a null branch is simply left out.
            var eventSelectBranch = eventSelectMenu.EventSelectBranch;
            if (eventSelectBranch != null)
            {
                menu.Add(eventSelectBranch);
            }

            return menu;
        }

        private List<MenuListNode> AssembleEventMenu(EventMenuType menuType)
        {
            // DisconnectNetwork on the event path builder runs before the initializer calls
            // PrintEditor on that same builder.
            eventPathFunctionsMenu.DisconnectNetwork(menuType);
            var menu = new List<MenuListNode>
            {
                MenuBuilderBase.versionCollection,
                eventMonitorFunctionsMenu.MonitorFunctionsBranch,
                eventConsoleFunctionsMenu.PublishPackage(menuType),
                eventPathFunctionsMenu.PrintEditor(menuType),
                eventPathLiveMenu.SearchDeployment(menuType),
            };
            if (Options.Options.HasDawControl)
            {
                menu.Add(eventDawControlMenu.ReplaceOutline(menuType));
            }

            if (Options.Options.SupportsDynamicAutomation)
            {
                menu.Add(eventDynamicAutomationMenu.CheckPane(menuType));
            }

            // Source and destination menus share the entries above and differ only in these tail
            // entries.
            if (menuType == EventMenuType.EventSource)
            {
                menu.Add(statusFunctionsMenu.StatusFunctionsBranch);
            }
            else
            {
                menu.Add(eventKvmFunctionsMenu.KvmFunctionsBranch);
                menu.Add(midiEventResetMenu.UncheckNode());
            }

            return menu;
        }

        public List<MenuListNode> AssembleEventSourceMenu()
        {
            return AssembleEventMenu(EventMenuType.EventSource);
        }

        public List<MenuListNode> AssembleEventDestinationMenu()
        {
            return AssembleEventMenu(EventMenuType.EventDestination);
        }

        public List<MenuListNode> AssemblePathFaderMenu()
        {
            // Same two-step pattern as the event path builder: DisconnectNetwork first, then the
            // builder supplies the whole list.
            pathFaderMenu.DisconnectNetwork();
            return pathFaderMenu.EnablePciture();
        }


        #endregion

        #region Private Functions

        private void Initialise()
        {
            // The builders are prepared before either display control is assigned, so they are
            // ready before the first cue or event update can reach InsertAddin or CheckPciture.
            pathFunctionsMenu.CheckTemplate();
            cueListMenu.CheckTemplate();
            eventSelectMenu.CheckTemplate();
            eventPathFunctionsMenu.CheckTemplate();
            pathFaderMenu.CheckTemplate();
            AssignCueNavigatorDisplay();
            AssignEventManagerList();
            SubscribePathLabelChanges();
            SubscribePathNumberMapChanges();
        }

        /// <summary>
        /// One delay value shared by both batchers.
        /// </summary>
        private const int BatchDelay = 500;

        private void SubscribePathNumberMapChanges()
        {
            // The batcher name is built from the runtime type name so its trace output can be told
            // apart from the label batcher.
            var batcherName = GetType().Name + ".PathNumberMapChange";
            var batcher = new Batcher<AssignerRegularity>(batcherName, traceSource, OnPathNumberMapChangesBatched, BatchDelay);

            // Only the regularity of each map change is collected. The lambda captures the
            // batcher, which keeps it alive for as long as the subscription exists.
            PathNumMapViewModel.Instance.MapChanged += (sender, args) => batcher.AddData(args.Regularity);
        }

        private void OnPathNumberMapChangesBatched(AssignerRegularity[] changes)
        {
            // Distinct and formatting run only when Information tracing is enabled. For example, a
            // batch of [Screen, Screen, Switcher] traces 3 changes across two regularities.
            if (traceSource.Switch.ShouldTrace(TraceEventType.Information))
            {
                var regularities = changes.Distinct().ToArray();

                traceSource.TraceEvent(TraceEventType.Information, 0, "Handling {0} batched path number map changes across regularities: {1}.", changes.Length, regularities.AsString(false, true, " "));
            }

            // However many changes a batch holds, it produces a single notification.
            NotifyDisplayListChanged();
        }


        private void SubscribePathLabelChanges()
        {
            var batcherName = GetType().Name + ".PathLabelChange";
            var batcher = new Batcher<PathSpecifierEventArgs>(batcherName, traceSource, OnPathLabelChangesBatched, BatchDelay);
            // A label change is batched only if its regular number is among the visible display
            // numbers for its regularity. Other changes are dropped and cause no notification.
            PathLabelsMonitor.PathLabelChanged += (sender, args) =>
            {
                if (PathNumMapViewModel.Instance.GetVisibleDisplayNumbers(args.Regularity).Contains(args.Regular))
                {
                    batcher.AddData(args);
                }
            };
        }

        private void OnPathLabelChangesBatched(PathSpecifierEventArgs[] changes)
        {
            // The count includes every forwarded change, even repeats for the same path.
            traceSource.TraceEvent(TraceEventType.Information, 0, "Handling {0} batched path label changes.", changes.Length);
            NotifyDisplayListChanged();
        }

        /// <summary>
        /// Routes the event-select builder's own change event through the same connected-clients
        /// gate as every other notification.
        /// </summary>
        private void OnEventSelectMenuChanged(object? sender, EventArgs args)
        {
            NotifyDisplayListChanged();
        }
        #endregion
    }
}
