/*
 * Manages input actions for timecode, MIDI, GPIO and event triggers through hosts and type-keyed
 * registries. A subclass of InputActionHost owns at most one action. BuildOrEditAction passes
 * settings to the static InputActionManager. That manager either creates a new action with a fresh
 * uid or rebuilds an existing one under the same uid, then stores it in the ExitEmulator registry
 * matching the settings' runtime type. ActionRegistry keeps each registry's actions in a uid
 * dictionary and a list sorted by SortOn, both guarded by one lock. ProcessActivity fires the
 * host's current action when that action accepts the incoming data, and disposing a host drops its
 * handler and removes its action.
 */
using System;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// Base contract for an object that owns one action built from settings of type
    /// TActionSettings. Dispose() forwards to the virtual Dispose(bool) with true, so subclasses
    /// release their action there.
    /// </summary>
    public abstract class ActionHost<TAction, TActionSettings> : IDisposable
    {
        public abstract TAction Action { get; }
        public abstract bool IsRoutable { get; }
        public abstract bool BuildOrEditAction(TActionSettings actionSettings);

        public abstract bool ProcessesSettings(TActionSettings actionSettings);

        public void Dispose()
        {
            Dispose(true);
        }

        public abstract bool DestroyAction();

        protected ActionHost()
        { }

        protected virtual void Dispose(bool disposing)
        { }
    }
}

namespace IOActionManagement
{
    /// <summary>
    /// Holds actions keyed by Uid, plus a second list kept sorted by SortOn so Actions can hand out
    /// ordered copies. Both collections change together under syncRoot.
    /// </summary>
    internal abstract class ActionRegistry<TAction> where TAction : PRIRORA.TalbeVik.ActionBase
    {
        private readonly object syncRoot = new object();
        private readonly System.Collections.Generic.Dictionary<int, TAction> actionsById = new System.Collections.Generic.Dictionary<int, TAction>();
        /// <summary>
        /// Holds the same objects as actionsById and is re-sorted after every Register and
        /// Unregister, so reads never need to sort.
        /// </summary>
        private readonly System.Collections.Generic.List<TAction> sortedActions = new System.Collections.Generic.List<TAction>();

        protected ActionRegistry() { }

        /// <summary>
        /// Returns a new array copied under the lock, so callers can iterate it while other threads
        /// register or unregister.
        /// </summary>
        protected TAction[] Actions
        {
            get
            {
                lock (syncRoot)
                {
                    return sortedActions.ToArray();
                }
            }
        }

        /// <summary>
        /// A duplicate uid throws ArgumentException before either collection changes, which keeps
        /// the dictionary and list in step. OnRegistered runs after the lock is released, so an
        /// override does not run while holding syncRoot.
        /// </summary>
        public void Register(TAction action)
        {
            lock (syncRoot)
            {
                if (actionsById.ContainsKey(action.Uid))
                {
                    throw new ArgumentException("An action of provided ID has already been registered", "action");
                }

                actionsById.Add(action.Uid, action);
                sortedActions.Add(action);
                // List.Sort is not stable, so actions with equal SortOn may change their relative
                // order after any registration.
                SortActions();
            }

            OnRegistered(action);
        }

        protected virtual void OnRegistered(TAction action)
        { }

        /// <summary>
        /// An unknown uid returns quietly without calling OnUnregistered. Otherwise the action
        /// leaves both collections and the hook runs outside the lock.
        /// </summary>
        public void Unregister(int uid)
        {
            TAction action;

            lock (syncRoot)
            {
                if (!actionsById.ContainsKey(uid))
                {
                    return;
                }

                action = actionsById[uid];
                actionsById.Remove(action.Uid);
                sortedActions.Remove(action);
                SortActions();
            }

            OnUnregistered(action);
        }

        protected virtual void OnUnregistered(TAction action)
        { }

        public bool Contains(int uid)
        {
            lock (syncRoot)
            {
                return actionsById.ContainsKey(uid);
            }
        }

