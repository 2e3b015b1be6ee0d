using System.Collections.Generic;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Joins a generic function to a network parameter: the parameter's value is shown by the
    /// function, and a value applied to the function is requested of the parameter.
    /// </summary>
    public abstract partial class ParameterController : IMapsToParameter
    {
        /// <summary>The function that shows and sets the parameter's value.</summary>
        public abstract PRIRORA.GenericFunctionLib.GenericFunction GenericFunction { get; }

        /// <summary>The parameter mapped now, or null.</summary>
        public abstract Parameter Parameter { get; }

        /// <summary>
        /// Maps the controller to <paramref name="parameter"/> in place of any earlier one; false,
        /// and nothing changed, when the parameter is not of the type this controller holds.
        /// </summary>
        public abstract bool Map(Parameter parameter);

        /// <summary>Leaves the mapped parameter, if any.</summary>
        public abstract void Unmap();

        /// <summary>The id of the assigner function that shows and sets the parameter.</summary>
        public PRIRORA.NetworkTypes.FunctionId MappingKey => GenericFunction?.GenericAssignerFunction?.Id;
    }

    /// <summary>
    /// A <see cref="ParameterController"/> for parameters of type <typeparamref name="T"/>.
    /// </summary>
    public abstract partial class ParameterController<T> : ParameterController, IControlsParameter<T>
    {
        private readonly IParameterControllerFunction<T> function;
        private readonly object syncRoot = new object();
        private Parameter<T> parameter;

        protected ParameterController(IParameterControllerFunction<T> function)
        {
            this.function = function;
            function.ParameterController = this;
            function.SetUpdateHardwareHandler(OnFunctionValueApplied);
        }

        public override PRIRORA.GenericFunctionLib.GenericFunction GenericFunction => function as PRIRORA.GenericFunctionLib.GenericFunction;

        public override Parameter Parameter => parameter;

        public override bool Map(Parameter newParameter)
        {
            if (!(newParameter is Parameter<T> typedParameter))
                return false;

            lock (syncRoot)
            {
                UnmapLocked();
                parameter = typedParameter;
                typedParameter.ValueUpdated += OnParameterValueUpdated;
                typedParameter.SetMapped(this, true);
                typedParameter.IsEnabledChanged += OnParameterIsEnabledChanged;
            }

            UpdateOutputEnabled();
            // The function shows the parameter's value from the moment it is mapped; a function
            // that recalls its own state applies that state to the parameter instead.
            if (AppliesOwnValueUponAttachment)
                RequestFunctionValue(typedParameter);
            else
                ShowValue(typedParameter.Value);
            return true;
        }

        public override void Unmap()
        {
            lock (syncRoot)
            {
                UnmapLocked();
            }
            UpdateOutputEnabled();
        }

        private void UnmapLocked()
        {
            if (parameter == null)
                return;
            parameter.ValueUpdated -= OnParameterValueUpdated;
            parameter.SetMapped(this, false);
            parameter.IsEnabledChanged -= OnParameterIsEnabledChanged;
            parameter = null;
        }

        private void OnParameterValueUpdated(object sender, ParameterValueUpdatedEventArgs<T> e)
        {
            ShowValue(e.Value);
            ApplyParameterValuesToGroupingMasters();
        }

        /// <summary>
        /// A value the function already holds is not set again, so the parameter's answer to a
        /// request made from the function does not come back into it.
        /// </summary>
        private void ShowValue(T value)
        {
            if (!EqualityComparer<T>.Default.Equals(function.CurrentValue, value))
                (MonoSlaveMasterFunction ?? function).SetValue(value);
        }

        /// <summary>
        /// A value the parameter already holds is not requested again.
        /// </summary>
        private void OnFunctionValueApplied(T value)
        {
            if (!MayEnterInputProcessingMode(CurrentInputProcessingMode))
                return;
            var mapped = parameter;
            if (mapped != null && !EqualityComparer<T>.Default.Equals(mapped.Value, value))
                mapped.RequestSet(value);
        }
    }
}
