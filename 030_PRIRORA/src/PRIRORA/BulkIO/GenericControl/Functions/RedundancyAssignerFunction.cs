namespace PRIRORA.BulkIO.GenericControl.Functions
{
    using IODevice;
    using IONet.GenericControl;
    using NetworkTypes;
    using NetworkTypes.IODevice;

    /// <summary>
    /// Shows the component's current Redundancy. It sends again whenever RedundancyChanged fires.
    /// </summary>
    public sealed class RedundancyAssignerFunction : OutputOnlyAssignerFunction
    {
        private readonly IHasRedundancy redundantComponent;

        /// <summary>
        /// Initialises a new instance of the
        /// <see cref="RedundancyAssignerFunction" /> class using the
        /// specified function id and <see cref="IHasRedundancy" />
        /// instance.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="redundantComponent">
        /// The <see cref="IHasRedundancy" /> instance.
        /// </param>
        public RedundancyAssignerFunction(FunctionId functionId, IHasRedundancy redundantComponent)
            : base(functionId, DisplayAs.LedValue, null)
        {
            this.redundantComponent = redundantComponent;
            this.redundantComponent.RedundancyChanged += IHasRedundancyRedundancyChanged;

            // The base starts with a null value, so the current redundancy is sent straight away.
            ComputeValue(this.redundantComponent.Redundancy);
        }

        private void IHasRedundancyRedundancyChanged(object sender, RedundancyEventArgs e)
        {
            UpdateValue();
        }

        private void UpdateValue()
        {
            ComputeValue(redundantComponent.Redundancy);
        }

        private void ComputeValue(Redundancy newValue)
        {
            SendToDisplays(new RedundancyValueEventArgs(newValue));
        }
    }
}
