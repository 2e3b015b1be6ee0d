using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// What a controller does besides showing and requesting values: whether its function reaches a
    /// parameter, and how it stands in its function's master/slave grouping.
    /// </summary>
    public abstract partial class ParameterController
    {
        private bool outputEnabled;

        /// <summary>
        /// Whether the function's values reach a parameter: the controller is mapped to one that is
        /// enabled.
        /// </summary>
        public bool OutputEnabled => outputEnabled;

        /// <summary>Raised when <see cref="OutputEnabled"/> changes.</summary>
        public event EventHandler OutputEnabledChanged;

        private protected void SetOutputEnabled(bool enabled)
        {
            if (outputEnabled == enabled)
                return;
            outputEnabled = enabled;
            OutputEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether a parameter value shown by a function that is the slave of one master is set on
        /// that master, which hands it on to its slave through the grouping.
        /// </summary>
        protected virtual bool AppliesParameterValuesViaGroupingMasterWhenMonoSlave => true;

        /// <summary>
        /// Whether a function that recalls its own state (one that is stored) applies that state to
        /// a parameter it is mapped to, rather than showing the parameter's value.
        /// </summary>
        protected virtual bool AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller => true;

        /// <summary>
        /// Whether a value the function applies, in the given mode, is requested of the parameter.
        /// </summary>
        protected virtual bool MayEnterInputProcessingMode(InputProcessingMode inputProcessingMode) => true;

        private MasterSlaveGenericGrouping MasterSlaveGrouping => GenericFunction?.GenericGrouping as MasterSlaveGenericGrouping;

        /// <summary>
        /// The functions of other controllers that are slaves of this controller's function in its
        /// grouping; <paramref name="hasSlaves"/> tells whether there is any.
        /// </summary>
        public IEnumerable<IParameterControllerFunction> GetSlaveParameterControllerFunctions(out bool hasSlaves)
        {
            var grouping = MasterSlaveGrouping;
            var slaves = grouping == null
                ? new IParameterControllerFunction[0]
                : grouping.GetSlaveFunctions().OfType<IParameterControllerFunction>().ToArray();
            hasSlaves = slaves.Length != 0;
            return slaves;
        }

        /// <summary>
        /// Calls <paramref name="action"/> for each function of another controller that is a master
        /// of this controller's function in its grouping.
        /// </summary>
        public void ForAllGroupingMasterFunctions(Action<IParameterControllerFunction> action)
        {
            var grouping = MasterSlaveGrouping;
            if (grouping == null)
                return;
            foreach (var master in grouping.GetMasterFunctions().OfType<IParameterControllerFunction>().ToArray())
                action(master);
        }

        /// <summary>A function whose value is stored recalls its own state.</summary>
        private protected bool IsPrimaryStateRecaller
        {
            get
            {
                var storage = GenericFunction?.GenericStorage;
                return storage != null && !(storage is NoGenericStorage);
            }
        }

        /// <summary>
        /// A function that has slaves applies its values as their grouping master.
        /// </summary>
        private protected InputProcessingMode CurrentInputProcessingMode
        {
            get
            {
                var grouping = MasterSlaveGrouping;
                return grouping != null && grouping.GetSlaveFunctions().Count != 0
                    ? InputProcessingMode.MasterSlaveGroupingMasterFunctionUpdate
                    : InputProcessingMode.FunctionUpdate;
            }
        }

        /// <summary>The one master of this controller's function, when it has exactly one.</summary>
        private protected PRIRORA.GenericFunctionLib.GenericFunction SoleGroupingMaster
        {
            get
            {
                var masters = MasterSlaveGrouping?.GetMasterFunctions();
                return masters != null && masters.Count == 1 ? masters[0] : null;
            }
        }
    }

    public abstract partial class ParameterController<T>
    {
        private bool AppliesOwnValueUponAttachment => AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller && IsPrimaryStateRecaller;

        /// <summary>
        /// The master through which a parameter value is shown, when the function is the slave of
        /// one master of the same value type and values are applied that way; else null.
        /// </summary>
        private IParameterControllerFunction<T> MonoSlaveMasterFunction =>
            AppliesParameterValuesViaGroupingMasterWhenMonoSlave ? SoleGroupingMaster as IParameterControllerFunction<T> : null;

        private void RequestFunctionValue(Parameter<T> mapped)
        {
            if (!EqualityComparer<T>.Default.Equals(mapped.Value, function.CurrentValue))
                mapped.RequestSet(function.CurrentValue);
        }

        private void OnParameterIsEnabledChanged(object sender, EventArgs e) => UpdateOutputEnabled();

        private void UpdateOutputEnabled()
        {
            var mapped = parameter;
            SetOutputEnabled(mapped != null && mapped.IsEnabled);
            SetInputEnabled(mapped != null);
        }
    }
}
