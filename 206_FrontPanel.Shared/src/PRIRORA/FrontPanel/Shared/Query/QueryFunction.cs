using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.FrontPanel.Shared.Query
{
    /// <summary>
    /// A path's query switch ("Query"): a press queries the path, or ends the query if the path is the one being
    /// queried. Its LED is lit while the path is queried.
    /// </summary>
    public class QueryFunction : AssignerFunction
    {
        private readonly QueryManager queryManager = Singleton<QueryManager>.Instance;
        private readonly RegularAndRegularity path;

        public QueryFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
        {
            path = new RegularAndRegularity(regularity, regular);
            queryManager.OnQueryEvent += info => SendToDisplays(IsThisPath(info) ? LedValueEventArgs.On : LedValueEventArgs.Off);
            queryManager.OnUnQueryEvent += () => SendToDisplays(LedValueEventArgs.Off);
        }

        protected override void Input(ValueEventArgs e)
        {
            if (!(e is SwitchValueEventArgs press) || press.SwitchValue != SwitchEventType.Press)
            {
                return;
            }
            if (IsThisPath(queryManager.CurrentQuery))
            {
                queryManager.Unquery();
            }
            else
            {
                queryManager.Query(QueryOf(path));
            }
        }

        internal static OnQueryInfo QueryOf(RegularAndRegularity path)
        {
            return new OnQueryInfo(null, null, false, GraphicsAssignerLib.QueryMode.Compressed, GraphicsAssignerLib.ShowMode.Fader, path, false);
        }

        private bool IsThisPath(OnQueryInfo info)
        {
            return info != null && info.QueriedPath != null
                && info.QueriedPath.Regularity == path.Regularity && info.QueriedPath.Regular == path.Regular;
        }
    }
}