        /// <summary>
        /// Returns default, which is null for these reference-type actions, when uid is absent. The
        /// ContainsKey check and the indexer run under the same lock, so no removal can slip
        /// between them.
        /// </summary>
        public TAction Get(int uid)
        {
            TAction result;
            lock (syncRoot)
            {
                TAction found;
                if (!actionsById.ContainsKey(uid))
                {
                    result = default;
                    found = result;
                }
                else
                {
                    found = actionsById[uid];
                }
                result = found;
            }
            return result;
        }

        private void SortActions()
        {
            // Ordering comes from CompareTo on SortOn, so that value's type decides the list
            // order.
            sortedActions.Sort((first, second) => first.SortOn.CompareTo(second.SortOn));
        }
    }
}

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// Binds one host to at most one InputAction. syncRoot serializes building, editing, deleting
    /// and reading that action, and the fire handler given at construction is the one new actions
    /// call.
    /// </summary>
    public abstract class InputActionHost : ActionHost<InputAction, InputActionEventArgs>
    {
        private InputAction action;
        /// <summary>
        /// Set by the constructor and cleared to null by Dispose. A null handler makes
        /// BuildOrEditAction refuse to build.
        /// </summary>
        private InputAction.FireHandler fireHandler;
        internal abstract ITriggerSignalDest TriggerSignalDest { get; }

        private readonly object syncRoot = new object();
        protected InputActionHost(InputAction.FireHandler fireHandler)
        {
            FireHandler = fireHandler;
        }

        private InputAction.FireHandler FireHandler
        {
            get
            {
                return fireHandler;
            }
            set
            {
                fireHandler = value;
            }
        }

        public sealed override InputAction Action
        {
            get
            {
                return action;
            }
        }

        private void SetAction(InputAction inputAction)
        {
            action = inputAction;
        }

        /// <summary>
        /// Null settings throw ArgumentNullException, and settings the subclass rejects through
        /// ProcessesSettings throw ArgumentException; both checks run before the lock. Returns
        /// false only when Dispose has cleared the handler.
        /// </summary>
        public sealed override bool BuildOrEditAction(InputActionEventArgs inputActionSettings)
        {
            if (inputActionSettings == null)
            {
                throw new ArgumentNullException("inputActionSettings");
            }

            if (!ProcessesSettings(inputActionSettings))
            {
                throw new ArgumentException("Can not process " + inputActionSettings.GetType());
            }

            lock (syncRoot)
            {
                if (FireHandler == null)
                {
                    return false;
                }

                // With no action yet, Create assigns a fresh uid and registers the action with
                // this host's handler. Otherwise Edit rebuilds under the existing uid and keeps
                // the handler stored on the old action.
                SetAction(Action == null ? InputActionManager.Create(inputActionSettings, FireHandler) : InputActionManager.Edit(Action.Uid, inputActionSettings));
                return true;
            }
        }

        public override bool DestroyAction()
        {
            lock (syncRoot)
            {
                return DeleteAction();
            }
        }

        /// <summary>
        /// Callers must hold syncRoot. Returns false when there is nothing to delete; otherwise it
        /// unregisters by uid and clears the field, so a later BuildOrEditAction creates a new
        /// action.
        /// </summary>
        private bool DeleteAction()
        {
            if (Action == null)
            {
                return false;
            }

            InputActionManager.Delete(Action.Uid);
            SetAction(null);
            return true;
        }

        /// <summary>
        /// The action reference is copied under the lock, but ShouldFire and Fire run outside it,
        /// so a slow handler does not block BuildOrEditAction or DestroyAction. The copied action
        /// can still fire after another thread has replaced it.
        /// </summary>
        protected void ProcessActivity(InputDataEventArgs inputActivityEventArgs)
        {
            InputAction currentAction;
            lock (syncRoot)
            {
                currentAction = Action;
            }

            if (currentAction != null && currentAction.ShouldFire(inputActivityEventArgs.Data))
            {
                currentAction.Fire(inputActivityEventArgs);
            }
        }

        /// <summary>
        /// Only the disposing path clears state, and the finalizer path returns early. FireHandler
        /// is cleared first, so a BuildOrEditAction waiting on the lock then returns false instead
        /// of recreating the action.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                {
                    return;
                }

                lock (syncRoot)
                {
                    FireHandler = null;
                    DeleteAction();
                }
            }
            finally
            {
                // Runs even if DeleteAction throws, so the base cleanup always happens.
                base.Dispose(disposing);
            }
        }
    }
}

