/*
 * Provides a function group with placeholder slots named SoftKey() and told apart by index. At
 * lookup time each slot maps to the function id assigned to its index, or to a NoFunction id when
 * none is assigned. Read-only string functions, one per index, carry the key labels.
 * ReplaceFunction and Clear change the mapping and then reapply the group's functions to its
 * control groups. RenameFunction and Clear write the label text.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AssignerGroups
{
    public class SoftKeyFunctionGroup : FunctionGroup, IReplaceFunction
    {
        private const string placeholderFunctionName = "SoftKey()";
        private readonly Dictionary<int, NetworkFunctionId> replacementIds = new Dictionary<int, NetworkFunctionId>();
        private readonly Dictionary<int, ReadonlyStringAssignerFunction> labelFunctions = new Dictionary<int, ReadonlyStringAssignerFunction>();
        /// <summary>
        /// Guards replacementIds and labelFunctions. Where GroupManager.GroupContentLock is also
        /// needed, it is taken first.
        /// </summary>
        private readonly object syncLock = new object();

        public SoftKeyFunctionGroup(FunctionGroupId groupId) : base(groupId)
        {
        }

        public SoftKeyFunctionGroup(string name, AssignerRegularity regularity, int regular, int index) : this(new FunctionGroupId(name, regularity, regular, index))
        {
        }

        /// <summary>
        /// A soft key group of a name and regularity, with its regular and index as the main screen's user key groups
        /// (026) name them: the channel and the screen index. Any left out is 0.
        /// </summary>
        public SoftKeyFunctionGroup(string name, AssignerRegularity regularity, int? channel = null, int? screenIndex = null)
            : this(name, regularity, channel ?? 0, screenIndex ?? 0)
        {
        }

        private static readonly NetworkFunctionId noFunctionId =
                new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Remote);
        /// <summary>
        /// Example: after ReplaceFunction(2, X), a SoftKey() entry with index 2 maps to X; after
        /// ReplaceFunction(2, null) or Clear, it maps to noFunctionId. The name compare is ordinal
        /// and case-sensitive, and ids with any other name pass through unchanged.
        /// </summary>
        protected override NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
        {
            lock (syncLock)
            {
                if (functionIdFromGroup.Name.Equals(placeholderFunctionName, StringComparison.Ordinal))
                {
                    if (this.replacementIds.ContainsKey(functionIdFromGroup.Index))
                    {
                        return this.replacementIds[functionIdFromGroup.Index];
                    }
                    else
                    {
                        return noFunctionId;
                    }
                }
            }

            return functionIdFromGroup;
        }

        private static readonly string[] labelLegends = { "SoftKeyLabelLegend" };

        /// <summary>
        /// The slot is matched by index alone, which lets MapFunctionId replace it. Regularity and
        /// regular are fixed at Singular and 0.
        /// </summary>
        public void AddPlaceholderFunction(int index)
        {
            AddFunction(placeholderFunctionName, AssignerRegularity.Singular, 0, index, AssignerFunctionLocation.Remote);
        }

        /// <summary>
        /// Creates the label function for an index once, with empty text and a name built from the
        /// group name, SoftKeyLabel and the index. Later calls for that index reuse it.
        /// </summary>
        public void AddSoftKeyLabelFunction(int index)
        {
            ReadonlyStringAssignerFunction readonlyStringAssignerFunction;

            lock (syncLock)
            {
                if (!this.labelFunctions.TryGetValue(index, out readonlyStringAssignerFunction))
                {
                    readonlyStringAssignerFunction = new ReadonlyStringAssignerFunction(this.Id.Name + "SoftKeyLabel" + index.ToString(), this.Id.Regularity, this.Id.Regular, this.Id.Index, string.Empty, labelLegends);
                    this.labelFunctions.Add(index, readonlyStringAssignerFunction);
                }
            }

            AddFunction(new NetworkFunctionId(readonlyStringAssignerFunction.Id, AssignerFunctionLocation.Remote));
        }

        /// <summary>
        /// With reapplyFunctions false, a caller can change several indices and reapply once. The
        /// mapping still takes effect at the next reapply.
        /// </summary>
        public void ReplaceFunction(int index, NetworkFunctionId newId, bool reapplyFunctions = true)
        {
            lock (GroupManager.GroupContentLock)
            {
                lock (this.syncLock)
                {
                    if (newId != null)
                    {
                        this.replacementIds[index] = newId;
                    }
                    else
                    {
                        this.replacementIds.Remove(index);
                    }
                }
                if (reapplyFunctions)
                {
                    this.ApplyContainedFunctionsToAllControlGroups();
                }
            }
        }

        /// <summary>
        /// Does nothing for an index that has no label function. The text is sent after syncLock is
        /// released.
        /// </summary>
        public void RenameFunction(int index, string functionLabel)
        {
            ReadonlyStringAssignerFunction readonlyStringAssignerFunction;

            lock (syncLock)
            {
                this.labelFunctions.TryGetValue(index, out readonlyStringAssignerFunction);
            }

            if (readonlyStringAssignerFunction != null)
            {
                readonlyStringAssignerFunction.SendValue(functionLabel);
            }
        }

        /// <summary>
        /// The labels are copied under the lock and blanked only after both locks are released.
        /// </summary>
        public void Clear()
        {
            ReadonlyStringAssignerFunction[] labels;

            lock (GroupManager.GroupContentLock)
            {
                lock (this.syncLock)
                {
                    this.replacementIds.Clear();
                    labels = this.labelFunctions.Values.ToArray();
                }
                this.ApplyContainedFunctionsToAllControlGroups();
            }

            foreach (var label in labels)
            {
                label.SendValue(string.Empty);
            }
        }
    }
}
