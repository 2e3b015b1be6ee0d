/*
 * Holds a Blacklight port mode as a generic enum function, wired to an assigner function for
 * surface input, a storage choice and no grouping. Surface input passes through the nested
 * assigner, which traces each accepted value. When a new value reaches the hardware stage,
 * UpdateHardware raises BlacklightPortModeChanged with the current mode and the assigner's regular
 * index. Code can also set the mode through the property, which marks the change as application
 * driven.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.Blacklight.GenericControl.Functions
{
    public class BlacklightPortModeFunction : EnumGenericFunction<BlacklightPortMode>, IProvidesBlacklightPortMode
    {
        /// <summary>
        /// Assigner that links surface input to the enclosing function, using the port-mode display
        /// style and the name, regularity, regular and index taken from the function id.
        /// </summary>
        private class BlacklightPortModeAssignerFunction : EnumGenericAssignerFunction<BlacklightPortMode>
        {
            public BlacklightPortModeAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<BlacklightPortMode> enumGenericFunction) :
                base(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, legends, enumGenericFunction, DisplayAs.BlacklightPortModeGenericAssignerFunction)
            {
            }

            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                                                                    ValueEventArgs linkedRawInputVal, out bool ignoreAction)
            {
                // The base decides both the value to apply and whether the input is ignored; only
                // accepted input is traced.
                var actionModifiedValue = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
                if (!ignoreAction)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0,
                        "BlacklightPortModeFunction {0} received input {1} from {2} so applying {3}.",
                        Name, linkedRawInputVal, linkedRawInputVal.SurfaceId, actionModifiedValue);
                }

                return actionModifiedValue;
            }
        }

        private readonly static SeverityTraceSource TraceSource = new SeverityTraceSource("BlacklightPortModeFunction", SourceLevels.Information);

        /// <summary>
        /// Both mode lists come from the helper once, at type initialisation, and are shared by all
        /// instances.
        /// </summary>
        public static readonly BlacklightPortMode[] ValidRequestedModes = BlacklightPortModeHelper.ValidRequestedBlacklightPortModes();
        public static readonly BlacklightPortMode[] ValidConfiguredModes = BlacklightPortModeHelper.ValidConfiguredBlacklightPortModes();

        /// <summary>
        /// Each legend array holds a short and a long legend.
        /// </summary>
        public static readonly string[] RequestedLegends = new string[2] { "RBPM", "Requested BlacklightPortMode" };
        public static readonly string[] ConfiguredLegends = new string[2] { "CBPM", "Configured BlacklightPortMode" };

        public BlacklightPortMode BlacklightPortMode
        {
            get { return CurrentEnumValue.EnumValue; }
            // Setting goes through SetValue as an application-driven change, so it follows the
            // same path as other value changes and does not write the field directly.
            set { SetValue(new EnumValueEventArgs<BlacklightPortMode>(value), false, FunctionNewValueOrigin.ApplicationDriven); }
        }

        public BlacklightPortModeFunction(FunctionId functionId, string[] legends, EnumValueEventArgs<BlacklightPortMode> initValue,
                                          IEnumerable<BlacklightPortMode> validEntries, bool requiresStorage)
            : base(initValue, validEntries, false)
        {
            // requiresStorage decides between showfile storage and no storage.
            SetFunctions(new BlacklightPortModeAssignerFunction(functionId, legends, this),
                                GetGenericStorage(requiresStorage),
                                new NoGenericGrouping(this));
        }

        public event EventHandler BlacklightPortModeChanged;

        protected override void UpdateHardware()
        {
            RaiseBlacklightPortModeChanged();
        }

        private void RaiseBlacklightPortModeChanged()
        {
            var handler = BlacklightPortModeChanged;
            // Copying the handler first means a handler removed between the check and the call
            // cannot cause a null invocation.
            handler?.Invoke(this, new BlacklightPortModeEventArgs(CurrentEnumValue, GenericAssignerFunction.Id.Regular));
        }

        /// <summary>
        /// When storage is needed, the mode is saved in the showfile as a device project item;
        /// otherwise NoGenericStorage keeps it out of the showfile.
        /// </summary>
        private GenericStorage GetGenericStorage(bool requiresStorage)
        {
            return requiresStorage
                ? (GenericStorage)new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.Device)
                : new NoGenericStorage(this);
        }
    }
}