namespace PRIRORA.IOActionManagement
{
    using Severity;
    using TalbeVik.InputActionLib;
    using System.Diagnostics;
    using NetworkTypes.InputActionLib;


    /// <summary>
    /// Static front end that routes each operation to one of four per-type ExitEmulator registries.
    /// Create and Edit choose the registry by the settings' runtime type, while lookups and deletes
    /// choose it by which registry holds the uid.
    /// </summary>
    public static class InputActionManager
    {
        /// <summary>
        /// Uids count down from int.MaxValue, for example 2147483647, then 2147483646. The
        /// decrement is atomic, so concurrent Create calls each receive a distinct uid.
        /// </summary>
        private static int nextUid = int.MaxValue;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("InputActionManager", SourceLevels.All);

        /// <summary>
        /// Returns null and logs an error when no registry holds uid.
        /// </summary>
        public static InputAction GetInputAction(int uid)
        {
            ActionType actionType = GetActionType(uid);
            switch (actionType)
            {
                case ActionType.Timecode:
                    return global::IOActionManagement.TimecodeInputActionManager.ExitEmulator.Get(uid);
                case ActionType.Midi:
                    return global::IOActionManagement.MidiInputActionManager.ExitEmulator.Get(uid);
                case ActionType.Gpio:
                    return global::IOActionManagement.GpiInputActionManager.ExitEmulator.Get(uid);
                case ActionType.Event:
                    return global::IOActionManagement.EventInputActionManager.ExitEmulator.Get(uid);
                default:
                    trace.TraceEvent(TraceEventType.Error, 0, "Unknown type of input action {0}", actionType);
                    return null;
            }
        }

        public static InputAction Create(InputActionEventArgs args, InputAction.FireHandler handle)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // The uid is drawn before the type check, so a call with unknown settings still
            // consumes a uid and returns null.
            int uid = NextUid();
            ActionType actionType = GetActionType(args);
            switch (actionType)
            {
                case ActionType.Timecode:
                    // The as cast cannot yield null here, because GetActionType has already
                    // matched this exact type.
                    TimecodeInputAction timecodeAction = CreateAction(uid, args as TimecodeInputActionEventArgs, handle);
                    global::IOActionManagement.TimecodeInputActionManager.ExitEmulator.Register(timecodeAction);
                    return timecodeAction;
                case ActionType.Midi:
                    MidiInputAction midiAction = CreateAction(uid, args as MidiInputActionEventArgs, handle);
                    global::IOActionManagement.MidiInputActionManager.ExitEmulator.Register(midiAction);
                    return midiAction;
                case ActionType.Gpio:
                    GpiInputAction gpiAction = CreateAction(uid, args as GpioInputActionEventArgs, handle);
                    global::IOActionManagement.GpiInputActionManager.ExitEmulator.Register(gpiAction);
                    return gpiAction;
                case ActionType.Event:
                    EventInputAction eventAction = CreateAction(uid, args as EventInputActionEventArgs, handle);
                    global::IOActionManagement.EventInputActionManager.ExitEmulator.Register(eventAction);
                    return eventAction;
                default:
                    trace.TraceEvent(TraceEventType.Error, 0, "Add: unknown type of input action {0}", args);
                    return null;
            }
        }

