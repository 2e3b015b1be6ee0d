namespace PRIRORA.AssignerLib.Adaptors
{
    using NetworkTypes;

    public partial class DoublePressRejectSwitch
    {
        private partial class RejectSwitchFunction
        {
            /// <summary>The switch function that faces the surface in place of the wrapped one.</summary>
            public RejectSwitchFunction(FunctionId functionId, DoublePressRejectSwitch adaptor, ulong secondPressRejectThresholdMs,
                                        ValueEventArgs initialValue, LedColourType baseColour, string[] legends)
                : base(functionId, DisplayAs.Switch, initialValue, baseColour: baseColour)
            {
                this.m_adaptor = adaptor;
                this.secondPressRejectThresholdMs = secondPressRejectThresholdMs;
                AddLegends(legends);
            }
        }
    }
}
