/*
 * Extends the tile bank assigner so that a tile can show a query layer group in place of its bank
 * group. Query and un-query events from the device, swap manager changes, and a console setting
 * that shows queries on the focus fader all update local state. After each update, the code calls
 * the base AssignBank. The SetUpdateInfo override runs the base version first and then replaces
 * the chosen function group name with either the query group or the normal group.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class TileQueryBankGroupAssigner : TileBankGroupAssigner
    {
        private readonly string m_queryGroupName;
        private bool m_queryOnBankTile;
        /// <summary>
        /// Set from the compressed flag of the last query event.
        /// </summary>
        private bool m_isAnyTileDisplayingQuery;
        private bool m_isTileTreatedAsQuery;
        /// <summary>
        /// The tile reported as queried by the last query event.
        /// </summary>
        private int? m_queriedTileId;
        /// <summary>
        /// Physical tile id, which the swap manager maps to the tile currently shown in this
        /// position.
        /// </summary>
        private readonly int m_physicalTileId;
        private bool m_queryToFocusCtrl;

        public TileQueryBankGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, string functionGroupName, string queryLayerOnTileFunctionGroupName, int tileBayNumber,
            int tileId, string testModeFunctionGroupName, bool spillable, IHandlesQueryEvents queryEvents)
            : base(controlGroupName, controlGroupRegularity, functionGroupName, tileBayNumber, tileId, testModeFunctionGroupName, spillable)
        {
            m_queryGroupName = queryLayerOnTileFunctionGroupName;
            m_physicalTileId = tileId;

            // Both events must be raised by the supplied query source; this class does not
            // unsubscribe from them.
            queryEvents.OnQueryEvent += HandleQueryEvent;
            queryEvents.OnUnQueryEvent += HandleUnQueryEvent;

            Singleton<SwapManager>.Instance.OnSwapEvent += HandleOnSwapEvent;

            var ctrlFocus = new AutoEventAssignerControl("TileQueryBankAssigner.QueryToFocusCtrl", AssignerRegularity.All);
            ctrlFocus.DisplayChanged += HandleQueryToFocusCtrl;
            // Console-wide setting, named through this control, that controls whether the query is
            // shown on the focus control.
            AssignerLib.Assigner.TheAssigner.AssignByName(ctrlFocus, "ShowQueryOnFocusFader", AssignerRegularity.Console, 0, 0, AssignerFunctionLocation.All);
        }

        private void HandleQueryToFocusCtrl(object sender, ValueEventArgs args)
        {
            var val = args as LedValueEventArgs;
            if (val == null)
                return;

            // Any status other than OFF, and not just ON, counts as enabled.
            m_queryToFocusCtrl = (val.LedStatus != LedStatus.OFF);
            UpdateAssignment();
        }

        private void HandleOnSwapEvent()
        {
            UpdateAssignment();
        }

        private void HandleQueryEvent(OnQueryInfo queryInfo)
        {
            m_isAnyTileDisplayingQuery = queryInfo.IsCompressed;
            m_queriedTileId = queryInfo.QueriedTileId;
            m_queryOnBankTile = true;
            UpdateAssignment();
        }

        private void HandleUnQueryEvent()
        {
            m_queryOnBankTile = false;
            // Skips UpdateAssignment; m_isTileTreatedAsQuery keeps its old value, but with
            // m_queryOnBankTile false SetUpdateInfo can no longer choose the query group through
            // the query branch.
            AssignBank();
        }

        private void UpdateAssignment()
        {
            // With no query on the bank tile, or no tile showing a compressed query, the tile goes
            // back to the bank group.
            if (!m_queryOnBankTile || !m_isAnyTileDisplayingQuery)
            {
                m_isTileTreatedAsQuery = false;
                AssignBank();
                return;
            }

            var swappedTileId = Singleton<SwapManager>.Instance.GetSwappedTileId(m_physicalTileId);

            // enabled if query reported by device is not the current swapped tile
            m_isTileTreatedAsQuery = !(swappedTileId == m_queriedTileId);
            AssignBank();
        }

        protected override void SetUpdateInfo()
        {
            // The base fills the update info first; only the function group name is overwritten
            // below.
            base.SetUpdateInfo();

            var tileIsInSingleChannelTileConsole = ConsoleHardwareConfigStore.IsSingleChannelTileConsole();

            lock (m_updateInfoLock)
            {
                // On a single-channel tile console, the query group is used whenever
                // query-on-focus is off, even when there is no active query.
                if (tileIsInSingleChannelTileConsole && !m_queryToFocusCtrl)
                {
                    m_updateInfo.m_functionGroupName = m_queryGroupName;
                    return;
                }
                if (m_queryOnBankTile && m_isTileTreatedAsQuery)
                {
                    m_updateInfo.m_functionGroupName = m_queryGroupName;
                    return;
                }
                // Otherwise the normal function group name, held by the base, is restored.
                m_updateInfo.m_functionGroupName = m_nonTestModeFunctionGroupName;
            }
        }
    }
}
