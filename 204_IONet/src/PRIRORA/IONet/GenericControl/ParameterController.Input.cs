using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Whether a controller takes values from its function, and how a grouping master's function
    /// follows the parameters of its slaves.
    /// </summary>
    public abstract partial class ParameterController
    {
        private bool inputEnabled;

        /// <summary>Whether values applied to the function are taken: the controller is mapped to a parameter.</summary>
        public bool InputEnabled => inputEnabled;

        /// <summary>Raised when <see cref="InputEnabled"/> changes.</summary>
        public event EventHandler InputEnabledChanged;

        private protected void SetInputEnabled(bool enabled)
        {
            if (inputEnabled == enabled)
                return;
            inputEnabled = enabled;
            InputEnabledChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract partial class ParameterController<T>
    {
        /// <summary>
        /// Whether the function, as a grouping master whose slaves are all mapped to parameters
        /// (each has a value), is set to a value, and to which: by default to the slaves' value when
        /// they all hold the same one.
        /// </summary>
        protected virtual bool ApplyParameterValuesToGroupingMasterWhenAllSlavesHaveValue(out T parameterValue)
        {
            var values = SlaveParameterValues();
            parameterValue = values.Length != 0 ? values[0] : default(T);
            return values.Length != 0 && values.All(value => EqualityComparer<T>.Default.Equals(value, values[0]));
        }

        private T[] SlaveParameterValues()
        {
            return GetSlaveParameterControllerFunctions(out _)
                .Select(slave => slave.ParameterController?.Parameter as Parameters.Parameter<T>)
                .Where(slaveParameter => slaveParameter != null)
                .Select(slaveParameter => slaveParameter.Value)
                .ToArray();
        }

        /// <summary>
        /// A parameter value shown by a slave's function that is not handed to a sole master is
        /// given to each master through <see cref="ApplyParameterValuesToGroupingMasterWhenAllSlavesHaveValue"/>.
        /// </summary>
        private void ApplyParameterValuesToGroupingMasters()
        {
            if (MonoSlaveMasterFunction != null)
                return;
            ForAllGroupingMasterFunctions(master => (master.ParameterController as ParameterController<T>)?.ApplySlaveParameterValues());
        }

        private void ApplySlaveParameterValues()
        {
            var slaves = GetSlaveParameterControllerFunctions(out var hasSlaves).ToArray();
            if (!hasSlaves || slaves.Any(slave => slave.ParameterController?.Parameter == null))
                return;
            if (ApplyParameterValuesToGroupingMasterWhenAllSlavesHaveValue(out var value)
                && !EqualityComparer<T>.Default.Equals(function.CurrentValue, value))
                function.SetValue(value);
        }
    }
}
