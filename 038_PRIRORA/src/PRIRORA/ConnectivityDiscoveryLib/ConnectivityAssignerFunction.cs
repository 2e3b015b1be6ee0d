using PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    /// <summary>
    /// Input and output are enabled with enum units, but Input is empty, so incoming values are
    /// ignored.
    /// </summary>
    public class ConnectivityAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Defaults to DisplayAs.Unused with an empty ValueEventArgs as the initial value.
        /// </summary>
        public ConnectivityAssignerFunction(string name, AssignerRegularity regularity, int regular, int index) : base(name, regularity, regular, index, DisplayAs.Unused,
            new ValueEventArgs(), InputValidity.Enable, OutputValidity.Enable, DisplayUnits.Enum, LedColourType.Active)
        {
        }

        public ConnectivityAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, ValueEventArgs initVal)
            : base(name,
                regularity, regular, index, displayAs, initVal, InputValidity.Enable, OutputValidity.Enable, DisplayUnits.Enum, LedColourType.Active)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