        /// <summary>
        /// An unregistered uid falls to default and is only logged. GetActionType runs again for
        /// the message and yields Unknown.
        /// </summary>
        public static void Delete(int uid)
        {
            switch (GetActionType(uid))
            {
                case ActionType.Timecode:
                    global::IOActionManagement.TimecodeInputActionManager.ExitEmulator.Unregister(uid);
                    break;
                case ActionType.Midi:
                    global::IOActionManagement.MidiInputActionManager.ExitEmulator.Unregister(uid);
                    break;
                case ActionType.Gpio:
                    global::IOActionManagement.GpiInputActionManager.ExitEmulator.Unregister(uid);
                    break;
                case ActionType.Event:
                    global::IOActionManagement.EventInputActionManager.ExitEmulator.Unregister(uid);
                    break;
                default:
                    trace.TraceEvent(TraceEventType.Error, 0, "Delete: unknown type of input action {0}", GetActionType(uid));
                    break;
            }
        }

        /// <summary>
        /// The registry is chosen from args, so an edit succeeds only when uid is already
        /// registered under the same type. A uid held by another type, or an unknown uid, leaves
        /// every registry unchanged and returns null. Between Unregister and Register the uid is
        /// briefly absent, so a concurrent Get can see null.
        /// </summary>
        public static InputAction Edit(int uid, InputActionEventArgs args)
        {
            InputAction.FireHandler fireHandler;

            switch (GetActionType(args))
            {
                case ActionType.Timecode:
                    // The handler comes from the old action, so the rebuilt action keeps firing to
                    // the same handler under the same uid.
                    global::IOActionManagement.TimecodeInputActionManager.ExitEmulator.Unregister(uid, out fireHandler);
                    if (fireHandler != null)
                    {
                        TimecodeInputAction timecodeAction = CreateAction(uid, args as TimecodeInputActionEventArgs, fireHandler);
                        global::IOActionManagement.TimecodeInputActionManager.ExitEmulator.Register(timecodeAction);
                        return timecodeAction;
                    }
                    break;
                case ActionType.Midi:
                    global::IOActionManagement.MidiInputActionManager.ExitEmulator.Unregister(uid, out fireHandler);
                    if (fireHandler != null)
                    {
                        MidiInputAction midiAction = CreateAction(uid, args as MidiInputActionEventArgs, fireHandler);
                        global::IOActionManagement.MidiInputActionManager.ExitEmulator.Register(midiAction);
                        return midiAction;
                    }
                    break;
                case ActionType.Gpio:
                    global::IOActionManagement.GpiInputActionManager.ExitEmulator.Unregister(uid, out fireHandler);
                    if (fireHandler != null)
                    {
                        GpiInputAction gpiAction = CreateAction(uid, args as GpioInputActionEventArgs, fireHandler);
                        global::IOActionManagement.GpiInputActionManager.ExitEmulator.Register(gpiAction);
                        return gpiAction;
                    }
                    break;
                case ActionType.Event:
                    global::IOActionManagement.EventInputActionManager.ExitEmulator.Unregister(uid, out fireHandler);
                    if (fireHandler != null)
                    {
                        EventInputAction eventAction = CreateAction(uid, args as EventInputActionEventArgs, fireHandler);
                        global::IOActionManagement.EventInputActionManager.ExitEmulator.Register(eventAction);
                        return eventAction;
                    }
                    break;
                default:
                    trace.TraceEvent(TraceEventType.Error, 0, "Edit: unknown type of input action {0}", args);
                    break;
            }

            return null;
        }

        /// <summary>
        /// Changes the live action in place without rebuilding it. An unknown uid is ignored
        /// silently, and SetOneShot below behaves the same way.
        /// </summary>
        public static void SetArmed(int uid, bool armed)
        {
            InputAction action = GetInputAction(uid);
            if (action != null)
            {
                action.Armed = armed;
            }
        }

        public static void SetOneShot(int uid, bool oneShot)
        {
            InputAction action = GetInputAction(uid);
            if (action != null)
            {
                action.OneShot = oneShot;
            }
        }

        /// <summary>
        /// Settings of a class outside these four, or null settings, yield Unknown, because an is
        /// check on null is false.
        /// </summary>
        private static ActionType GetActionType(InputActionEventArgs settings)
        {
            if (settings is TimecodeInputActionEventArgs)
            {
                return ActionType.Timecode;
            }

            if (settings is MidiInputActionEventArgs)
            {
                return ActionType.Midi;
            }

            if (settings is GpioInputActionEventArgs)
            {
                return ActionType.Gpio;
            }

            if (settings is EventInputActionEventArgs)
            {
                return ActionType.Event;
            }

            return ActionType.Unknown;
        }

