/*
 * Keeps one generic function's value in step with snapshots, live input and dynamic automation.
 * When a value changes, StoreEvent works out where it came from: a snapshot recall, automation
 * playback or anything else. Only values from elsewhere cancel a pending fire, and the method may
 * forward the value to the automated entity. Recalls follow a fixed order. PrepareForFire clears
 * the current memento and arms the fire. A memento's InjectIncoming or SetCurrentMemento then
 * chooses the target, and Fire or FireToCrossfade plays it out through PlayoutValue, which honours
 * the block and suspend state. Static registries hold the automator and the per-name upgraders and
 * downgraders that nested mementos call while a snapshot is upgraded or downgraded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

using ProtoBuf;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Snapshot storable for automatable functions. Like a Snapshottable but it is also Automatable
    /// </summary>
    public class SnapshotStorageGenericStorage : StorageGenericStorage, ISnapshottable
    {
        #region Variables - Preset

        // Debugging
        private static string s_debugGenericStorageengineName = "FaderGain";
        private static AssignerRegularity s_debugGenericStorageRegularity = AssignerRegularity.Network;
        private static int s_debugGenericStorageRegular = -1;
        private static int s_debugGenericStorageIndex = -1;
        /// <summary>
        /// Verbose tracing on this source is also the switch that every ShouldTrace check below
        /// tests before it builds a DebugMe string.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SnapshotStorageGenericStorage");

        #endregion

        #region Variables - constructor
        /// <summary>
        /// Memento for this function in the current snapshot. It is set by a memento's
        /// InjectIncoming or SetCurrentMemento and by some store modes, cleared by PrepareForFire,
        /// ClearCurrentMemento or MementoGoing, and read by Fire to pick the recall target.
        /// </summary>
        protected SnapshotGenericStorageMemento m_currentMemento;
        /// <summary>
        /// Memento for this function in the snapshot being edited. The modify store modes update it
        /// in place, or create it and add it, and FireEditMemento plays it out.
        /// </summary>
        protected SnapshotGenericStorageMemento m_editMemento;
        /// <summary>
        /// Set by PrepareForFire only when recall is allowed. Any value whose origin is neither a
        /// recall nor automation playback clears it, so a user move between prepare and fire
        /// cancels this function's recall.
        /// </summary>
        protected bool m_somethingToFire;
        /// <summary>
        /// AutoSection in which this SnapshotStorageGenericStorage was created
        /// </summary>
        protected readonly AutoSection m_autoSection;
        #endregion

        #region Variables - Storage
        /// <summary>
        /// When true, PlayoutValue drops values completely, even while suspended, so the held value
        /// is not replaced either.
        /// </summary>
        private bool m_blockPlayout;
        /// <summary>
        /// A non-null value means storage is suspended. It holds the value to apply on resume, and
        /// PlayoutValue keeps overwriting it with the latest incoming value.
        /// </summary>
        private ValueEventArgs m_suspendedStorageValue;
        /// <summary>
        /// A single static lock shared by all instances. It guards only the reads and writes of
        /// m_suspendedStorageValue inside PlayoutValue and SetSuspendStorage.
        /// </summary>
        private static readonly object s_suspendLock = new object();
        /// <summary>
        /// Both flags start true and are replaced by SetFilter. A filter passed straight to
        /// StoreInSnapshot or PendingChanges overrides m_storeAllowed for that call only.
        /// </summary>
        protected bool m_storeAllowed = true;
        protected bool m_recallAllowed = true;
        #endregion

        /// <summary>
        /// Stays null unless RegisterForDynamicAutomationIfRequired decides to automate this
        /// function. Every automation path checks it for null first.
        /// </summary>
        private IAutomatedEntity m_automatedEntity;
        /// <summary>
        /// A per-instance override of the automation decision. The constructor adds it and
        /// RegisterForDynamicAutomationIfRequired reads it once and removes it. It is static and
        /// locked on itself because instances may be created and registered on different threads.
        /// </summary>
        private static readonly Dictionary<SnapshotStorageGenericStorage, bool> s_dynamicallyAutomatedGenericStorages = new Dictionary<SnapshotStorageGenericStorage, bool>();

        /// <summary>
        /// Set once through RegisterGenericStorageAutomator. While it is null, no storage becomes
        /// automated and StoreEvent cannot detect the automation playback thread.
        /// </summary>
        private static IGenericStorageAutomator s_genericStorageAutomator;

        /// <summary>
        /// Defaults to false. When true, a recall whose value already equals the current value
        /// still sends that value to the automated entity.
        /// </summary>
        private static bool s_sceneRecallAlwaysAppliesDynamicAutomationWrite = false;

        #region Event declaration

        /// <summary>
        /// Backing delegate for the UserInput event. The add and remove accessors update it with a
        /// compare-and-swap loop instead of a lock.
        /// </summary>
        private EventHandler userOperatedHandler;

        #endregion

        /// <summary>
        /// Managed thread id recorded by the last PrepareForFire. StoreEvent compares it with the
        /// calling thread to classify values that carry no origin.
        /// </summary>
        private int
            m_prepareForFireThreadId;

        /// <summary>
        /// Initialize our diagnostics and CmdInterp.
        /// </summary>
        static SnapshotStorageGenericStorage()
        {
            // The static constructor runs once, before the first use of the type. It builds a
            // "Generic" command level with the debug filter commands and nests it under the "AUTO"
            // level, which is created if it does not exist yet.
            CmdLevel level = new CmdLevel("Generic", "SnapshotStorageGenericStorage diagnostics");
            level.AddCmd(new Cmd("Name", "<name> Set name of function to debug",
                       new CmdArgsDelegate(HandleCmdSnapshotStorageGenericStoragename), new Argument[] {
                        new MandatoryArgument("name","Name of function to debug") }));

            level.AddCmd(new Cmd("Regularity", "<regularity> Set regularity of function to debug",
                       new CmdArgsDelegate(HandleCmdSnapshotStorageGenericStorageRegularity), new Argument[] {
                        new MandatoryArgument("regularity","Regularity of function to debug") }));

            // The optional argument lets the operator clear the filter. The handler sets -1 (all)
            // when the argument is absent.
            level.AddCmd(new Cmd("Regular", "[regular] Set regular of function to debug (none for all regulars)",
                       new CmdArgsDelegate(HandCmdSnapshotStorageGenericStorageRegular), new Argument[] {
                        new OptionalArgument("regular","Regular of function to debug (none for all regulars)") }));

            level.AddCmd(new Cmd("Index", "[index] Set index of function to debug (none for all indexes)",
                       new CmdArgsDelegate(HandleCmdSnapshotStorageGenericStorageIndex), new Argument[] {
                        new OptionalArgument("index","Index of assigner function to debug (none for all indexes)") }));

            level.AddCmd(new Cmd("Show", "Show the function currently being debugged (if tracing is on for SnapshotStorageGenericStorage)",
                       new CmdDelegate(ShowDebugInfo)));

            // FindOrAddLevel lets other classes share the same "AUTO" level without creating
            // duplicates.
            Singleton<Interp>.Instance.FindOrAddLevel("AUTO", "Automation diagnostics").AddCmd(level);
        }

        /// <summary>
        /// Ctor where the GenericFunction is passed in.
        /// </summary>
        /// <param name="genericFunction">Originating generic function</param>
        /// <param name="autoSection">AutoSection - all storage objects should belong somewhere!</param>
        /// <param name="dynamicallyAutomateValue">Optional flag. If set, it decides whether this storage object is dynamically
        /// automated, bypassing the normal check for the entire automation section.</param>
        public SnapshotStorageGenericStorage(GenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null)
            : base(genericFunction)
        {
            // The section is fixed for the object's lifetime. Mementos copy it when they are built
            // or reconnected, and filters use it to decide store and recall.
            m_autoSection = autoSection;
            // The override is recorded only when the caller supplies one and the option supports
            // dynamic automation. Otherwise the value is ignored and the section-wide default
            // applies later.
            if (dynamicallyAutomateValue != null && Options.Options.SupportsDynamicAutomation)
            {
                lock (s_dynamicallyAutomatedGenericStorages)
                {
                    // Dictionary.Add would throw on a duplicate key, but the key is a newly built
                    // instance, so it cannot already be present.
                    s_dynamicallyAutomatedGenericStorages.Add(this, dynamicallyAutomateValue.Value);
                }
            }
        }

        public AutoSection AutoSection
        {
            get
            {
                return m_autoSection;
            }
        }

        /// <summary>
        /// Whether storage is currently suspended, i.e. a value is being held instead of played out.
        /// </summary>
        public bool SuspendStorage
        {
            get
            {
                // Reads the held value without taking s_suspendLock, so the result reflects the
                // state at that moment only.
                return m_suspendedStorageValue != null;
            }
        }

        /// <summary>
        /// A process-wide setting read by InformSnapshotOfChangeWhenOriginateValueIsTheSame for
        /// every instance.
        /// </summary>
        public static bool SceneRecallAlwaysAppliesDynamicAutomationWrite
        {
            get { return s_sceneRecallAlwaysAppliesDynamicAutomationWrite; }
            set { s_sceneRecallAlwaysAppliesDynamicAutomationWrite = value; }
        }

        public static void RegisterGenericStorageAutomator(IGenericStorageAutomator genericStorageAutomator)
        {
            // Asserts that registration happens once. The assignment still runs afterwards, so a
            // second call replaces the automator if the assert does not stop execution.
            PriroraAssert.Assert(s_genericStorageAutomator == null, "Multiple calls to SnapshotStorageGenericStorage.RegisterGenericStorageAutomator");
            s_genericStorageAutomator = genericStorageAutomator;
        }

        #region Diagnostics

        /// <summary>
        /// Show the current debugging status and send it to the Console.
        /// </summary>
        private static void ShowDebugInfo()
        {
            // Prints -1 as "-1 (ALL)" so the wildcard meaning is visible. The numbers use the
            // invariant culture.
            Console.WriteLine("Debugging \"{0}\" {1} Regular:{2} Index:{3}", s_debugGenericStorageengineName, s_debugGenericStorageRegularity, s_debugGenericStorageRegular == -1 ? "-1 (ALL)" : s_debugGenericStorageRegular.ToString(CultureInfo.InvariantCulture), s_debugGenericStorageIndex == -1 ? "-1 (ALL)" : s_debugGenericStorageIndex.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Set the name of the function to debug.
        /// </summary>
        /// <param name="args"></param>
        private static void HandleCmdSnapshotStorageGenericStoragename(UserArgumentValues args)
        {
            args.GetValueForArgument("name", out s_debugGenericStorageengineName);
            ShowDebugInfo();
        }

        /// <summary>
        /// Set the regularity of the function to debug.
        /// </summary>
        /// <param name="args"></param>
        private static void HandleCmdSnapshotStorageGenericStorageRegularity(UserArgumentValues args)
        {
            // Parses the argument text into an AssignerRegularity. DebugMe compares that value
            // exactly, because regularity has no wildcard in the debug filter.
            args.GetEnumValueForArgument<AssignerRegularity>("regularity", out s_debugGenericStorageRegularity);
            ShowDebugInfo();
        }

        /// <summary>
        /// Set the regular of the function to debug.
        /// </summary>
        /// <param name="args"></param>
        private static void HandCmdSnapshotStorageGenericStorageRegular(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("regular"))
            {
                // GetInt32ValueForArgument writes directly into the static filter field, so the
                // next DebugMe call uses the new regular.
                args.GetInt32ValueForArgument("regular", out s_debugGenericStorageRegular);
            }
            else
            {
                s_debugGenericStorageRegular = -1;
            }

            ShowDebugInfo();
        }

        /// <summary>
        /// Set the index of the function to debug.
        /// </summary>
        /// <param name="args"></param>
        private static void HandleCmdSnapshotStorageGenericStorageIndex(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("index"))
            {
                args.GetInt32ValueForArgument("index", out s_debugGenericStorageIndex);
            }
            else
            {
                s_debugGenericStorageIndex = -1;
            }

            ShowDebugInfo();
        }

        #endregion

        /// <summary>
        /// Call this after construction, once the function's regularity is known. Automation is
        /// considered only for regularities the automator automates by default. Within them, a
        /// constructor override wins over the section default. For example, an override of false
        /// gives no automated entity even when the section would be automated.
        /// </summary>
        public void RegisterForDynamicAutomationIfRequired()
        {
            if (s_genericStorageAutomator != null && s_genericStorageAutomator.RegularityShouldBeAutomatedByDefault(GenericFunction.GenericAssignerFunction.Regularity))
            {
                bool automate;
                bool haveValueFromStaticDictionary = false;
                lock (s_dynamicallyAutomatedGenericStorages)
                {
                    // The override is consumed here, so a second call falls back to the section
                    // default. If the regularity gate above fails, the entry is never looked up or
                    // removed.
                    if (s_dynamicallyAutomatedGenericStorages.TryGetValue(this, out automate))
                    {
                        s_dynamicallyAutomatedGenericStorages.Remove(this);
                        haveValueFromStaticDictionary = true;
                    }
                }

                if (!haveValueFromStaticDictionary)
                {
                    automate = s_genericStorageAutomator.AutoSectionShouldBeAutomatedByDefault(m_autoSection);
                }

                if (automate)
                {
                    // The automator builds the entity from this storage. From then on, StoreEvent,
                    // PlayoutValue and the crossfade path feed it values.
                    m_automatedEntity = s_genericStorageAutomator.BuildAutomatedEntity(this);
                }
            }
        }

        /// <summary>
        /// Called by the debug system to get a string.
        /// </summary>
        /// <returns>The name, regularity, regular, and index.</returns>
        private string GetDebugDescription()
        {
            // Produces text such as "Name" Regularity Regular (Index). It is used in traces and in
            // ToString.
            StringBuilder sb = new StringBuilder();
            sb.Append("\"").Append(GenericFunction.GenericAssignerFunction.Name).Append("\" ");
            sb.Append(GenericFunction.GenericAssignerFunction.Regularity).Append(" ");
            sb.Append(GenericFunction.GenericAssignerFunction.Regular).Append(" (");
            sb.Append(GenericFunction.GenericAssignerFunction.Index).Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Called by the debugging system to return a string.
        /// </summary>
        /// <returns>GetDebugDescription() appended to the base class</returns>
        public override string ToString()
        {
            return "" + base.ToString() + "{" + GetDebugDescription() + "}";
        }

        /// <summary>
        /// Send debugging info with the SnapshotStorageGenericStorage trace source.
        /// </summary>
        /// <param name="mess"></param>
        protected void DebugMe(string mess)
        {
            // The checks are nested so the cheap enum and integer comparisons run before the
            // ordinal name comparison. Callers check ShouldTrace first, so the message string is
            // only built when verbose tracing is on.
            if (GenericFunction.GenericAssignerFunction.Regularity == s_debugGenericStorageRegularity)
            {
                if ((GenericFunction.GenericAssignerFunction.Regular == s_debugGenericStorageRegular) || (s_debugGenericStorageRegular == -1))
                {
                    if ((GenericFunction.GenericAssignerFunction.Index == s_debugGenericStorageIndex) || (s_debugGenericStorageIndex == -1))
                    {
                        if (string.Equals(GenericFunction.GenericAssignerFunction.Name, s_debugGenericStorageengineName, StringComparison.Ordinal))
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} (suspend {1}): \"{2}\"", GetDebugDescription(), SuspendStorage, mess);
                        }
                    }
                }
            }
        }

        #region Storage functions

        /// <summary>
        /// Called by this generic storage's owner object when the value has changed.
        /// </summary>
        /// <param name="ungroupedVal">The new value.</param>
        /// <param name="valueOrigin">Indicated whether this is a standard storage, or whether the value
        /// has originated from a snapshot recall or DA. This optional parameter defaults to NONE, in which
        /// case we can check simple properties like playback thread ID to determine origin.</param>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // When no origin is given, it is inferred from the thread. The thread that last ran
            // PrepareForFire counts as a recall, and the automator's playback thread counts as
            // automation playback. Any other thread keeps None, which falls to the default case
            // below.
            if (valueOrigin == FunctionNewValueOrigin.None)
            {
                // The recorded thread id is not reset after Fire. It stays in effect until the
                // next PrepareForFire records a new one.
                if (IsPreparedForFireOnThisThread)
                {
                    valueOrigin = FunctionNewValueOrigin.SnapshotRecall;
                }
                else
                {
                    // The null-conditional leaves the thread id null when no automator is
                    // registered, so automation playback can only be reported explicitly by the
                    // caller.
                    int? dynamicAutomationThread = s_genericStorageAutomator?.PlaybackThreadId;
                    if (dynamicAutomationThread != null && dynamicAutomationThread == Thread.CurrentThread.ManagedThreadId)
                    {
                        valueOrigin = FunctionNewValueOrigin.DynamicAutomationPlayback;
                    }
                }
            }

            bool raiseUserInput = true;
            // For example, a value from the automation thread raises UserInput but keeps
            // m_somethingToFire. A value with origin None or Unknown from a user thread raises
            // UserInput and clears it.
            switch (valueOrigin)
            {
                case FunctionNewValueOrigin.SnapshotRecall:
                    // a snapshot recall does not stop a snapshot fire and is not reported as user input
                    raiseUserInput = false;
                    break;

                case FunctionNewValueOrigin.DynamicAutomationPlayback:
                    // DA messages do not stop a snapshot fire
                    break;

                default:
                    // any other new value cancels a pending snapshot fire
                    m_somethingToFire = false;
                    break;
            }

            if (raiseUserInput)
            {
                OnUserInput(this, ungroupedVal);
            }

            // The value is sent to automation when it is not automation playback, or when it is
            // playback that did not come through PlayoutValue's Loading window while the entity is
            // writing. Nothing is added while suspended, because the held value, not the live one,
            // is what will be kept.
            if (m_automatedEntity != null)
            {
                if (valueOrigin != FunctionNewValueOrigin.DynamicAutomationPlayback || (!Loading && m_automatedEntity.InWrite()))
                {
                    if (m_suspendedStorageValue == null)
                    {
                        m_automatedEntity.AddEvent(ungroupedVal, false);
                    }
                }
            }
        }

        /// <summary>
        /// Plays out a value to the generic function unless playout is blocked. While storage is suspended
        /// the value is held instead and played out on resume.
        /// </summary>
        /// <param name="ungroupedVal">Value to apply to generic function</param>
        /// <param name="valueOrigin">The origin of the new value.</param>
        protected void PlayoutValue(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            // The block check comes before the lock, so a blocked value never touches the held
            // value either.
            if (m_blockPlayout)
            {
                return;
            }

            bool playout = false;
            lock (s_suspendLock)
            {
                // While suspended, the newest value replaces the held one. For example, if values
                // 3 and then 5 arrive during a suspension, resume applies 5.
                if (m_suspendedStorageValue != null)
                {
                    m_suspendedStorageValue = ungroupedVal;
                }
                else
                {
                    playout = true;
                }
            }

            if (playout)
            {
                // Equal values are not sent on, which avoids a redundant SetUngroupedValue and its
                // StoreEvent. For a recall, the automated entity may still need to be told about
                // the value.
                if (!GenericFunction.CurrentUngroupedValue.Equals(ungroupedVal))
                {
                    Loading = true;
                    // Loading stays true across SetUngroupedValue so the resulting StoreEvent call
                    // knows the value came from playout; under dynamic automation playback it then
                    // adds no automation event unless the entity is writing. If SetUngroupedValue
                    // throws, Loading is left true.
                    GenericFunction.SetUngroupedValue(ungroupedVal, true, valueOrigin);          // this needs to support undo otherwise when user tries to undo settings this does not fire where it needs to
                    Loading = false;
                }
                else if (valueOrigin == FunctionNewValueOrigin.SnapshotRecall)
                {
                    // When a recalled value is already current, SetUngroupedValue and StoreEvent
                    // are skipped. This call gives the automated entity the chance to record the
                    // recall anyway.
                    InformSnapshotOfChangeWhenOriginateValueIsTheSame(ungroupedVal);
                }
            }
        }

        /// <summary>
        /// Called when a recalled value matches the current value, so nothing is played out. If scene recalls always
        /// write to dynamic automation, the value is still passed to the automated entity.
        /// </summary>
        /// <param name="value"></param>
        private void InformSnapshotOfChangeWhenOriginateValueIsTheSame(ValueEventArgs value)
        {
            // Both conditions are needed. Without an automated entity there is nowhere to send the
            // value, and without the static setting an unchanged recall is not written to
            // automation.
            if (m_automatedEntity != null && s_sceneRecallAlwaysAppliesDynamicAutomationWrite)
            {
                // if the scene recall always applies a write we must provide a playlist event if the scene recall value
                // matches our current value. not mandatory to use this setting, only if you have set scene recalls to
                // always write to dynamic automation
                m_automatedEntity.AddEvent(value, false);
            }
        }

        /// <summary>
        /// Suspend/resume storage. While suspended the current value is held; on resume the held value
        /// is played out to the generic function.
        /// </summary>
        /// <param name="suspend"></param>
        public void SetSuspendStorage(bool suspend)
        {
            // Repeated calls with the same state do nothing, so a second suspend does not
            // overwrite the held value with the live one.
            if (suspend != SuspendStorage)
            {
                if (suspend)
                {
                    lock (s_suspendLock)
                    {
                        // Capturing the live value here means GetUngroupedValueToUse,
                        // StoreInSnapshot and PendingChanges see the value at suspend time, plus
                        // any later PlayoutValue updates.
                        m_suspendedStorageValue = GenericFunction.CurrentUngroupedValue;
                    }
                }
                else
                {
                    // The held value is cleared only after SetUngroupedValue returns. Any
                    // StoreEvent caused by that call still sees storage as suspended and adds no
                    // automation event. Origin Unknown is not inferred, so if it reaches
                    // StoreEvent it clears a pending fire and raises UserInput.
                    Loading = true;
                    GenericFunction.SetUngroupedValue(m_suspendedStorageValue, false, FunctionNewValueOrigin.Unknown);
                    lock (s_suspendLock)
                    {
                        m_suspendedStorageValue = null;
                    }
                    Loading = false;
                }
            }
        }

        /// <summary>
        /// Blocks or unblocks playout of values to the generic function.
        /// </summary>
        /// <param name="blockPlayout"></param>
        public void SetBlockPlayout(bool blockPlayout)
        {
            // A plain field write with no lock. The next PlayoutValue call reads the new state.
            m_blockPlayout = blockPlayout;
        }

        public ISnapshotMemento GetMemento()
        {
            // The memento constructor clones the value, so a suspended function is captured with
            // its held value rather than its live one.
            return new SnapshotGenericStorageMemento(this, GetUngroupedValueToUse());
        }

        /// <summary>
        /// Event fired when a new value is stored, except for values coming from a snapshot recall.
        /// </summary>
        public event EventHandler UserInput
        {
            add
            {
                // A lock-free subscribe: combine the handler with the snapshot taken, then swap it
                // in only if the field still holds that snapshot. If another thread changed the
                // field in between, CompareExchange returns the newer delegate and the loop
                // retries from it.
                EventHandler previous = userOperatedHandler;
                EventHandler qualifiedHandler;
                do
                {
                    qualifiedHandler = previous;
                    EventHandler updatedHandler = (EventHandler)Delegate.Combine(qualifiedHandler, value);
                    previous = Interlocked.CompareExchange(ref userOperatedHandler, updatedHandler, qualifiedHandler);
                } while (previous != qualifiedHandler);
            }
            remove
            {
                // Same compare-and-swap pattern as add, using Delegate.Remove. Removing a handler
                // that was never added leaves the delegate unchanged and the loop ends after one
                // pass.
                EventHandler previous = userOperatedHandler;
                EventHandler qualifiedHandler;
                do
                {
                    qualifiedHandler = previous;
                    EventHandler updatedHandler = (EventHandler)Delegate.Remove(qualifiedHandler, value);
                    previous = Interlocked.CompareExchange(ref userOperatedHandler, updatedHandler, qualifiedHandler);
                } while (previous != qualifiedHandler);
            }
        }

        /// <summary>
        /// Raises the UserInput event.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">The new value</param>
        private void OnUserInput(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            EventHandler evt = userOperatedHandler;
            if (evt != null)
            {
                evt(sender, e);
            }
        }
        #endregion

        #region ISnapshottable Interface

        void ISnapshottable.ClearCurrentMemento()
        {
            // Clearing the current memento also disarms any pending fire, so a following Fire does
            // nothing until PrepareForFire runs again.
            m_currentMemento = null;
            m_somethingToFire = false;

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe("ClearCurrentMemento.");
            }
        }

        void ISnapshottable.ClearEditMemento()
        {
            m_editMemento = null;

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe("ClearEditMemento.");
            }
        }

        /// <summary>
        /// Returns the held value while storage is suspended, otherwise the function's current ungrouped value.
        /// </summary>
        /// <returns></returns>
        protected ValueEventArgs GetUngroupedValueToUse()
        {
            // A single read of the held value, falling back to the live value. All storing and
            // pending-change checks use this, so they reflect what will be applied after resume.
            return m_suspendedStorageValue ?? GenericFunction.CurrentUngroupedValue;
        }

        /// <summary>
        /// The default relative update behaves like an absolute modify: it overwrites or creates
        /// the edit memento with the current value. Derived classes can override it to apply the
        /// change in another way.
        /// </summary>
        protected virtual void RelativeUpdate(ISnapshot snapShot)
        {
            ValueEventArgs ungrouped = GetUngroupedValueToUse();
            if (m_editMemento != null)
            {
                // The value is cloned because the memento's setter stores the reference it is
                // given. Without the clone, later changes to the live value would alter the stored
                // snapshot.
                m_editMemento.Value = (ValueEventArgs)ungrouped.Clone();
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("Default StoreModifyRel: Modify: Current is [{0}] Snap is [{1}]", ungrouped, m_editMemento.Value));
                }
            }
            else
            {
                // The new memento becomes the edit memento, so the next relative or absolute
                // modify updates it instead of adding a second one.
                snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, ungrouped));
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("Default StoreModifyRel: Adding: Current is [{0}] Init is [{1}] modifyMemento[{2}]", ungrouped, GenericFunction.InitValue, m_editMemento.Value));
                }
            }
        }

        public ValueEventArgs GetFunctionInitValue()
        {
            return GenericFunction.InitValue;
        }

        public ValueEventArgs GetFunctionCurrentUngroupedValue()
        {
            return GenericFunction.CurrentUngroupedValue;
        }

        /// <summary>
        /// Returns null when the function is not dynamically automated.
        /// </summary>
        public IAutomatedEntity GetAutomatedEntity()
        {
            return m_automatedEntity;
        }

        public void ApplyAutomationPlayoutValue(ValueEventArgs recalledValue)
        {
            // The automation playback entry point. It goes through PlayoutValue, so blocking and
            // suspension apply. The automation origin means it does not cancel a pending snapshot
            // fire.
            PlayoutValue(recalledValue, FunctionNewValueOrigin.DynamicAutomationPlayback);
        }

        void ISnapshottable.StoreInSnapshot(ISnapshot snapShot, StoreMode storeMode, ISnapshotFilter filter)
        {
            // use the held value while storage is suspended, otherwise the current value
            ValueEventArgs ungrouped = GetUngroupedValueToUse();
            // The cached flag from SetFilter is used unless a filter is supplied. In that case the
            // filter's answer for this regular, regularity and section decides on its own.
            bool storeAllowed = m_storeAllowed;

            if (filter != null)
            {
                storeAllowed = filter.Store(
                    GenericFunction.GenericAssignerFunction.Regular,
                    GenericFunction.GenericAssignerFunction.Regularity, 
                    ((SnapshotStorageGenericStorage)GenericFunction.GenericStorage).m_autoSection);
            }

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe(string.Format("{0}: storeAllowed [{1}] ({2})", storeMode, storeAllowed, filter == null ? "No filter supplied" : "Using supplied filter"));
            }

            if (storeAllowed)
            {
                if (storeMode == StoreMode.StoreNewCurrent)
                {
                    // Values equal to InitValue are not stored, and in that case m_currentMemento
                    // becomes null. A later StoreUpdateCurrent then adds a memento once the value
                    // leaves its default.
                    SnapshotGenericStorageMemento track = null;
                    if (!ungrouped.Equals(GenericFunction.InitValue))
                    {
                        snapShot.Add(track = new SnapshotGenericStorageMemento(this, ungrouped));
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe(string.Format("{0}: Adding: Current to store is [{1}] Init is [{2}] Memento [{3}]", storeMode, ungrouped, GenericFunction.InitValue, track.Value));
                        }
                    }
                    m_currentMemento = track;
                }
                else if (storeMode == StoreMode.StoreNewAll || storeMode == StoreMode.StoreNewDefault)
                {
                    // StoreNewAll writes a memento even for default values, while StoreNewDefault
                    // keeps only non-default ones. Neither mode changes m_currentMemento.
                    if (!ungrouped.Equals(GenericFunction.InitValue) || storeMode == StoreMode.StoreNewAll)
                    {
                        SnapshotGenericStorageMemento track;
                        snapShot.Add(track = new SnapshotGenericStorageMemento(this, ungrouped));
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe(string.Format("{0}: Adding: Current to store is [{1}] Init is [{2}] Memento [{3}]", storeMode, ungrouped, GenericFunction.InitValue, track.Value));
                        }
                    }
                }
                else if (storeMode == StoreMode.StoreUpdateCurrent)
                {
                    // Modifies the memento already held by the current snapshot in place. For
                    // example, a memento holding 2 with a live value of 4 becomes 4, and nothing
                    // is added to snapShot.
                    if (m_currentMemento != null)
                    {
                        if (!m_currentMemento.Value.Equals(ungrouped))
                        {
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                DebugMe(string.Format("StoreUpdate: Modify: Current to store is [{0}] Snap is [{1}]", ungrouped, m_currentMemento.Value));
                            }
                            m_currentMemento.Value = (ValueEventArgs)ungrouped.Clone();
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                DebugMe(string.Format("StoredUpate: Modify: m_memento now [{0}]", m_currentMemento.Value));
                            }
                        }
                    }
                    else
                    {
                        // if nothing had previously been stored but the function is now away from its default, store it
                        if (!ungrouped.Equals(GenericFunction.InitValue))
                        {
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                DebugMe(string.Format("StoreUpdate: Adding: Current to store is [{0}] Init is [{1}]", ungrouped, GenericFunction.InitValue));
                            }

                            // the new memento also becomes the current memento so later updates modify it
                            snapShot.Add(m_currentMemento = new SnapshotGenericStorageMemento(this, ungrouped));
                        }
                    }
                }
                else if (storeMode == StoreMode.StoreChangesFromCurrent)
                {
                    // Writes only the differences into snapShot. The comparison is against the
                    // current memento if there is one, and against InitValue otherwise. The new
                    // mementos are not tracked as current or edit.
                    SnapshotGenericStorageMemento current = m_currentMemento;
                    if (current != null)
                    {
                        if (!current.Value.Equals(ungrouped))
                        {
                            snapShot.Add(new SnapshotGenericStorageMemento(this, ungrouped));
                        }
                    }
                    else
                    {
                        if (!ungrouped.Equals(GenericFunction.InitValue))
                        {
                            snapShot.Add(new SnapshotGenericStorageMemento(this, ungrouped));
                        }
                    }
                }
                else if (storeMode == StoreMode.StoreModifyAbs)
                {
                    // check if m_editMemento already has a value so we can then amend (modify) it
                    if (m_editMemento != null)
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe(string.Format("StoreModifyAbs: Modify: Current to store is [{0}] Snap is [{1}]", ungrouped, m_editMemento.Value));
                        }
                        m_editMemento.Value = (ValueEventArgs)ungrouped.Clone();
                    }
                    else
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe(string.Format("StoreModifyAbs: Adding: Current to store is [{0}] Init is [{1}]", ungrouped, GenericFunction.InitValue));
                        }
                        snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, ungrouped));
                    }
                }
                else if (storeMode == StoreMode.StoreModifyRel)
                {
                    // user clicked modify with relative updates on, so we need to work out how to apply them... or get derived classes to do it for us!
                    RelativeUpdate(snapShot);
                }
                else if (storeMode == StoreMode.StoreModifyCurAbs)
                {
                    // Unlike StoreNewCurrent, this mode stores the value even when it equals
                    // InitValue, and the new memento becomes the current memento.
                    if (m_currentMemento != null)
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe(string.Format("StoreModifyCurAbs: Modify: Current to store is [{0}] Snap is [{1}]", ungrouped, m_currentMemento.Value));
                        }
                        m_currentMemento.Value = (ValueEventArgs)ungrouped.Clone();
                    }
                    else
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            DebugMe(string.Format("StoreModifyCurAbs: Adding: Current to store is [{0}] Init is [{1}]", ungrouped, GenericFunction.InitValue));
                        }
                        snapShot.Add(m_currentMemento = new SnapshotGenericStorageMemento(this, ungrouped));
                    }
                }
                else
                {
                    // An unrecognised mode stores nothing and only traces an error.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Unknown store mode {0}", storeMode);
                }
            }
        }

        /// <summary>
        /// This only ever sets changes to true and never resets it. The caller can pass one flag
        /// through many snapshottables and read their combined result.
        /// </summary>
        void ISnapshottable.PendingChanges(ref bool changes, ISnapshotFilter filter, PendingChangesMode pendingChangesMode)
        {
            bool storeAllowed = m_storeAllowed;

            if (filter != null)
            {
                storeAllowed = filter.Store(
                    GenericFunction.GenericAssignerFunction.Regular,
                    GenericFunction.GenericAssignerFunction.Regularity,
                    m_autoSection);
            }

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe(string.Format("PendingChanges changes: storeAllowed [{0}] ({1})", storeAllowed, filter == null ? "No filter supplied" : "Using supplied filter"));
            }

            if (storeAllowed)
            {
                ValueEventArgs currentValue = GetUngroupedValueToUse();
                var memento = m_currentMemento;
                // A current memento is compared only in FromCurrentSnapshot mode. Otherwise, or
                // when there is no current memento, the comparison is against InitValue. For
                // example, with no memento, an InitValue of 0 and a live value of 0.5, the result
                // is changes = true.
                if (pendingChangesMode == PendingChangesMode.FromCurrentSnapshot && memento != null)
                {
                    if (!memento.Value.Equals(currentValue))
                    {
                        changes = true;
                    }
                }
                else
                {
                    if (!currentValue.Equals(GenericFunction.InitValue))
                    {
                        changes = true;
                    }
                }

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("PendingChanges changes:[{0}] Cur val:[{1}] Memento:[{2}]", changes, currentValue, m_currentMemento));
                }
            }
        }

        private int PrepareForFireThreadId
        {
            get { return m_prepareForFireThreadId; }
            set { m_prepareForFireThreadId = value; }
        }

        /// <summary>
        /// The first step of a recall. It forgets the previous current memento and records the
        /// recalling thread. A memento in the recalled snapshot must then call InjectIncoming or
        /// SetCurrentMemento before Fire; otherwise Fire plays out InitValue.
        /// </summary>
        void ISnapshottable.PrepareForFire(int threadId)
        {
            m_currentMemento = null;
            m_somethingToFire = false;
            PrepareForFireThreadId = threadId;

            // Recall filters set through SetFilter decide here whether this function takes part in
            // the fire at all.
            if (m_recallAllowed)
            {
                m_somethingToFire = true;
            }

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                DebugMe(string.Format("PrepareForFire: Something to fire set to {0}", m_somethingToFire));
            }
        }

        public bool IsPreparedForFireOnThisThread
        {
            get
            {
                // Compares against the id stored by the last PrepareForFire. It is true for that
                // thread until another PrepareForFire records a different one.
                return Thread.CurrentThread.ManagedThreadId == PrepareForFireThreadId;
            }
        }

        void ISnapshottable.Fire()
        {
            // If StoreEvent received a user value after PrepareForFire, this flag is false and the
            // recall is skipped for this function.
            if (m_somethingToFire)
            {
                if (m_currentMemento != null)
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe(string.Format("Fire: Playout current memento value {0}", m_currentMemento.Value));
                    }
                    PlayoutValue(m_currentMemento.Value, FunctionNewValueOrigin.SnapshotRecall);
                }
                else
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe(string.Format("Fire: Playout init value {0}", GenericFunction.InitValue));
                    }
                    // No memento in the recalled snapshot means the function is returned to its
                    // initial value.
                    PlayoutValue(GenericFunction.InitValue, FunctionNewValueOrigin.SnapshotRecall);
                }
            }
        }

        public virtual void FirePercentage(double percentage)
        {
            throw new NotImplementedException();
        }

        protected virtual void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            // most cases are exactly the same so just do it here
            if (filterArgs == null)
            {
                // With no filter arguments, the function's own regularity and regular are used.
                // Filter arguments replace both. The default style switches the value at a point
                // in the crossfade rather than fading it.
                crossfadeCollection.Add(GenericFunction.GenericAssignerFunction.Regularity, GenericFunction.GenericAssignerFunction.Regular, m_autoSection, this, TransitionStyle.SwitchAt);
            }
            else
            {
                crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, m_autoSection, this, TransitionStyle.SwitchAt);
            }
        }

        /// <summary>
        /// Handle the crossfading here as our derived classes may have different ways - e.g. red/green knob fade in manner and send
        /// values AsYouCrossfade whereas a checkbox jsut snaps at the end - so we override both these methods.
        /// </summary>
        /// <param name="crossfadeCollection"></param>
        /// <param name="filterArgs"></param>
        void ISnapshottable.FireToCrossfade(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            // check whether fire is allowed..
            if (m_somethingToFire)
            {
                // The target is chosen the same way as in Fire: the current memento's value, or
                // InitValue when there is none.
                ValueEventArgs value = m_currentMemento != null ? m_currentMemento.Value : GenericFunction.InitValue;
                // Functions already at the target are left out of the crossfade, but they may
                // still report the value to automation, just as PlayoutValue does for an unchanged
                // recall.
                if (!GenericFunction.CurrentUngroupedValue.Equals(value))
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe("FireToCrossfade: Add to the crossfade collection...");
                    }
                    AddToCrossfadeCollection(crossfadeCollection, filterArgs);
                }
                else
                {
                    InformSnapshotOfChangeWhenOriginateValueIsTheSame(value);
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        DebugMe(string.Format("FireToCrossfade: Not adding to the crossfade collection as already at value... {0}", value));
                    }
                }
            }
        }

        void ISnapshottable.FireEditMemento()
        {
            if (m_editMemento != null)
            {
                // Plays out the edit memento as a recall, so a pending fire is not cancelled.
                PlayoutValue(m_editMemento.Value, FunctionNewValueOrigin.SnapshotRecall);
            }
        }

        void ISnapshottable.SetFilter(ISnapshotFilter filter, FilterSetMode filterSetMode, SnapshotFilterArgs filterArgs)
        {
            // The results are cached in m_storeAllowed and m_recallAllowed, which later store and
            // PrepareForFire calls read. Filter arguments replace the function's own regular and
            // regularity in the query, but the section always comes from this object.
            if (filterSetMode == FilterSetMode.Store || filterSetMode == FilterSetMode.Both)
            {
                m_storeAllowed = filter.Store(
                    filterArgs == null ? GenericFunction.GenericAssignerFunction.Regular : filterArgs.Regular,
                    filterArgs == null ? GenericFunction.GenericAssignerFunction.Regularity : filterArgs.Regularity, 
                    m_autoSection);
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("SetFilter: m_storeAllowed set to {0}", m_storeAllowed));
                }
            }

            if (filterSetMode == FilterSetMode.Recall || filterSetMode == FilterSetMode.Both)
            {
                m_recallAllowed = filter.Recall(
                    filterArgs == null ? GenericFunction.GenericAssignerFunction.Regular : filterArgs.Regular, 
                    filterArgs == null ? GenericFunction.GenericAssignerFunction.Regularity : filterArgs.Regularity, 
                    m_autoSection);
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    DebugMe(string.Format("SetFilter: m_recallAllowed set to {0}", m_recallAllowed));
                }
            }
        }
        #endregion

        #region Upgrade (up and downgrade) and Downgrade (downgrade only) functions

        public static void UpgradeStarts(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // Calls every registered upgrader in registration order, whether or not it was
            // registered for any memento in the snapshot. The per-memento work is done separately
            // through UpgradeDowngradeMemento.
            foreach( ISnapshotStorageGenericStorageUpgrader upgrader in s_upgraders)
            {
                upgrader.UpgradeStarts(snapshot);
            }
        }

        public static void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            foreach (ISnapshotStorageGenericStorageUpgrader upgrader in s_upgraders)
            {
                // Unlike UpgradeStarts, the end notification also passes the version and metadata
                // on to each upgrader.
                upgrader.UpgradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
            }
        }

        public static void DowngradeStarts(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            foreach (ISnapshotStorageGenericStorageDowngrader downgrader in s_downgraders)
            {
                downgrader.DowngradeStarts(snapshot);
            }
        }

        /// <summary>
        /// Mirrors UpgradeEnds for the downgrade direction, using the separately registered
        /// downgrader list.
        /// </summary>
        public static void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            foreach (ISnapshotStorageGenericStorageDowngrader downgrader in s_downgraders)
            {
                downgrader.DowngradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
            }
        }


        #endregion
        #region Initialization

        /// <summary>
        /// Plain lists of distinct upgraders and downgraders, used for the start and end
        /// notifications. The per-regularity arrays below route each memento by its name.
        /// </summary>
        private static readonly List<ISnapshotStorageGenericStorageUpgrader> s_upgraders = new List<ISnapshotStorageGenericStorageUpgrader>();
        private static readonly List<ISnapshotStorageGenericStorageDowngrader> s_downgraders = new List<ISnapshotStorageGenericStorageDowngrader>();
        /// <summary>
        /// One slot per AssignerRegularity name, indexed by the enum's integer value. This assumes
        /// those values run from zero upward without gaps. Each slot stays null until something is
        /// registered for that regularity.
        /// </summary>
        private static readonly Dictionary<string, ISnapshotStorageGenericStorageUpgrader>[] s_upgraderDictionaryByRegularity = new Dictionary<string, ISnapshotStorageGenericStorageUpgrader>[Enum.GetNames(typeof(AssignerRegularity)).Length];
        private static readonly Dictionary<string, ISnapshotStorageGenericStorageDowngrader>[] s_downgraderDictionaryByRegularity = new Dictionary<string, ISnapshotStorageGenericStorageDowngrader>[Enum.GetNames(typeof(AssignerRegularity)).Length];

        /// <summary>
        /// Looks up the memento's stored regularity and then its stored name, so an upgrader can
        /// still find mementos for functions that have since been renamed or removed. Mementos with
        /// no registered handler are left unchanged. The handler runs while the dictionary lock is
        /// held.
        /// </summary>
        private static void UpgradeDowngradeMemento(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, SnapshotGenericStorageMemento memento)
        {
            if (upgradeDowngrade == UpgradeDowngrade.Upgrade)
            {
                lock (s_upgraderDictionaryByRegularity)
                {
                    if (s_upgraderDictionaryByRegularity[(int)memento.Regularity] == null)
                    {
                        return;
                    }

                    ISnapshotStorageGenericStorageUpgrader upgrader;
                    if (s_upgraderDictionaryByRegularity[(int)memento.Regularity].TryGetValue(memento.Name, out upgrader))
                    {
                        upgrader.UpgradeMemento(snapshot, automationVersion, memento);
                    }
                }
            }
            else if (upgradeDowngrade == UpgradeDowngrade.Downgrade)
            {
                lock (s_downgraderDictionaryByRegularity)
                {
                    if (s_downgraderDictionaryByRegularity[(int)memento.Regularity] == null)
                    {
                        return;
                    }

                    ISnapshotStorageGenericStorageDowngrader downgrader;
                    if (s_downgraderDictionaryByRegularity[(int)memento.Regularity].TryGetValue(memento.Name, out downgrader))
                    {
                        downgrader.DowngradeMemento(snapshot, automationVersion, memento);
                    }
                }
            }

        }

        private static void AddUpgraderForRegularity(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity regularity)
        {
            lock (s_upgraderDictionaryByRegularity)
            {
                if (s_upgraderDictionaryByRegularity[(int)regularity] == null)
                {
                    s_upgraderDictionaryByRegularity[(int)regularity] = new Dictionary<string, ISnapshotStorageGenericStorageUpgrader>();
                }
                // Dictionary.Add throws if the same name is registered twice for one regularity.
                s_upgraderDictionaryByRegularity[(int)regularity].Add(name, upgrader);
            }
        }

        /// <summary>
        /// The upgrader joins the notification list once, even when registered under several names.
        /// With no regularity given, the name is registered for every AssignerRegularity value,
        /// including any wildcard value.
        /// </summary>
        public static void RegisterUpgrader(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity? regularity = null)
        {
            lock (s_upgraders)
            {
                if (!s_upgraders.Contains(upgrader))
                {
                    s_upgraders.Add(upgrader);
                }
            }

            if (regularity != null)
            {
                AddUpgraderForRegularity(upgrader, name, (AssignerRegularity)regularity);
            }
            else
            {
                foreach (AssignerRegularity regularity2 in Enum.GetValues(typeof(AssignerRegularity)))
                {
                    AddUpgraderForRegularity(upgrader, name, regularity2);
                }
            }
        }

        private static void AddDowngraderForRegularity(ISnapshotStorageGenericStorageDowngrader downgrader, string name, AssignerRegularity regularity)
        {
            lock (s_downgraderDictionaryByRegularity)
            {
                if (s_downgraderDictionaryByRegularity[(int)regularity] == null)
                {
                    s_downgraderDictionaryByRegularity[(int)regularity] = new Dictionary<string, ISnapshotStorageGenericStorageDowngrader>();
                }
                s_downgraderDictionaryByRegularity[(int)regularity].Add(name, downgrader);
            }
        }

        /// <summary>
        /// Works the same way as RegisterUpgrader but fills the downgrader list and table. A
        /// duplicate name for the same regularity throws.
        /// </summary>
        public static void RegisterDowngrader(ISnapshotStorageGenericStorageDowngrader downgrader, string name, AssignerRegularity? regularity = null)
        {
            lock (s_downgraders)
            {
                if (!s_downgraders.Contains(downgrader))
                {
                    s_downgraders.Add(downgrader);
                }
            }

            if (regularity != null)
            {
                AddDowngraderForRegularity(downgrader, name, (AssignerRegularity)regularity);
            }
            else
            {
                foreach (AssignerRegularity regularity2 in Enum.GetValues(typeof(AssignerRegularity)))
                {
                    AddDowngraderForRegularity(downgrader, name, regularity2);
                }
            }
        }

        #endregion

        #region SampleAccurateMemento
        /// <summary>
        /// One function's stored value in a snapshot, together with the name, regular, regularity,
        /// index and section that identify it. Only the value and identity fields are serialized.
        /// The link back to a live storage object is set when the memento is built or by Reconnect,
        /// and most actions do nothing while it is null.
        /// </summary>
        [DataContract]
        [ProtoContract]
        public class SnapshotGenericStorageMemento : ISnapshotMemento, ICloneable
        {
            /// <summary>
            /// Wildcard values count only when they appear in the memento passed to SameIdentity,
            /// not in the memento the method is called on.
            /// </summary>
            public const int WildcardRegular = -1;
            public const AssignerRegularity WildcardRegularity = AssignerRegularity.WildcardValue;
            public const int WildCardIndex = -1;

            /// <summary>
            /// Not serialized. After deserialization it is null until Reconnect or ReconnectToThis
            /// finds the live function.
            /// </summary>
            private SnapshotStorageGenericStorage m_snapshotGenericStorage;

            /// <summary>
            /// This is the VALUE!!!!!!!
            /// </summary>
            [ProtoMember(1)]
            [DataMember]
            private ValueEventArgs m_value;

            /// <summary>
            /// This is the name of the function - DO NOT change the ordering!
            /// </summary>
            [ProtoMember(2)]
            [DataMember]
            private string m_name;

            /// <summary>
            /// This is the regular of the function - DO NOT change the ordering!
            /// </summary>
            [ProtoMember(3)]
            [DataMember]
            private int m_regular;

            /// <summary>
            /// This is the regularity of the function - DO NOT change the ordering!
            /// </summary>
            [ProtoMember(4)]
            [DataMember]
            private AssignerRegularity m_regularity;

            /// <summary>
            /// This is the index of the function - DO NOT change the ordering!
            /// </summary>
            [ProtoMember(5)]
            [DataMember]
            private int m_index;

            /// <summary>
            /// This is the autosection that's actuall stored here. It is stored to drive upgrade/downgrade systems.
            /// </summary>
            [ProtoMember(6)]
            [DataMember]
            private AutoSection m_autoSection;

            /// <summary>
            /// Runtime-only and not serialized. It starts at 0 and is set only through VisitorId.
            /// </summary>
            private int m_visitorId;

            /// <summary>
            /// We need a simple default ctor as we are XML serializable by .NET Framework to XML so we go into and out of XML
            /// without Reconnect() being invoked.
            /// </summary>
            public SnapshotGenericStorageMemento()
            {
            }

            /// <summary>
            /// Create a SnapshotGenericStorageMemento, giving it the aspect that has changed and it's value. The aspect *CANNOT*
            /// be deleted on an upgrader! If it is then its the upgraders responsibility to delete this memento (in both implementations!)
            /// </summary>
            /// <param name="snapshotGenericStorage"></param>
            /// <param name="mementoValue"></param>
            public SnapshotGenericStorageMemento(SnapshotStorageGenericStorage snapshotGenericStorage, ValueEventArgs mementoValue)
            {
                // Null is rejected because every comparison and playout path dereferences the
                // value.
                if (mementoValue == null)
                {
                    throw new ArgumentException("Memento value must be a ValueEventArgs - it can't be null.");
                }

                m_snapshotGenericStorage = snapshotGenericStorage;
                // The value is cloned so later changes to the caller's object, often the live
                // ungrouped value, do not alter what the snapshot holds. The identity fields are
                // copied from the function at construction time.
                m_value = (ValueEventArgs)mementoValue.Clone();
                m_name = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Name;
                m_regular = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular;
                m_regularity = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regularity;
                m_index = m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Index;
                m_autoSection = m_snapshotGenericStorage.m_autoSection;
            }

            /// <summary>
            /// Get/Set the value this generic storage memento holds.
            /// </summary>
            public ValueEventArgs Value
            {
                get
                {
                    return m_value;
                }
                // The setter stores the reference it is given without cloning. Callers that pass a
                // live value clone it first.
                set
                {
                    if (value == null)
                    {
                        throw new ArgumentException("Value must be a ValueEventArgs - it can't be null.");
                    }

                    m_value = value;
                }
            }

            public int VisitorId
            {
                get { return m_visitorId; }
                set { m_visitorId = value; }
            }

            #region SampleAccurateMemento fields exposed for upgraders

            /// <summary>
            /// Gets/sets the genericStorageengine name associated with this memento. Typically only useful to upgraders when increasing the automation
            /// version (cannot be used when reading to allow for renaming the original function).
            /// </summary>
            public string Name
            {
                get { return m_name; }
                set { m_name = value; }
            }

            public int Regular
            {
                get { return m_regular; }
                set { m_regular = value; }
            }

            public AssignerRegularity Regularity
            {
                get { return m_regularity; }
                set { m_regularity = value; }
            }

            public int Index
            {
                get { return m_index; }
                set { m_index = value; }
            }
            public AutoSection AutoSection
            {
                get { return m_autoSection; }
                set { m_autoSection = value; }
            }
            #endregion


            #region SampleAccurateMemento

            /// <summary>
            /// A deep copy of the value with the same identity and the same storage link. The
            /// visitor id is not copied and starts at 0.
            /// </summary>
            public object Clone()
            {
                return new SnapshotGenericStorageMemento
                {
                    m_snapshotGenericStorage = m_snapshotGenericStorage,
                    m_value = (ValueEventArgs)m_value.Clone(),
                    m_name = m_name,
                    m_regular = m_regular,
                    m_regularity = m_regularity,
                    m_index = m_index,
                    m_autoSection = m_autoSection
                };
            }

            /// <summary>
            /// A match needs the same name under ordinal comparison. Regular, index and regularity
            /// must each be equal or a wildcard in the argument. For example, this memento with
            /// regular 3 matches an argument with regular -1, but not the reverse, unless
            /// excludeRegular is set.
            /// </summary>
            public bool SameIdentity(ISnapshotMemento memento, bool excludeRegular)
            {
                SnapshotGenericStorageMemento castMemento = memento as SnapshotGenericStorageMemento;

                if (castMemento != null)
                {
                    if (m_regular == castMemento.m_regular || castMemento.m_regular == WildcardRegular || excludeRegular)
                    {
                        if (m_index == castMemento.m_index || castMemento.m_index == WildCardIndex)
                        {
                            if (m_regularity == castMemento.m_regularity || castMemento.m_regularity == WildcardRegularity)
                            {
                                return string.Equals(m_name, castMemento.m_name, StringComparison.Ordinal);
                            }
                        }
                    }
                }

                return false;
            }

            public bool SameIdentityAndValue(ISnapshotMemento memento, string diagPreamble = null)
            {
                // A non-null preamble turns on console tracing of each comparison step. It does
                // not change the result.
                if(null != diagPreamble)
                    Console.WriteLine("{0}SnapshotStorage SameIdentityAndValue checking {1} against {2}", diagPreamble, this, memento);

                SnapshotGenericStorageMemento castMemento = memento as SnapshotGenericStorageMemento;

                if (castMemento == null)
                {
                    if(null != diagPreamble)
                        Console.WriteLine("{0}SnapshotStorage - Types differ.", diagPreamble);
                    
                    return false;
                }

                if (!SameIdentity(memento, false))
                {
                    if(null != diagPreamble)
                        Console.WriteLine("{0}SnapshotStorage - Identities differ.", diagPreamble);
                    
                    return false;
                }

                // Identity is checked first, so values are compared only between mementos for the
                // same function.
                if (!m_value.Equals(castMemento.Value))
                {
                    if (null != diagPreamble)
                        Console.WriteLine("{0}SnapshotStorage - Values differ.", diagPreamble);
                    
                    return false;
                }

                if(null != diagPreamble)
                    Console.WriteLine("{0}SnapshotStorage - same so returning true.", diagPreamble);
                
                return true;
            }

            /// <summary>
            /// This has the same effect as SetCurrentMemento: it makes this memento the target that
            /// the next Fire plays out. On a disconnected memento it only warns.
            /// </summary>
            public void InjectIncoming()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_currentMemento = this;

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe(string.Format("InjectIncoming {0}", this));
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "InjectIncoming: NULL generic storage!");
                }
            }

            public void SetCurrentMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_currentMemento = this;

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe(string.Format("SetCurrentMemento {0}", this));
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "SetCurrentMemento: NULL generic storage!");
                }
            }

            public void ClearSnapshottablesCurrentMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    ((ISnapshottable)m_snapshotGenericStorage).ClearCurrentMemento();

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe("ClearSnapshottablesCurrentMemento calls ClearCurrentMemento");
                    }
                }
            }

            /// <summary>
            /// Reconnects using the memento's own stored regular and regularity. tryReconnectSlaves
            /// is not used here.
            /// </summary>
            public void Reconnect(bool tryReconnectSlaves)
            {
                ReconnectToThis(m_regular, m_regularity, true);
            }

            public void ReconnectToThis(int regular, AssignerRegularity regularity, bool warningNotExpected = true)
            {
                // already connected?..
                if (m_snapshotGenericStorage != null && m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular == regular && m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regularity == regularity)
                    return;

                // The link is dropped before the lookup, so a failed lookup leaves the memento
                // disconnected instead of still pointing to its old function.
                m_snapshotGenericStorage = null;

                // check first this memento has a value - a memento with no value is by definition unfit for any use!
                if (Value == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ReconnectToThis failed for memento {0} (reg:{1} regularity:{2}) as Value is NULL!", this, regular, regularity);
                    return;
                }

                // The lookup uses the stored name and index with the requested regularity and
                // regular. A result that is not a GenericAssignerFunction, or whose storage is not
                // this type, leaves the link null.
                if (((IAssignerInternals)AssignerLib.Assigner.TheAssigner).FindFunctionLocally(m_name, regularity, regular, m_index) is GenericAssignerFunction genericFunction)
                {
                    m_snapshotGenericStorage = genericFunction.GenericFunction.GenericStorage as SnapshotStorageGenericStorage;
                }

                if (m_snapshotGenericStorage == null)
                {
                    if (warningNotExpected)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "ReconnectToThis failed for memento {0} (reg:{1} regularity:{2})", this, regular, regularity);
                    }
                    return;
                }

                // After a successful connect, the live storage's section replaces the stored one.
                // This also overrides the None set during deserialization.
                m_autoSection = m_snapshotGenericStorage.m_autoSection;
            }


            public void UpgradeDowngrade(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
            {
                // All dispatch goes through the static per-regularity tables, so a memento is
                // changed only if a handler is registered for its stored regularity and name.
                UpgradeDowngradeMemento(snapshot, automationVersion, upgradeDowngrade, this);
            }

            /// <summary>
            /// Makes this memento the storage's edit memento, so later modify store modes update it
            /// in place instead of adding a new one.
            /// </summary>
            public void InjectForEdit()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_editMemento = this;
                }
            }

            public void FireEditMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    ((ISnapshottable)m_snapshotGenericStorage).FireEditMemento();
                }
            }

            /// <summary>
            /// Some base classes of SnapshotMemento hold onto a list of SnapshotMementos which may now be invalid, so they are purged here!
            /// </summary>
            /// <param name="mementoToMatch">Memento</param>
            public void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch)
            {
                // not applicable
            }

            public void MementoGoing()
            {
                // Only a memento that is still the storage's current memento clears the link. A
                // memento that was replaced earlier leaves the newer one in place.
                if (m_snapshotGenericStorage != null && m_snapshotGenericStorage.m_currentMemento == this)
                {
                    m_snapshotGenericStorage.m_currentMemento = null;

                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        m_snapshotGenericStorage.DebugMe("Memento Going...");
                    }
                }
            }

            public int PurgeDuplicates()
            {
                return 0;
            }

            public int PurgeDefaultValues()
            {
                return 0;
            }

            public int PurgeInvalidMementos()
            {
                return 0;
            }

            public bool IsInvalid()
            {
                return Value == null;
            }

            /// <summary>
            /// A disconnected memento has no InitValue to compare against, so it reports false.
            /// </summary>
            public bool IsDefaultValue()
            {
                if (m_snapshotGenericStorage == null)
                {
                    return false;
                }

                return m_snapshotGenericStorage.GenericFunction.InitValue.Equals(m_value);
            }

            public void Subtract(ISnapshotMemento subtractMemento, string diagPremable = null)
            {
            }

            public void ForEveryMemento(Action<ISnapshotMemento> callback)
            {
            }

            public void ClearEditMemento()
            {
                if (m_snapshotGenericStorage != null)
                {
                    m_snapshotGenericStorage.m_editMemento = null;
                }
            }

            /// <summary>
            /// The live storage is asked to store its own current value into the merge snapshot
            /// with the given mode. The value held by this memento is not used.
            /// </summary>
            public void MergeChanges(ISnapshot mergeSnapshot, ISnapshotFilter filter, StoreMode storeMode)
            {
                if (m_snapshotGenericStorage != null)
                {
                    ((ISnapshottable)m_snapshotGenericStorage).StoreInSnapshot(mergeSnapshot, storeMode, filter);
                }
            }

            /// <summary>
            /// The same gate is used by all three roll methods. Without a filter, the action always
            /// applies. With a filter, a memento whose section is None never applies, and otherwise
            /// the filter's Recall decides, using the filter arguments when given or the memento's
            /// own regular and regularity.
            /// </summary>
            public void RollModify(ISnapshotMemento rollMem, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode)
            {
                AutoSection configuredSection = m_autoSection;

                if (configuredSection != AutoSection.None || snapFilt == null)
                {
                    if (snapFilt == null ||
                        (filterArgs != null ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, configuredSection) : snapFilt.Recall(m_regular, m_regularity, configuredSection)))
                    {
                        // rollMem must be a memento of this type, or the cast throws. Its value is
                        // cloned so the two snapshots do not share one value object.
                        this.m_value = (ValueEventArgs)((SnapshotGenericStorageMemento)rollMem).m_value.Clone();
                    }
                }
            }

            public ISnapshotMemento RollAdd(ISnapshot snapshot, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode)
            {
                AutoSection configuredSection = m_autoSection;

                if (configuredSection != AutoSection.None || snapFilt == null)
                {
                    if (snapFilt == null ||
                        (filterArgs != null ? snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, configuredSection) : snapFilt.Recall(m_regular, m_regularity, configuredSection)))
                    {
                        // A clone is added instead of this instance, so the target snapshot gets
                        // its own value and identity, which can change independently.
                        ISnapshotMemento m = (ISnapshotMemento)this.Clone();
                        snapshot.Add(m);
                        return m;
                    }
                }

                return null;
            }

            public bool RollRemove(ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs)
            {
                AutoSection configuredSection = m_autoSection;

                if (configuredSection != AutoSection.None || snapFilt == null)
                {
                    if (snapFilt != null)
                    {
                        if (filterArgs != null)
                        {
                            return snapFilt.Recall(filterArgs.Regular, filterArgs.Regularity, configuredSection);
                        }
                        return snapFilt.Recall(m_regular, m_regularity, configuredSection);
                    }

                    // The result tells the caller whether this memento should be removed, using
                    // the same filter gate as RollModify and RollAdd.
                    return true;	// because there is no filter
                }

                return false;
            }

            private string GetDescription()
            {
                // The marker shows the memento's role: ! means disconnected, * means the storage's
                // current memento, & means its edit memento, and + means connected but neither.
                string returnStr = m_snapshotGenericStorage == null ? "!" : m_snapshotGenericStorage.m_currentMemento == this ? "*" : m_snapshotGenericStorage.m_editMemento == this ? "&" : "+";
                if (m_snapshotGenericStorage != null && m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular != Regular)
                {
                    returnStr += "{@" + m_snapshotGenericStorage.GenericFunction.GenericAssignerFunction.Regular.ToString() + "}";
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("[\"").Append(m_name).Append("\" ").Append(m_regularity).Append(" ").Append(m_regular).Append(" (").Append(m_index).Append(") ");
                sb.Append(m_autoSection).Append(" ").Append(returnStr).Append("] ");
                
                if (m_value == null)
                {
                    sb.Append("NO VALUE!! VALUE IS NULL! (This is bad).");
                }
                else
                {
                    // Line breaks are removed from the value text so that each memento prints on
                    // one line.
                    sb.Append(m_value.ToString().Replace("\n", string.Empty).Replace("\r", string.Empty));
                }

                return sb.ToString();
            }

            public void Show(string preamble)
            {
                Console.WriteLine("{0}{1}", preamble, GetDescription());
            }

            /// <summary>
            /// Called by the debug system to return a string of the memento.
            /// </summary>
            /// <returns>GetDescription()</returns>
            public override string ToString()
            {
                return "" + base.ToString() + GetDescription();
            }

            [OnDeserializing]
            private void OnDeserializingMemento(StreamingContext context)
            {
                // The section is reset to None before the serialized fields are read. A stream
                // without member 6 therefore leaves None, which the roll methods treat as not
                // recallable under a filter, until ReconnectToThis copies the live section.
                m_autoSection = AutoSection.None;
            }

            #endregion
        }


        #endregion
    }
}
