/*
 * Assigner function that carries server-to-client slot assignment events to displays. It is
 * output-only: its Input override ignores any value it receives.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Connectivity;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    public class ServerToClientSlotAssignerFunction : AssignerFunction
    {
        #region Constructor

        public ServerToClientSlotAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.ServerToClientSlotAssignmentValueEventArgs, null, InputValidity.ConnectWithOneInput, OutputValidity.ConnectWithArrayOrByGroup, DisplayUnits.SignalsText, LedColourType.None, true)
        { }

        #endregion

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