        /// <summary>
        /// Registries are probed in this fixed order, and the first one holding uid wins. All four
        /// types draw uids from one shared counter, so Create never gives two registries the same
        /// uid.
        /// </summary>
        private static ActionType GetActionType(int uid)
        {
            if (global::IOActionManagement.TimecodeInputActionManager.ExitEmulator.Contains(uid))
            {
                return ActionType.Timecode;
            }

            if (global::IOActionManagement.MidiInputActionManager.ExitEmulator.Contains(uid))
            {
                return ActionType.Midi;
            }

            if (global::IOActionManagement.GpiInputActionManager.ExitEmulator.Contains(uid))
            {
                return ActionType.Gpio;
            }

            if (global::IOActionManagement.EventInputActionManager.ExitEmulator.Contains(uid))
            {
                return ActionType.Event;
            }

            return ActionType.Unknown;
        }

        private static int NextUid()
        {
            // Interlocked.Decrement returns the new value, so adding 1 gives the value before the
            // decrement. For example, the first call moves nextUid from 2147483647 to 2147483646
            // and returns 2147483647.
            return System.Threading.Interlocked.Decrement(ref nextUid) + 1;
        }

        /// <summary>
        /// Each overload throws ArgumentNullException on null settings. It copies Armed and OneShot
        /// into the new action along with the type's trigger value.
        /// </summary>
        private static TimecodeInputAction CreateAction(int uid, TimecodeInputActionEventArgs settings, InputAction.FireHandler fireHandler)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            return new TimecodeInputAction(uid, settings.Timecode, fireHandler, settings.Armed, settings.OneShot);
        }

        private static MidiInputAction CreateAction(int uid, MidiInputActionEventArgs settings, InputAction.FireHandler fireHandler)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Only the MIDI action also takes RespondToAllChannels from its settings.
            return new MidiInputAction(uid, settings.Message, fireHandler, settings.Armed, settings.OneShot, settings.RespondToAllChannels);
        }

        private static GpiInputAction CreateAction(int uid, GpioInputActionEventArgs settings, InputAction.FireHandler fireHandler)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            return new GpiInputAction(uid, settings.Message, fireHandler, settings.Armed, settings.OneShot);
        }

        private static EventInputAction CreateAction(int uid, EventInputActionEventArgs settings, InputAction.FireHandler fireHandler)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            return new EventInputAction(uid, settings.Message, fireHandler, settings.Armed, settings.OneShot);
        }

        /// <summary>
        /// Unknown is declared first, so it is the enum's default value.
        /// </summary>
        private enum ActionType
        {
            Unknown,
            Timecode,
            Midi,
            Gpio,
            Event
        }
    }
}

namespace IOActionManagement
{
    /// <summary>
    /// Adds an Unregister overload that hands back the removed action's fire handler, which
    /// InputActionManager.Edit needs to rebuild an action.
    /// </summary>
    internal abstract class InputActionRegistry<TInputAction> : ActionRegistry<TInputAction> where TInputAction : PRIRORA.TalbeVik.InputActionLib.InputAction
    {
        protected InputActionRegistry() : base()
        {
        }

        /// <summary>
        /// fireHandler is null when uid is absent, and Edit reads that as nothing to rebuild. Get
        /// and Unregister each take the lock separately, so the pair is not atomic.
        /// </summary>
        public void Unregister(int uid, out PRIRORA.TalbeVik.InputActionLib.InputAction.FireHandler fireHandler)
        {
            TInputAction action = Get(uid);
            if (action == null)
            {
                fireHandler = null;
                return;
            }

            // The handler is read before removal, because afterwards the action can no longer be
            // reached through this registry.
            fireHandler = action.GetFireHandler();
            Unregister(uid);
        }
    }
}
