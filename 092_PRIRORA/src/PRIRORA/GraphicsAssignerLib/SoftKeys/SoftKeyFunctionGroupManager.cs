/*
 * Keeps the replaced functions and renamed slot names of every soft key group, saves and loads
 * them as a project item, and forwards each change to per-slot tracker assigner functions.
 * ReplaceFunction and RenameFunctionSlot apply a change through the base class first, then send a
 * value event to the tracker for that group and slot. Load and Clear swap the whole state under
 * m_editedFunctionsLock, then notify every valid group and resend all slots to the trackers.
 * RefreshFunctions clears replacements whose function is no longer offered and resends the rest
 * outside the lock. Legacy tile mementos are converted on load for the live family.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.AssignerConfig;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    using Project = PRIRORA.ProjectLib.Project;
    /// <summary>
    /// SoftKeyFunctionGroupManager class
    /// </summary>
    public class SoftKeyFunctionGroupManager : BaseSoftKeyFunctionGroupManager, IProjectItem
    {
        #region IProjectItem related Definitions

        /// <summary>
        /// Saved data is version 2.1, and CheckValidDataVersion accepts any major version up to 2,
        /// so a file saved as 3.x is rejected.
        /// </summary>
        private const int CurrentIProjectItemMajorVersion = 2;
        private const int CurrentIProjectItemMinorVersion = 1;

        /// <summary>
        /// SlaveSoftKeyFunctionGroups appends these suffixes to a group name when binding its
        /// tracking controls.
        /// </summary>
        public const string SoftKeyReplacementTrackerNameSuffix = "_SoftKeysReplacementUpdate";
        public const string SoftKeyRenameTrackerNameSuffix = "_SoftKeysRenameUpdate";

        /// <summary>
        /// Trace source for the warning logged when Load gets no project data.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SoftKeyFunctionGroupManager",
            SourceLevels.Information);
        #endregion

        /// <summary>
        /// The the soft key function group manager
        /// </summary>
        private static SoftKeyFunctionGroupManager s_theSoftKeyFunctionGroupManager;

        /// <summary>
        /// Holds the default functions for the function slots
        /// </summary>
        private readonly Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> m_defaultFunctions =
            new Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem>();

        /// <summary>
        /// m_softKeyReplacementTrackerFunctions dictionary
        /// </summary>
        private readonly Dictionary<SoftKeyGroupId, Dictionary<int, SoftKeyReplacementTrackerAssignerFunction>>
            m_softKeyReplacementTrackerFunctions =
                SoftKeyGroupIdUtils.ValidSoftKeyGroups.ToDictionary(group => group, group =>
                    SoftKeyGroupIdUtils.SoftKeySlotIndices[group].ToDictionary(index => index,
                        index => new SoftKeyReplacementTrackerAssignerFunction(group, index)));

        /// <summary>
        /// m_softKeyRenameTrackerFunctions dictionary
        /// </summary>
        private readonly Dictionary<SoftKeyGroupId, Dictionary<int, SoftKeyRenameTrackerAssignerFunction>>
            m_softKeyRenameTrackerFunctions =
                SoftKeyGroupIdUtils.ValidSoftKeyGroups.ToDictionary(group => group, group =>
                    SoftKeyGroupIdUtils.SoftKeySlotIndices[group].ToDictionary(index => index,
                        index => new SoftKeyRenameTrackerAssignerFunction(group, index)));

        /// <summary>
        /// Constructor
        /// </summary>
        public SoftKeyFunctionGroupManager()
        {
            // The instance registers with the project only when a project client exists; without
            // one it is still published but is not added as a project item.
            if (Singleton<Project>.Instance.Client != null)
            {
                Singleton<Project>.Instance.Client.AddProjectItem(this, MementoSerializationScheme.Xml, false);
                // The LZ4 data contract serializer is told about both the current memento type and
                // the legacy tile memento type, and Load handles either one.
                Singleton<Project>.Instance.Client.AddDataContractLz4Serialization(this, new List<Type>()
                {
                    typeof(SoftKeyFunctionGroupsMemento),
                    typeof(TilesSoftKeyFunctionGroupManager.TileSoftKeyFunctionGroupsMemento)
                });
            }
            s_theSoftKeyFunctionGroupManager = this;
        }

        /// <summary>
        /// Gets the the instance.
        /// </summary>
        public static SoftKeyFunctionGroupManager TheInstance
        {
            get
            {
                PriroraAssert.Assert(s_theSoftKeyFunctionGroupManager != null);
                return s_theSoftKeyFunctionGroupManager;
            }
        }


        #region DataContract

        /// <summary>
        /// The soft key function groups memento class
        /// </summary>
        [DataContract]
        public class SoftKeyFunctionGroupsMemento : ProjectMemento
        {

            /// <summary>
            /// Gets or sets the replaced functions.
            /// </summary>
            /// <value>The replaced functions.</value>
            [DataMember]
            public Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> ReplacedFunctions
            { get; set; }

            /// <summary>
            /// Gets or sets the renamed function slot names.
            /// </summary>
            /// <value>The renamed function slot names.</value>
            [DataMember]
            public Dictionary<Tuple<SoftKeyGroupId, int>, string> RenamedFunctions
            { get; set; }
        }

        #endregion

        #region TileSoftKeyFunctionGroups Controls related stuff

        /// <summary>
        /// Refreshes the functions.
        /// </summary>
        /// <param name="functionMenuItems">The function menu items.</param>
        /// <param name="contextLabels"></param>
        /// <param name="functionMenuItemsNotToRemove"></param>
        public void RefreshFunctions(SoftKeyFunctionMenuItem[] functionMenuItems, Dictionary<Tuple<AssignerRegularity, int>, string> contextLabels, HashSet<SoftKeyFunctionMenuItem> functionMenuItemsNotToRemove = null)
        {
            // Collects the functions to resend, so the resend can happen after the lock is
            // released.
            Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> changedFunctions =
                new Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem>();

            lock (m_editedFunctionsLock)
            {
                // The loop runs over a ToArray snapshot, so it is unaffected if the
                // ReplaceFunction calls below change m_replacedFunctions.
                foreach (
                    KeyValuePair<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> keyValuePair in
                        m_replacedFunctions.ToArray())
                {
                    Tuple<SoftKeyGroupId, int> groupAndIndexTuple = keyValuePair.Key;
                    SoftKeyFunctionMenuItem curSoftKeyFunction = keyValuePair.Value;

                    // A function is cleared only when it is missing from functionMenuItems and is
                    // not in functionMenuItemsNotToRemove. Example: function F is absent from the
                    // array and the set is null; null != true is true, so F's slot is replaced
                    // with null.
                    if (!functionMenuItems.Contains(curSoftKeyFunction)
                    && functionMenuItemsNotToRemove?.Contains(curSoftKeyFunction) != true)
                    {
                        // This call runs while the lock is held, unlike the resends below.
                        ReplaceFunction(groupAndIndexTuple.Item1, groupAndIndexTuple.Item2, null, true);
                    }
                    else
                    {
                        // Only display-number functions and logic on/off functions get their
                        // context labels refreshed; the others are resent unchanged.
                        if (curSoftKeyFunction.IsDisplayNumber || curSoftKeyFunction.Regularity == AssignerRegularity.PRIRORA_RTR_LOGIC_ON || curSoftKeyFunction.Regularity == AssignerRegularity.PRIRORA_RTR_LOGIC_OFF)
                        {
                            //Update theDockingPane states
                            GraphicsAssigner.SoftKeyFunctionMenuItemExtensions.UpdateContextDisplay(curSoftKeyFunction, contextLabels);
                        }
                        changedFunctions[groupAndIndexTuple] = curSoftKeyFunction;
                    }
                }
            }
            //Send Function outside a locked state
            foreach (KeyValuePair<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> item in changedFunctions)
            {
                // Each kept function is replaced with itself, which reapplies it and pushes it to
                // its tracker again.
                ReplaceFunction(item.Key.Item1, item.Key.Item2, item.Value,true);
            }
        }

        /// <summary>
        /// Adds the default function.
        /// </summary>
        /// <param name="group">The soft key group.</param>
        /// <param name="index">The index.</param>
        /// <param name="functionMenuItem">The default function.</param>
        public void AddDefaultFunction(SoftKeyGroupId group, int index,
            SoftKeyFunctionMenuItem functionMenuItem)
        {
            // Defaults are what Clear restores and what replacements fall back to for legacy
            // mementos of version 1.2 or older; a later call for the same group and index
            // overwrites the earlier one.
            m_defaultFunctions[Tuple.Create(group, index)] = functionMenuItem;
        }

        /// <summary>
        /// Replaces the function.
        /// </summary>
        /// <param name="groupId">The soft key group.</param>>
        /// <param name="index">The index.</param>
        /// <param name="functionMenuItem">The function.</param>
        /// <param name="reapplyFunctions"></param>
        public override void ReplaceFunction(SoftKeyGroupId groupId, int index, SoftKeyFunctionMenuItem functionMenuItem, bool reapplyFunctions = true)
        {
            // Local state changes first and then the tracker is told; a null function is passed
            // through to the tracker as well.
            base.ReplaceFunction(groupId, index, functionMenuItem,reapplyFunctions);
            SendReplaceToTrackerFunction(groupId, index, functionMenuItem,reapplyFunctions);
        }

        /// <summary>
        /// Renames the function slot.
        /// </summary>
        /// <param name="groupId">The soft key group.</param>>
        /// <param name="index">The index.</param>
        /// <param name="newName">The new name.</param>
        public override void RenameFunctionSlot(SoftKeyGroupId groupId, int index, string newName)
        {
            // Same order as ReplaceFunction: the base rename runs first, then the tracker gets the
            // new name, which may be null.
            base.RenameFunctionSlot(groupId,index,newName);
            SendRenameToTrackerFunction(groupId, index, newName);
        }

        /// <summary>
        /// Sends the replace function to tracker function.
        /// </summary>
        /// <param name="group">The soft key group.</param>
        /// <param name="index">The index.</param>
        /// <param name="functionMenuItem">The replacement function.</param>
        /// <param name="reapplyFunctions"></param>
        private void SendReplaceToTrackerFunction(SoftKeyGroupId group, int index,
            SoftKeyFunctionMenuItem functionMenuItem, bool reapplyFunctions = true)
        {
            // The tracker dictionaries were built only for valid groups and their slot indices, so
            // a group or index outside them is skipped with nothing sent.
            if (m_softKeyReplacementTrackerFunctions.ContainsKey(@group) &&
                m_softKeyReplacementTrackerFunctions[@group].ContainsKey(index))
            {
                m_softKeyReplacementTrackerFunctions[@group][index].SendToDisplays(
                    new SoftKeyReplaceFunctionValueEventArgs(index, functionMenuItem,reapplyFunctions));
            }
        }

        /// <summary>
        /// Sends the rename to tracker function.
        /// </summary>
        /// <param name="group">The soft key group.</param>
        /// <param name="index">The index.</param>
        /// <param name="newName">The new name.</param>
        private void SendRenameToTrackerFunction(SoftKeyGroupId group, int index, string newName)
        {
            if (m_softKeyRenameTrackerFunctions.ContainsKey(@group) &&
                m_softKeyRenameTrackerFunctions[@group].ContainsKey(index))
            {
                m_softKeyRenameTrackerFunctions[@group][index].SendToDisplays(
                    new SoftKeyRenameFunctionSlotValueEventArgs(index, newName));
            }
        }

        /// <summary>
        /// Updates all tracker functions.
        /// </summary>
        /// <param name="groupId">The soft key group.</param>
        private void UpdateAllTrackerFunctions(SoftKeyGroupId groupId)
        {
            // Resends the stored state of every slot in the group. A slot with no entry yields
            // null from TryGetValue, so trackers are also sent null for slots that are not
            // replaced or not renamed.
            foreach (int index in SoftKeyGroupIdUtils.SoftKeySlotIndices[groupId])
            {
                Tuple<SoftKeyGroupId, int> key = Tuple.Create(groupId, index);

                // The lock is held per slot rather than for the whole group.
                lock (m_editedFunctionsLock)
                {
                    SoftKeyFunctionMenuItem softKeyFunctionMenuItem;
                    m_replacedFunctions.TryGetValue(key, out softKeyFunctionMenuItem);
                    // reapplyFunctions keeps its default of true here.
                    SendReplaceToTrackerFunction(groupId, index, softKeyFunctionMenuItem);

                    string newName;
                    m_renamedFunctionSlot.TryGetValue(key, out newName);
                    SendRenameToTrackerFunction(groupId, index, newName);
                }
            }
        }

        #endregion

        #region IProjectItem Members

        string IProjectItem.Name()
        {
            // The same string serves as item name and file name, because FileName returns Name.
            return "TileSoftKeyFunctionGroups";
        }

        string IProjectItem.FileName()
        {
            return ((IProjectItem) this).Name();
        }

        int IProjectItem.DataMajorVersion()
        {
            return CurrentIProjectItemMajorVersion;
        }

        int IProjectItem.DataMinorVersion()
        {
            return CurrentIProjectItemMinorVersion;
        }

        bool IProjectItem.UnsavedData()
        {
            // This class only reads and resets m_unsavedData; neither Load nor Clear changes it.
            return m_unsavedData;
        }

        void IProjectItem.ClearUnsavedDataFlag()
        {
            m_unsavedData = false;
        }

        void IProjectItem.Save(out ProjectItemMemento itemMemento)
        {
            SoftKeyFunctionGroupsMemento softKeyFunctionGroupsLiveMemento;

            lock (m_editedFunctionsLock)
            {
                // New dictionaries are built from the live ones under the lock, so later edits to
                // the live dictionaries do not show in the memento.
                softKeyFunctionGroupsLiveMemento = new SoftKeyFunctionGroupsMemento
                {
                    ReplacedFunctions = new Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem>(m_replacedFunctions),
                    RenamedFunctions = new Dictionary<Tuple<SoftKeyGroupId, int>, string>(m_renamedFunctionSlot)
                };
            }
            IProjectItem projectItem = this;
            // The memento records version 2.1 and the unsaved flag as it stands at save time.
            itemMemento = new ProjectItemMemento(softKeyFunctionGroupsLiveMemento, projectItem.Name(),
                projectItem.FileName(), projectItem.DataMajorVersion(), projectItem.DataMinorVersion(),
                projectItem.UnsavedData());
        }

        private Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> GetLegacyReplacedFunctions(
            ProjectItemMemento itemMemento, TilesSoftKeyFunctionGroupManager.TileSoftKeyFunctionGroupsMemento legacyLiveMemento)
        {
            Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem> replacedFunctions;
            // Replaced functions are read from the legacy memento only when its version is above
            // 1.2. Versions 1.3 and 2.0 are converted, while 1.2 and older fall back to a copy of
            // the defaults.
            if (itemMemento.MementoMajorVersion > 1 || itemMemento.MementoMinorVersion > 2)
            {
                // Each key's group is mapped through ConvertLegacyToCurrentGroups, while the slot
                // index and function are kept. If two legacy groups map to the same current group
                // and index, ToDictionary throws.
                replacedFunctions = legacyLiveMemento.FunctionGroups.ToDictionary(
                    curKeyValuePair =>
                        new Tuple<SoftKeyGroupId, int>(
                            TilesSoftKeyFunctionGroupManager.ConvertLegacyToCurrentGroups(curKeyValuePair.Key.Item1),
                            curKeyValuePair.Key.Item2),
                    curKeyValuePair => curKeyValuePair.Value);
            }
            else
            {
                //Before the current version this was saved in direct constructor
                replacedFunctions = new Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem>(m_defaultFunctions);
            }
            return replacedFunctions;
            
        }

        private Dictionary<Tuple<SoftKeyGroupId, int>, string> GetLegacyRenamedFunctions(
            ProjectItemMemento itemMemento, TilesSoftKeyFunctionGroupManager.TileSoftKeyFunctionGroupsMemento legacyLiveMemento)
        {
            Dictionary<Tuple<SoftKeyGroupId, int>, string> renamedFunctionSoftKeySlot;
            // Renames use a lower threshold, above 1.1. A 1.2 memento keeps its renames while its
            // replaced functions still come from the defaults, and 1.1 and older start with no
            // renames.
            if (itemMemento.MementoMajorVersion > 1 || itemMemento.MementoMinorVersion > 1)
            {
                renamedFunctionSoftKeySlot = legacyLiveMemento.RenamedFunctionSlots.ToDictionary(
                    curKeyValuePair =>
                        new Tuple<SoftKeyGroupId, int>(
                            TilesSoftKeyFunctionGroupManager.ConvertLegacyToCurrentGroups(curKeyValuePair.Key.Item1),
                            curKeyValuePair.Key.Item2),
                    curKeyValuePair => curKeyValuePair.Value);
            }
            else
            {
                //Before the current version this was saved in direct constructor
                renamedFunctionSoftKeySlot = new Dictionary<Tuple<SoftKeyGroupId, int>, string>();
            }
            return renamedFunctionSoftKeySlot;
        }


        void IProjectItem.Load(ProjectItemMemento itemMemento)
        {
            // A null memento only logs a warning and keeps the current state, but the notify and
            // tracker loop at the end still runs.
            if (itemMemento == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "No project data for project item {0}",
                    ((IProjectItem)this).Name());
            }
            else
            {
                if (itemMemento.Memento == null)
                {
                    // A memento wrapper with no payload is treated as an error rather than as
                    // empty data.
                    throw new NullReferenceException("Memento is null.");
                }
                SoftKeyFunctionGroupsMemento softKeyFunctionGroupsLiveMemento =
                    itemMemento.Memento as SoftKeyFunctionGroupsMemento;
                if (softKeyFunctionGroupsLiveMemento != null)
                {
                    lock (m_editedFunctionsLock)
                    {
                        // Copies are stored, so later edits do not write into the deserialized
                        // memento.
                        m_replacedFunctions = new Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem>(
                            softKeyFunctionGroupsLiveMemento.ReplacedFunctions);
                        m_renamedFunctionSlot = new Dictionary<Tuple<SoftKeyGroupId, int>, string>(
                            softKeyFunctionGroupsLiveMemento.RenamedFunctions);
                    }
                }
                else if(Options.Options.IsLiveFamily && itemMemento.Memento is TilesSoftKeyFunctionGroupManager.TileSoftKeyFunctionGroupsMemento)
                {
                    // The legacy tile memento is accepted only for the live family; otherwise it
                    // falls through to the type error below.
                    TilesSoftKeyFunctionGroupManager.TileSoftKeyFunctionGroupsMemento legacyLiveMemento =
                        itemMemento.Memento as TilesSoftKeyFunctionGroupManager.TileSoftKeyFunctionGroupsMemento;
                    lock (m_editedFunctionsLock)
                    {
                        m_replacedFunctions = GetLegacyReplacedFunctions(itemMemento, legacyLiveMemento);
                        m_renamedFunctionSlot = GetLegacyRenamedFunctions(itemMemento, legacyLiveMemento);
                    }
                }
                else
                {
                    throw new InvalidCastException(String.Format("Memento is of type {0}, but expected {1}.",
                        itemMemento.Memento.GetType(), typeof (SoftKeyFunctionGroupsMemento)));
                }
            }

            // After any load, including the null-memento case, every valid group is notified and
            // all its slots are resent to the trackers with reapplyFunctions true.
            foreach (SoftKeyGroupId group in SoftKeyGroupIdUtils.ValidSoftKeyGroups)
            {
                
                NotifySoftKeyGroups(group);
                UpdateAllTrackerFunctions(group);
            }
        }

        void IProjectItem.WaitForLoadCompletion()
        {
        }

        void IProjectItem.Clear()
        {
            // Resets replacements to a copy of the defaults registered through AddDefaultFunction
            // and drops all renames.
            lock (m_editedFunctionsLock)
            {
                lock (m_editedFunctionsLock)
                {
                    m_replacedFunctions =
                        new Dictionary<Tuple<SoftKeyGroupId, int>, SoftKeyFunctionMenuItem>(
                            m_defaultFunctions);
                    m_renamedFunctionSlot = new Dictionary<Tuple<SoftKeyGroupId, int>, string>();
                }
            }
            // As after Load, every group is notified and its trackers are resent, so the reset
            // state is pushed out too.
            foreach (SoftKeyGroupId group in SoftKeyGroupIdUtils.ValidSoftKeyGroups)
            {
                
                NotifySoftKeyGroups(group);
                UpdateAllTrackerFunctions(group);
            }
        }

        void IProjectItem.SafeShutdown()
        {
        }

        void IProjectItem.WaitForSafeShutdownCompletion()
        {
        }

        bool IProjectItem.CheckValidDataVersion(int dataMajorVer)
        {
            // Accepts any saved major version up to the current one, 2; minor versions are not
            // checked here.
            return dataMajorVer <= ((IProjectItem) this).DataMajorVersion();
        }

        #endregion
    }
}
