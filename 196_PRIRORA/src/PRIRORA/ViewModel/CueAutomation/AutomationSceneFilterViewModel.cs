/*
 * Keeps a single shared view model for cue-automation scene filters, fed by two assigner controls
 * whose display-change events carry filter data. The scene control's event supplies the per-cue
 * store/recall filter arguments, and the global control's event supplies a global filter that can
 * shadow them. Every event of either kind queues a background rebuild of the store/recall filter
 * data table, which runs only once both kinds of data have arrived. CheckedParams is a separate
 * flag set, one boolean per cue element, that is set, cleared and queried through the CueElements
 * enum.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;


namespace PRIRORA.ViewModel.CueAutomation
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Holds one independent on/off flag per individual cue element, all starting cleared; the
    /// AllInputs and AllOutputs values are never stored as flags of their own.
    /// </summary>
    public class CheckedParams
    {
        /// <summary>
        /// One flag per CueElements member that has its own case in the switches below; each is
        /// written only by SetElement, ClearElement and the constructor.
        /// </summary>
        private bool _skip;
        private bool _active;
        private bool _trigger;
        private bool _input1;
        private bool _input2;
        private bool _input3;
        private bool _fade;
        private bool _id;
        private bool _name;
        private bool _output1;
        private bool _output2;
        private bool _output3;
        private bool _output4;
        private bool _output5;
        private bool _output6;
        private bool _output7;
        private bool _output8;
        private bool _output9;
        private bool _transition;
        private bool _group;
        private bool _select;

        /// <summary>
        /// Starts with every listed flag cleared, so IsElementSet returns false for every element
        /// until SetElement is called for it.
        /// </summary>
        internal CheckedParams()
        {
            _skip = false;
            _active = false;
            _trigger = false;
            _input1 = false;
            _input2 = false;
            _input3 = false;
            _fade = false;
            _id = false;
            _name = false;
            _output1 = false;
            _output2 = false;
            _output3 = false;
            _output4 = false;
            _output5 = false;
            _output6 = false;
            _output7 = false;
            _output8 = false;
            _transition = false;
            _group = false;
            _select = false;
        }

        /// <summary>
        /// Marks a single element by setting its matching flag; setting an element twice leaves the
        /// flag true, and enum values without a case change nothing.
        /// </summary>
        internal void SetElement(CueElements element)
        {
            switch (element)
            {
                case CueElements.Skip:
                    {
                        this._skip = true;
                        break;
                    }
                case CueElements.Active:
                    {
                        this._active = true;
                        break;
                    }
                case CueElements.Trigger:
                    {
                        this._trigger = true;
                        break;
                    }
                case CueElements.Input1:
                    {
                        this._input1 = true;
                        break;
                    }
                case CueElements.Input2:
                    {
                        this._input2 = true;
                        break;
                    }
                case CueElements.Input3:
                    {
                        this._input3 = true;
                        break;
                    }
                case CueElements.Fade:
                    {
                        this._fade = true;
                        break;
                    }
                case CueElements.ID:
                    {
                        this._id = true;
                        break;
                    }
                case CueElements.Name:
                    {
                        this._name = true;
                        break;
                    }
                case CueElements.Output1:
                    {
                        this._output1 = true;
                        break;
                    }
                case CueElements.Output2:
                    {
                        this._output2 = true;
                        break;
                    }
                case CueElements.Output3:
                    {
                        this._output3 = true;
                        break;
                    }
                case CueElements.Output4:
                    {
                        this._output4 = true;
                        break;
                    }
                case CueElements.Output5:
                    {
                        this._output5 = true;
                        break;
                    }
                case CueElements.Output6:
                    {
                        this._output6 = true;
                        break;
                    }
                case CueElements.Output7:
                    {
                        this._output7 = true;
                        break;
                    }
                case CueElements.Output8:
                    {
                        this._output8 = true;
                        break;
                    }
                case CueElements.Output9:
                    {
                        this._output9 = true;
                        break;
                    }
                case CueElements.Transition:
                    {
                        this._transition = true;
                        break;
                    }
                case CueElements.Group:
                    {
                        this._group = true;
                        break;
                    }
                // The group values have no flag of their own, so setting them here does not set
                // Input1–Input3 or Output1–Output9; callers have to set each member element one by
                // one.
                case CueElements.AllInputs:
                case CueElements.AllOutputs:
                    {
                        break;
                    }
                case CueElements.Select:
                    {
                        this._select = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirrors SetElement, clearing one element's flag; clearing an element that was never set
        /// is harmless, and the group values again change nothing.
        /// </summary>
        internal void ClearElement(CueElements element)
        {
            switch (element)
            {
                case CueElements.Skip:
                    {
                        this._skip = false;
                        break;
                    }
                case CueElements.Active:
                    {
                        this._active = false;
                        break;
                    }
                case CueElements.Trigger:
                    {
                        this._trigger = false;
                        break;
                    }
                case CueElements.Input1:
                    {
                        this._input1 = false;
                        break;
                    }
                case CueElements.Input2:
                    {
                        this._input2 = false;
                        break;
                    }
                case CueElements.Input3:
                    {
                        this._input3 = false;
                        break;
                    }
                case CueElements.Fade:
                    {
                        this._fade = false;
                        break;
                    }
                case CueElements.ID:
                    {
                        this._id = false;
                        break;
                    }
                case CueElements.Name:
                    {
                        this._name = false;
                        break;
                    }
                case CueElements.Output1:
                    {
                        this._output1 = false;
                        break;
                    }
                case CueElements.Output2:
                    {
                        this._output2 = false;
                        break;
                    }
                case CueElements.Output3:
                    {
                        this._output3 = false;
                        break;
                    }
                case CueElements.Output4:
                    {
                        this._output4 = false;
                        break;
                    }
                case CueElements.Output5:
                    {
                        this._output5 = false;
                        break;
                    }
                case CueElements.Output6:
                    {
                        this._output6 = false;
                        break;
                    }
                case CueElements.Output7:
                    {
                        this._output7 = false;
                        break;
                    }
                case CueElements.Output8:
                    {
                        this._output8 = false;
                        break;
                    }
                case CueElements.Output9:
                    {
                        this._output9 = false;
                        break;
                    }
                case CueElements.Transition:
                    {
                        this._transition = false;
                        break;
                    }
                case CueElements.Group:
                    {
                        this._group = false;
                        break;
                    }
                case CueElements.AllInputs:
                case CueElements.AllOutputs:
                    {
                        break;
                    }
                case CueElements.Select:
                    {
                        this._select = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Reports the flag for one element; each case returns at once, so only values with no case
        /// reach the final return.
        /// </summary>
        internal bool IsElementSet(CueElements element)
        {
            switch (element)
            {
                case CueElements.Skip:
                    {
                        return this._skip;
                    }
                case CueElements.Active:
                    {
                        return this._active;
                    }
                case CueElements.Trigger:
                    {
                        return this._trigger;
                    }
                case CueElements.Input1:
                    {
                        return this._input1;
                    }
                case CueElements.Input2:
                    {
                        return this._input2;
                    }
                case CueElements.Input3:
                    {
                        return this._input3;
                    }
                case CueElements.Fade:
                    {
                        return this._fade;
                    }
                case CueElements.ID:
                    {
                        return this._id;
                    }
                case CueElements.Name:
                    {
                        return this._name;
                    }
                case CueElements.Output1:
                    {
                        return this._output1;
                    }
                case CueElements.Output2:
                    {
                        return this._output2;
                    }
                case CueElements.Output3:
                    {
                        return this._output3;
                    }
                case CueElements.Output4:
                    {
                        return this._output4;
                    }
                case CueElements.Output5:
                    {
                        return this._output5;
                    }
                case CueElements.Output6:
                    {
                        return this._output6;
                    }
                case CueElements.Output7:
                    {
                        return this._output7;
                    }
                case CueElements.Output8:
                    {
                        return this._output8;
                    }
                case CueElements.Output9:
                    {
                        return this._output9;
                    }
                case CueElements.Transition:
                    {
                        return this._transition;
                    }
                case CueElements.Group:
                    {
                        return this._group;
                    }
                case CueElements.Select:
                    {
                        return this._select;
                    }
            }
            // Reached for AllInputs, AllOutputs and any other value with no case, which always
            // read as not set even when all their member elements are set.
            return false;
        }
    }

    /// <summary>
    /// Adds global-filter shadowing to the shared store/recall filter base and keeps its data table
    /// in step with both incoming event streams.
    /// </summary>
    public class AutomationSceneFilterViewModel : AutomationStoreRecallFilterViewModelBase
    {
        /// <summary>
        /// Latest global filter data; stays null until the first global display event, and while
        /// null both shadow checks return false and the background table update does nothing.
        /// </summary>
        private SceneFilterValueEventArgs m_GlobalDisplayData;

        /// <summary>
        /// Lazy creates the one instance on first access to Instance; the default Lazy mode is
        /// thread-safe, so concurrent first calls still see a single object.
        /// </summary>
        private static readonly Lazy<AutomationSceneFilterViewModel> LazyInstance = new Lazy<AutomationSceneFilterViewModel>(() => new AutomationSceneFilterViewModel());
        /// <summary>
        /// Private so the only instance is the one made by LazyInstance.
        /// </summary>
        private AutomationSceneFilterViewModel()
        {

        }

        /// <summary>
        /// Singleton pattern instance accessor
        /// </summary>
        public static AutomationSceneFilterViewModel Instance
        {
            get
            {
                return LazyInstance.Value;
            }
        }

        /// <summary>
        /// Shared trace source used for the error and progress messages below.
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("AutomationSceneFilterViewModel");

        /// <summary>
        /// Runs the base load first, then wires up the two controls; it may be called only once,
        /// since SceneControl is non-null after a successful load and a second call throws.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // SceneControl is assigned only further down in this method, so a non-null value means
            // Load already ran.
            if (SceneControl != null)
            {
                throw new InvalidOperationException(GetType() + " has already been loaded");
            }

            // Global Filter
            AutoEventAssignerControl globalFilter = new AutoEventAssignerControl("SeletedCueStoreRecallFilterShadowed", AssignerRegularity.Independent, 0, 0);
            // The handler is attached before the control is assigned, so the control already has
            // its listener when AssignByName hooks it up.
            globalFilter.DisplayChanged += GetGlobalDisplayData; 
            Assigner.TheAssigner.AssignByName(globalFilter, "Global Filter Fine", AssignerRegularity.Independent, 0, 0, AssignerFunctionLocation.Control); 
           
            // Scene filter
            SceneControl = new AutoEventAssignerControl("SelectedCueStoreRecallFilter", AssignerRegularity.Independent, 0, 0);
            // Same ordering as the global filter: the scene handler is in place before the scene
            // control is assigned by name.
            SceneControl.DisplayChanged += UpdateSceneFilters;
            Assigner.TheAssigner.AssignByName(SceneControl, "Selected Cue Store Recall Filter", AssignerRegularity.Independent, 0, 0, AssignerFunctionLocation.Control); 
        }

        /// <summary>
        /// Tells whether the global filter blocks storing for a regularity and section: a false
        /// entry in the global Store map means shadowed, and any missing map level means not
        /// shadowed.
        /// </summary>
        protected override bool StoreShadowedByGlobal(AssignerRegularity regularity, AutoSection section, int regular)
        {
            // There is no guarantee other systems provided the filter arguments when there is no filtering
            if ((m_GlobalDisplayData != null) && (m_GlobalDisplayData.Store.ContainsKey(regularity)) && (m_GlobalDisplayData.Store[regularity].ContainsKey(section)))
            {
                // A regular of -1 asks about the whole section: the result is true if any entry
                // that has a display number is false.
                if (regular == -1)
                {

                    foreach (KeyValuePair<int, bool> pair in m_GlobalDisplayData.Store[regularity][section])
                    {
                        // Entries whose key maps to display number -1 are skipped; for example
                        // entries {3: true, 5: false} with key 5 mapping to display number 2 give
                        // true, but if key 5 mapped to -1 the result would be false.
                        if ((PRIRORA.ViewModel.PathNumMapViewModel.Instance.GetDisplayNumber(regularity, pair.Key) != -1) && (!pair.Value))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // For one regular, the stored value is inverted, so an entry of false means
                    // shadowed; a regular with no entry counts as not shadowed.
                    if (m_GlobalDisplayData.Store[regularity][section].ContainsKey(regular))
                    {
                        return !m_GlobalDisplayData.Store[regularity][section][regular];
                    }
                }
            }

            // Reached when no global data exists, a map level is missing, no entry in the section
            // qualifies, or the single regular has no entry.
            return false;
        }

        /// <summary>
        /// Same rules as StoreShadowedByGlobal, applied to the global Recall map instead of the
        /// Store map.
        /// </summary>
        protected override bool RecallShadowedByGlobal(AssignerRegularity regularity, AutoSection section, int regular)
        {
            // There is no guarantee other systems provided the filter arguments when there is no filtering
            if ((m_GlobalDisplayData != null) && (m_GlobalDisplayData.Recall.ContainsKey(regularity)) && (m_GlobalDisplayData.Recall[regularity].ContainsKey(section)))
            {
                // Section-wide check: true as soon as an entry with a display number other than -1
                // is false.
                if (regular == -1)
                {

                    foreach (KeyValuePair<int, bool> pair in m_GlobalDisplayData.Recall[regularity][section])
                    {
                        if ((PRIRORA.ViewModel.PathNumMapViewModel.Instance.GetDisplayNumber(regularity, pair.Key) != -1) && (!pair.Value))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Single regular: a false entry means shadowed, and an absent entry means not
                    // shadowed.
                    if (m_GlobalDisplayData.Recall[regularity][section].ContainsKey(regular))
                    {
                        return !m_GlobalDisplayData.Recall[regularity][section][regular];
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Update the filter arguments
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event arguments</param>
        private void UpdateSceneFilters(object sender, ValueEventArgs e)
        {
            // The cast gives null for any other ValueEventArgs type, and that is treated as
            // invalid input below.
            SceneFilterValueEventArgs FilterArgs = e as SceneFilterValueEventArgs;
            // Arguments are accepted only when they carry a Store map; otherwise the previous
            // SceneFilterArgs stay in place.
            if ((FilterArgs != null) && (FilterArgs.Store != null))
            {
                SceneFilterArgs = FilterArgs;
            }
            else
            {
                // The two flags show whether the cast failed or the Store map was missing; the
                // second can only be True when the first is False.
                string IsNull = FilterArgs == null ? "True" : "False";
                string IsStoreNull = (FilterArgs != null && FilterArgs.Store == null) ? "True" : "False";
                Log.TraceEvent(TraceEventType.Error, 0, "Scene Filter arguments are invalid. FilterArgs null={0} FilterArgs.Store null={1}", IsNull, IsStoreNull);
                
            }

            // A rebuild is queued even when the arguments were rejected, so the table is rebuilt
            // from whatever data is already held.
            HandleRefreshDataTable();
        }

        /// <summary>
        /// Update the display arguments
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event arguments</param>
        private void GetGlobalDisplayData(object sender, ValueEventArgs e)
        {
            // Informational trace written on every global display event, before the arguments are
            // checked.
            Log.TraceEvent(TraceEventType.Information, 0, "Got global display data...");

            SceneFilterValueEventArgs DisplayArgs = e as SceneFilterValueEventArgs;
            // Unlike the scene handler, the Store map is not checked here, so the shadow methods
            // repeat the ContainsKey checks on every lookup; a failed cast keeps the earlier
            // global data.
            if (DisplayArgs != null)
            {
                m_GlobalDisplayData = DisplayArgs;
            }
            // Each global update also queues a rebuild, because a change in shadowing can change
            // the table contents.
            HandleRefreshDataTable();
        }

        /// <summary>
        /// Runs on a thread-pool thread: it tries an in-place update of the existing table and
        /// falls back to building a new one, with every failure logged here rather than passed to
        /// the thread pool.
        /// </summary>
        private void BackgroundUpdateTable()
        {
            try
            {
                // Names the worker thread for diagnostics; the finally block clears the name,
                // since pool threads are reused for other work.
                ThreadManager.AddAndSetDebugName("Auto Viewmodel Update Table");
                // Serializes rebuilds, because each event queues its own work item and several can
                // run at once.
                lock (m_sceneFilterArgsLock)
                {
                    // Nothing is built until both the scene arguments and the global data have
                    // arrived at least once.
                    if ((SceneFilterArgs != null) && (m_GlobalDisplayData != null))
                    {

                        // RefreshDataTable set on the scene arguments skips the in-place attempt
                        // and goes straight to building a new table.
                        if (!SceneFilterArgs.RefreshDataTable)
                        {
                            Log.TraceEvent(TraceEventType.Information, 0, "  Attempting to Update the scene data table...");

                            try
                            {
                                if (StoreRecallFilterDataTable != null)
                                {
                                    Log.TraceEvent(TraceEventType.Information, 0, "  Update the scene data table...");
                                    // A successful in-place update returns at once; a false
                                    // result, or a null table, falls through to building a new
                                    // table.
                                    if (UpdateStoreRecallFilterDataTable(false))
                                    {
                                        return;
                                    }
                                    Log.TraceEvent(TraceEventType.Information, 0, "Update of scene data table failed.");
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.TraceEvent(TraceEventType.Error, 0, "Failed to update scene filter data table {0}", ex);
                                // When this flag is set the exception is rethrown, reaches the
                                // outer catch, and the new-table step is skipped; when it is
                                // clear, the code goes on to build a new table.
                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            Log.TraceEvent(TraceEventType.Information, 0, "  Forcing a refresh of the scene data table...");
                        }

                        // Reached after a forced refresh, a missing table, a failed in-place
                        // update, or a caught exception that was not rethrown.
                        try
                        {
                            Log.TraceEvent(TraceEventType.Information, 0, "  Create a new scene data table...");
                            CreateNewStoreRecallFilterDataTable();
                        }
                        catch (Exception ex)
                        {
                            Log.TraceEvent(TraceEventType.Error, 0, "Failed to create new scene scene filter data table {0}", ex);
                            // A rethrow here also ends in the outer catch, so the exception is
                            // logged twice and never leaves the worker.
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Last-resort handler for anything thrown inside the lock, including the rethrows
                // above, so a failure never ends a thread-pool callback with an unhandled
                // exception.
                Log.TraceEvent(TraceEventType.Error, 0, "BackgroundUpdateTable: Encountered exception: {0}", ex);
            }
            finally
            {
                // Runs after every path, including the early return after a successful update.
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Hands the rebuild to the thread pool so the event handlers return without waiting for
        /// the lock or the table work.
        /// </summary>
        private void HandleRefreshDataTable()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(BackgroundUpdateTable));
        }

        /// <summary>
        /// Matches the WaitCallback signature for QueueUserWorkItem; the state argument is always
        /// null here and is ignored.
        /// </summary>
        private void BackgroundUpdateTable(object state)
        {
            BackgroundUpdateTable();
        }

    }
}
