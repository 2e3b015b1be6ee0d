/*
 * Maps a function group's effects-rack-content functions onto whatever effect occupies an effects
 * rack slot. One shared content control per regularity, regular and index key is assigned to
 * "FXRackSlotContent" once, and its prepare and display events reach every group built for that
 * key. Each group stores the slot content, resets its slave selection and re-applies its functions
 * under GroupManager.GroupContentLock. MapFunctionId then redirects each content function to the
 * effect's master regular or selected slave regular, or to NoFunction. Afterwards the group
 * updates its availability LED, the shared slave function and GroupContentChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using GraphicsAssigner;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib {
    public class EffectFunctionGroup : FunctionGroup {
        public const string EffectInName = "EffectIn()";
        public const string EffectResetName = "EffectReset()";
        protected static readonly SeverityTraceSource Trace = new SeverityTraceSource("EffectFunctionGroup");
        private static readonly InsertRackObjectBuilder InsertRackObjectBuilder = new InsertRackObjectBuilder();
        /// <summary>
        /// These static caches let groups created for the same key share one slave function and one
        /// slot-content control.
        /// </summary>
        private static readonly Dictionary<FunctionGroupSpecifier, EffectSlaveFunction> SlaveFunctions = new Dictionary<FunctionGroupSpecifier, EffectSlaveFunction>();
        private static readonly Dictionary<FunctionGroupSpecifier, CachedEventAssignerControl> CachedEventAssignerControls = new Dictionary<FunctionGroupSpecifier, CachedEventAssignerControl>();
        /// <summary>
        /// MapFunctionId returns this for content functions when the slot has no usable effect.
        /// </summary>
        private static readonly NetworkFunctionId NoFunction = new NetworkFunctionId("No Function", AssignerRegularity.TextDisplay, 0, 0, AssignerFunctionLocation.Control);
        /// <summary>
        /// Holds names for building the In and Reset function names; a rack type without an entry
        /// uses its enum name.
        /// </summary>
        private static readonly Dictionary<EffectsRackType, string> EffectsRackTypeNames = new Dictionary<EffectsRackType, string>();
        private readonly ReadonlyLedAssignerFunction _availableLed;
        private readonly EffectSlaveFunction _slaveFunction;

        private readonly EffectsRackType _effectsRackType;
        private EffectsRackSlotContentValueEventArgs _slotContent;

        /// <summary>
        /// A value of -1 means no slave is selected, so content functions target the master
        /// regular.
        /// </summary>
        private int _slotSlaveRegular = -1;

        /// <summary>
        /// Set by the last prepare event; display events are ignored while it is false.
        /// </summary>
        private bool _slotContentValid;

        public EffectFunctionGroup(FunctionGroupId groupId, EffectsRackType effectsRackType, string visibleFunctionName = null) : base(groupId) {
            _effectsRackType = effectsRackType;
            if (!String.IsNullOrEmpty(visibleFunctionName)) {
                _availableLed = new ReadonlyLedAssignerFunction(visibleFunctionName, groupId.Regularity, groupId.Regular, groupId.Index, LedStatus.Off);
            }

            var key = new FunctionGroupSpecifier(groupId.Regularity, groupId.Regular, groupId.Index);
            if (!SlaveFunctions.TryGetValue(key, out _slaveFunction)) {
                _slaveFunction = new EffectSlaveFunction("EffectSlave", groupId.Regularity, groupId.Regular, groupId.Index);
                SlaveFunctions.Add(key, _slaveFunction);
            }
            _slaveFunction.ClearFile(this);
            CachedEventAssignerControl cachedStub;
            bool created = false;
            // Only a newly created control is assigned by name, so each shared control is assigned
            // once while every group adds its own handlers to it.
            if (!CachedEventAssignerControls.TryGetValue(key, out cachedStub)) {
                cachedStub = new CachedEventAssignerControl(groupId.Name + "_SlotContentHelperCtl", groupId.Regularity, groupId.Regular, groupId.Index);
                created = true;
                CachedEventAssignerControls.Add(key, cachedStub);
            }
            cachedStub.RegisterForPrepareEvent(OnSlotContentPrepare);
            cachedStub.RegisterForDisplayEvent(OnSlotContentDisplay);
            if (created)
                AssignerLib.Assigner.TheAssigner.AssignByName(cachedStub, "FXRackSlotContent", groupId.Regularity, groupId.Regular, 0, AssignerFunctionLocation.Display);
        }

        public static InsertRackObjectBuilder RackObjectBuilder {
            get { return InsertRackObjectBuilder; }
        }

        public event EffectGroupContentChangedDelegate GroupContentChanged;

        private static string EffectFunctionName(EffectsRackType effectsRackType, string additionalFuncName) {
            string typeName;
            if (!EffectsRackTypeNames.TryGetValue(effectsRackType, out typeName))
                typeName = effectsRackType.ToString();
            return typeName + additionalFuncName;
        }

        private void NotifyContentChanged() {
            // Content is available only when the slot holds exactly this group's rack type.
            bool avail = _slotContent != null && _slotContent.EffectsRackType == _effectsRackType;
            if (_availableLed != null)
                _availableLed.SendToDisplays(avail ? LedValueEventArgs.On : LedValueEventArgs.Off);
            if (avail) {
                // Right after SetSlotContent this sends -1, because the slave selection has just
                // been reset.
                _slaveFunction.SendToDisplays(new IntValueEventArgs(_slotSlaveRegular));
            }
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null invocation.
            EffectGroupContentChangedDelegate tmp = GroupContentChanged;
            if (tmp != null)
                tmp(_slotContent, _slotSlaveRegular);
        }

        private void OnSlotContentDisplay(object sender, ValueEventArgs e) {
            if (_slotContentValid) {
                // The as cast yields null for other message types, and SetSlotContent treats null
                // as cleared content.
                var message = e as EffectsRackSlotContentValueEventArgs;
                SetSlotContent(message);
            }
        }

        private void OnSlotContentPrepare(object sender, PrepareEventArgs e) {
            // An invalid output clears the content at once, without waiting for a display event.
            _slotContentValid = e.OutputValid == OutputValidity.Valid;
            if (!_slotContentValid)
                SetSlotContent(null);
        }

        private static void EnsureRackObjectsBuilt(EffectsRackSlotContentValueEventArgs slotContent) {
            // the effect itself first
            InsertRackObjectBuilder.EnsureRackObjectBuilt(slotContent.EffectsRackType, slotContent.MasterRegularity, slotContent.MasterRegular);

            // and then any associated RackObjects referenced in the slave layer
            foreach (int regular in slotContent.SlaveRegulars) {
                InsertRackObjectBuilder.EnsureRackObjectBuilt(slotContent.EffectsRackType, slotContent.SlaveRegularity, regular);
            }
        }

        /// <summary>
        /// Rack objects are built before the lock is taken, fields change and functions are
        /// re-applied inside it, and listeners are notified only after it is released.
        /// </summary>
        private void SetSlotContent(EffectsRackSlotContentValueEventArgs slotContent) {
            if (slotContent != null) {
                // make sure we've got such an Effects Rack available
                EnsureRackObjectsBuilt(slotContent);
            }
            lock (GroupManager.GroupContentLock) {
                _slotContent = slotContent;
                _slotSlaveRegular = -1;
                ApplyContainedFunctionsToAllControlGroups();
            }
            NotifyContentChanged();
        }

        /// <summary>
        /// Content that is missing, NotSet, Other or of another rack type gives NoFunction, except
        /// that a group of type NotSet accepts any usable type. The result keeps the requested
        /// index and location. It targets the slave regularity and selected slave when one is set,
        /// otherwise the master regularity and regular.
        /// </summary>
        protected override NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup) {
            if (functionIdFromGroup.Regularity != AssignerRegularity.EffectsRackContent)
                return functionIdFromGroup;
            if (_slotContent == null || _slotContent.EffectsRackType == EffectsRackType.NotSet ||
                _slotContent.EffectsRackType == EffectsRackType.Other)
                return NoFunction;
            if (_slotContent.EffectsRackType != _effectsRackType && _effectsRackType != EffectsRackType.NotSet)
                return NoFunction;
            string funcName;
            if (functionIdFromGroup.Name == EffectInName)
                funcName = EffectFunctionName(_slotContent.EffectsRackType, "In");
            else if (functionIdFromGroup.Name == EffectResetName)
                funcName = EffectFunctionName(_slotContent.EffectsRackType, "Reset");
            else
                funcName = functionIdFromGroup.Name;
            return _slotSlaveRegular >= 0
                ? new NetworkFunctionId(funcName, _slotContent.SlaveRegularity, _slotSlaveRegular, functionIdFromGroup.Index, functionIdFromGroup.Location)
                : new NetworkFunctionId(funcName, _slotContent.MasterRegularity, _slotContent.MasterRegular, functionIdFromGroup.Index, functionIdFromGroup.Location);
        }

        /// <summary>
        /// Does nothing while the slot is empty. A negative value points content functions back at
        /// the master regular.
        /// </summary>
        internal void SetSlotSlaveRegular(int slotSlaveRegular) {
            if (_slotContent != null) {
                lock (GroupManager.GroupContentLock) {
                    _slotSlaveRegular = slotSlaveRegular;
                    ApplyContainedFunctionsToAllControlGroups();
                }
                NotifyContentChanged();
            }
        }

        /// <summary>
        /// Prints the current content's rack type, master and slave regulars, then this group's
        /// type and slave selection.
        /// </summary>
        protected override void ShowInfo() {
            base.ShowInfo();
            var sb = new StringBuilder();
            if (_slotContent != null) {
                sb.Append(_slotContent.EffectsRackType.ToString()).Append(", Master ").Append(_slotContent.MasterRegularity).Append(" ")
                    .Append(_slotContent.MasterRegular).Append(", Slaves ").Append(_slotContent.SlaveRegularity);
                foreach (int slaveRegular in _slotContent.SlaveRegulars) {
                    sb.Append(" ").Append(slaveRegular);
                }
            }
            Console.WriteLine("Group Effect Type: {0}", _effectsRackType);
            Console.WriteLine("Group's EffectsRack slot's content: {0}", sb);
            Console.WriteLine("Group's current m_slotSlaveRegular: {0}", _slotSlaveRegular);
        }
    }
}
