using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.FrontPanel.Shared.Query
{
    /// <summary>
    /// A path's query hold switch ("QueryHold"): the path is queried while the switch is held, and the query ends
    /// when it is let go. Its LED is lit while held.
    /// </summary>
    public class QueryHoldFunction : AssignerFunction
    {
        private readonly QueryManager queryManager = Singleton<QueryManager>.Instance;
        private readonly RegularAndRegularity path;

        public QueryHoldFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
        {
            path = new RegularAndRegularity(regularity, regular);
        }

        protected override void Input(ValueEventArgs e)
        {
            if (!(e is SwitchValueEventArgs press))
            {
                return;
            }
            if (press.SwitchValue == SwitchEventType.Press)
            {
                queryManager.Query(QueryFunction.QueryOf(path));
                SendToDisplays(LedValueEventArgs.On);
            }
            else if (press.SwitchValue == SwitchEventType.Release)
            {
                queryManager.Unquery();
                SendToDisplays(LedValueEventArgs.Off);
            }
        }
    }
}
