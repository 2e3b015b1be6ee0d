/*
 * Keeps per-slot soft key edits, a replacement function and a custom name keyed by group and slot
 * index, and pushes the resulting function id and label to each IReplaceFunction registered for
 * that group. ReplaceFunction and RenameFunctionSlot update the shared dictionaries under
 * m_editedFunctionsLock and derive the label through GetFunctionLabel. They then mark the data
 * unsaved and notify listeners under a lock on m_notifyList. A newly registered listener is
 * cleared and then replayed with every stored replacement for its group. A label comes from a
 * non-empty custom name, or else from a default built from the menu item's display fields and
 * regularity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using MiscAssignerArgs = PRIRORA.NetworkTypes.MiscAssignerArgs;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    public abstract class BaseSoftKeyFunctionGroupManager
    {

        /// <summary>
        /// One listener list per group in SoftKeyGroupIdUtils.ValidSoftKeyGroups, built in the
        /// constructor. Methods index it directly, so a group outside that set throws
        /// KeyNotFoundException.
        /// </summary>
        protected readonly Dictionary<SoftKeyGroupId, List<IReplaceFunction>> m_notifyList;
        /// <summary>
        /// Replacement function per (group, slot index). It is guarded by m_editedFunctionsLock
        /// together with m_renamedFunctionSlot.
        /// </summary>
        protected Dictionary<Tuple<SoftKeyGroupId, Int32>, MiscAssignerArgs.SoftKeyFunctionMenuItem> m_replacedFunctions = new Dictionary<Tuple<SoftKeyGroupId, Int32>, MiscAssignerArgs.SoftKeyFunctionMenuItem>();
        public readonly Object m_editedFunctionsLock = new Object();
        /// <summary>
        /// Set by every replace or rename; nothing in this class clears it.
        /// </summary>
        protected bool m_unsavedData;
        /// <summary>
        /// Custom name per (group, slot index). An empty string stored here is treated like no
        /// name, and the default label is used instead.
        /// </summary>
        protected Dictionary<Tuple<SoftKeyGroupId, Int32>, String> m_renamedFunctionSlot = new Dictionary<Tuple<SoftKeyGroupId, Int32>, String>();

        protected BaseSoftKeyFunctionGroupManager()
        {
            m_notifyList = SoftKeyGroupIdUtils.ValidSoftKeyGroups.ToDictionary(groupId => groupId, groupId => new List<IReplaceFunction>());
        }

        /// <summary>
        /// Returns the raw stored name, or an empty string when none is stored, without falling
        /// back to the default label.
        /// </summary>
        public String GetRenamedFunctionSlot(SoftKeyGroupId group, Int32 index)
        {
            var tupleIndex = Tuple.Create(group, index);
            lock (m_editedFunctionsLock)
            {
                return m_renamedFunctionSlot.ContainsKey(tupleIndex) ? m_renamedFunctionSlot[tupleIndex] : "";
            }
        }

        /// <summary>
        /// Returns null for a slot that has no replacement.
        /// </summary>
        public MiscAssignerArgs.SoftKeyFunctionMenuItem GetFunctionInfo(SoftKeyGroupId group, Int32 index)
        {
            var tupleIndex = new Tuple<SoftKeyGroupId, Int32>(group, index);
            lock (m_editedFunctionsLock)
            {
                return m_replacedFunctions.ContainsKey(tupleIndex) ? m_replacedFunctions[tupleIndex] : null;
            }
        }

        /// <summary>
        /// Label precedence: a null item gives an empty label, a stored non-empty name wins,
        /// otherwise the default label is used. On a live-family system a still-empty default is
        /// replaced by the fixed live label.
        /// </summary>
        public String GetFunctionLabel(SoftKeyGroupId group, Int32 index, MiscAssignerArgs.SoftKeyFunctionMenuItem functionMenuItem)
        {
            if (functionMenuItem == null)
            {
                return String.Empty;
            }

            var tupleIndex = Tuple.Create(group, index);

            String label;
            lock (m_editedFunctionsLock)
            {
                if (!m_renamedFunctionSlot.TryGetValue(tupleIndex, out label))
                {
                    label = BuildDefaultLabel(functionMenuItem);
                }
                else if (label.Equals(""))
                {
                    label = BuildDefaultLabel(functionMenuItem);
                }
            }

            if (Options.Options.IsLiveFamily && label.Equals(""))
            {
                label = GetLiveFamilyLabel(functionMenuItem);
            }

            return label;
        }

        /// <summary>
        /// Maps a few internal function names to fixed captions. For example, Name
        /// "TapTempoFunction.TempoDelay" with Regular 3 gives "Rack 3 Tap Tempo". A regular outside
        /// 1 to 6, or any unlisted name, gives an empty string.
        /// </summary>
        private String GetLiveFamilyLabel(MiscAssignerArgs.SoftKeyFunctionMenuItem functionMenuItem)
        {
            String label = functionMenuItem.Name;
            int regular = functionMenuItem.Regular;

            //display labels for host panels in live
            for (int r = 1; r < 7; r++)
            {
                if (label.Equals("TapTempoFunction.TempoDelay") && regular == r)
                {
                    return "Rack " + r.ToString() + " Tap Tempo";
                }
            }

            switch (label)
            {
                case "ScreenPageRootItem.Automation":
                    return "Automation";
                case "ScreenPageRootItem.Overview":
                    return "Overview";
                case "ScreenPageRootItem.Effects":
                    return "Effects";
                case "ScreenPageRootItem.Matrix":
                    return "Matrix";
            }

            return "";
        }

        private enum LabelStyle
        {
            Plain,
            WithContext,
            Fire,
            Event,
            Effects,
        }

        /// <summary>
        /// Regularity is checked before the context fields, so a System, Transport or Monitor item
        /// gets its style even when it has no context text.
        /// </summary>
        private LabelStyle GetLabelStyle(MiscAssignerArgs.SoftKeyFunctionMenuItem functionMenuItem)
        {
            if (functionMenuItem.Regularity == AssignerRegularity.System)
            {
                return LabelStyle.Fire;
            }

            if (functionMenuItem.Regularity == AssignerRegularity.Transport)
            {
                return LabelStyle.Event;
            }

            if (functionMenuItem.Regularity == AssignerRegularity.Monitor)
            {
                return LabelStyle.Effects;
            }

            if (!String.IsNullOrEmpty(functionMenuItem.ContextDisplay) || !String.IsNullOrEmpty(functionMenuItem.DisplayNameWithContext))
            {
                return LabelStyle.WithContext;
            }

            return LabelStyle.Plain;
        }

        /// <summary>
        /// Worked example: ContextDisplay "Ch 5", no DisplayNameWithContext and DisplayName "Mute"
        /// join to "Ch 5 Mute". WithContext returns that as is, Effects returns "FX: Ch 5 Mute" and
        /// Fire returns "Ch 5 Fire". Plain is chosen only when both context fields are empty, and
        /// it returns DisplayName alone.
        /// </summary>
        private String BuildDefaultLabel(MiscAssignerArgs.SoftKeyFunctionMenuItem functionMenuItem)
        {
            // DisplayName stands in when DisplayNameWithContext is empty. The joining space is
            // added only when both parts are present.
            var displayNameWithContext = String.IsNullOrEmpty(functionMenuItem.DisplayNameWithContext) ? functionMenuItem.DisplayName : functionMenuItem.DisplayNameWithContext;
            var contextAndContextDisplay = new StringBuilder();
            if (!String.IsNullOrEmpty(functionMenuItem.ContextDisplay))
            {
                contextAndContextDisplay.Append(functionMenuItem.ContextDisplay);
            }

            if (!String.IsNullOrEmpty(displayNameWithContext))
            {
                if (contextAndContextDisplay.Length > 0)
                {
                    contextAndContextDisplay.Append(" ");
                }
                contextAndContextDisplay.Append(displayNameWithContext);
            }

            switch (GetLabelStyle(functionMenuItem))
            {
                case LabelStyle.Plain:
                    return functionMenuItem.DisplayName;
                case LabelStyle.WithContext:
                    return contextAndContextDisplay.ToString();
                case LabelStyle.Fire:
                    return functionMenuItem.ContextDisplay + " Fire";
                case LabelStyle.Event:
                    return functionMenuItem.ContextDisplay + " Event";
                case LabelStyle.Effects:
                    return "FX: " + contextAndContextDisplay.ToString();
            }
            return "";
        }

        /// <summary>
        /// Asks every listener of the group to clear itself before a full replay.
        /// </summary>
        protected void ClearGroups(SoftKeyGroupId group)
        {
            lock (m_notifyList)
            {
                foreach (var softKeyGroup in m_notifyList[group])
                {
                    softKeyGroup.Clear();
                }
            }
        }

        /// <summary>
        /// Replays all stored replacements for one group. Listeners are cleared first, then each
        /// slot is sent its function id with reapply set to true, followed by its label. Monitor
        /// locks are reentrant, so the nested GetFunctionLabel call can take m_editedFunctionsLock
        /// again on the same thread.
        /// </summary>
        protected void NotifySoftKeyGroups(SoftKeyGroupId groupId)
        {
            ClearGroups(groupId);

            lock (m_editedFunctionsLock)
            {
                foreach (var kvp in m_replacedFunctions.Where(entry => entry.Key.Item1 == groupId))
                {
                    var index = kvp.Key.Item2;
                    var functionMenuItem = kvp.Value;
                    var newName = GetFunctionLabel(groupId, index, functionMenuItem);

                    lock (m_notifyList)
                    {
                        if (m_notifyList.ContainsKey(groupId))
                        {
                            foreach (IReplaceFunction softKeyGroup in m_notifyList[groupId])
                            {
                                softKeyGroup.ReplaceFunction(index, functionMenuItem.GetFunctionId(), true);
                                softKeyGroup.RenameFunction(index, newName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null name removes the custom name, which restores the default label; any other string,
        /// including empty, is stored. The label comes from the slot's current replacement, so
        /// renaming a slot that has no replacement sends an empty label.
        /// </summary>
        public virtual void RenameFunctionSlot(SoftKeyGroupId groupId, int index, string newName)
        {
            var tupleIndex = Tuple.Create(groupId, index);
            MiscAssignerArgs.SoftKeyFunctionMenuItem replacedFunction;
            lock (m_editedFunctionsLock)
            {
                if (newName != null)
                {
                    m_renamedFunctionSlot[tupleIndex] = newName;
                }
                else
                {
                    m_renamedFunctionSlot.Remove(tupleIndex);
                }
                m_replacedFunctions.TryGetValue(tupleIndex, out replacedFunction);
            }
            var label = GetFunctionLabel(groupId, index, replacedFunction);

            m_unsavedData = true;

            lock (m_notifyList)
            {
                foreach (IReplaceFunction softKeyGroup in m_notifyList[groupId])
                {
                    softKeyGroup.RenameFunction(index, label);
                }
            }
        }

        /// <summary>
        /// Registration triggers a full replay, so the new listener starts with the group's current
        /// replacements and labels.
        /// </summary>
        public void AddSoftKeyFunctionGroups(SoftKeyGroupId group, IReplaceFunction softKeyGroup)
        {
            lock (m_notifyList)
            {
                m_notifyList[group].Add(softKeyGroup);
            }
            NotifySoftKeyGroups(group);
        }

        /// <summary>
        /// A null item clears both the replacement and the custom name for the slot, then sends a
        /// null function id and an empty label. Otherwise the item overwrites any earlier one, and
        /// an existing custom name is kept and still wins in the label. reapplyFunctions is passed
        /// through unchanged to every listener.
        /// </summary>
        public virtual void ReplaceFunction(SoftKeyGroupId groupId, Int32 index, MiscAssignerArgs.SoftKeyFunctionMenuItem functionMenuItem, bool reapplyFunctions = true)
        {
            Tuple<SoftKeyGroupId, int> tupleIndex;
            lock (m_editedFunctionsLock)
            {
                tupleIndex = Tuple.Create(groupId, index);
                if (functionMenuItem == null)
                {
                    m_replacedFunctions.Remove(tupleIndex);
                    m_renamedFunctionSlot.Remove(tupleIndex);
                }
                else
                {
                    m_replacedFunctions[tupleIndex] = functionMenuItem;
                }
            }
            var label = GetFunctionLabel(groupId, index, functionMenuItem);

            m_unsavedData = true;

            lock (m_notifyList)
            {
                foreach (IReplaceFunction softKeyGroup in m_notifyList[groupId])
                {
                    if (functionMenuItem == null)
                    {
                        softKeyGroup.ReplaceFunction(index, null, reapplyFunctions);
                    }
                    else
                    {
                        softKeyGroup.ReplaceFunction(index, functionMenuItem.GetFunctionId(), reapplyFunctions);
                    }
                    softKeyGroup.RenameFunction(index, label);
                }
            }
        }
    }
}
