/*
 * Flip-and-follow group assigners that bind screen-related controls according to which kind of app
 * server, if any, is associated with the screen. ConnectingFlipAndFollowGroupAssigner holds an
 * optional ServerLocation. On each change it rebinds every control to a real function or
 * NoFunctionId and then calls UpdateFxVisible. A TileClientApp location enables the most bindings.
 * A channel-view location enables the channel, query, details and path views but not the Fx rack
 * or matrices. A CombinedApp location enables only the Fx rack beyond follow-channel mode.
 * OnFxDetailsVisibilityChanged separately picks the selected Fx slot function.
 * NonAppifiedFlipAndFollowGroupAssigner associates TileClientApp only while this tile is the
 * console's follow-detail tile.
 */
#region Using Directives

using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;

using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Base class for active functions managing flip-and-follow operation for same screen and simple connectivity control
    /// just passes on the incoming value from ChannelView to BayToScreen for the controller's corresponding flip-and-follow group
    /// </summary>
    public class ConnectingFlipAndFollowGroupAssigner : FlipAndFollowGroupAssigner
    {
        protected ConnectingFlipAndFollowGroupAssigner(int tileId, int stripOffset, int bayRegular, IHandlesQueryEvents queryInterface, bool spillable = false)
            : base(tileId, stripOffset, bayRegular, queryInterface, spillable)
        {
            // The location is still null here, so every control binds to NoFunctionId, or is not
            // bound at all where its option is off.
            ApplyAppServerLocation();
        }

        protected void SetAssociatedAppServerLocation(ServerLocation? associatedScreenAppServerLocation)
        {
            // Equal values, including null against null, skip rebinding.
            if (associatedScreenAppServerLocation != associatedAppServerLocation)
            {
                associatedAppServerLocation = associatedScreenAppServerLocation;
                ApplyAppServerLocation();
            }
        }

        protected void ApplyAppServerLocation()
        {
            AssignAppFunctions();
            UpdateFxVisible();
        }

        private ServerLocation? associatedAppServerLocation = null;

        private static readonly NetworkFunctionId noFunctionId = new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.TileRuntime);


        private void AssignAppFunctions()
        {
            // functionLocation stays default without a location; every branch that uses it first
            // requires a value.
            AssignerFunctionLocation functionLocation = default;
            if (associatedAppServerLocation.HasValue)
                associatedAppServerLocation.Value.ToAssignerFunctionLocation(out functionLocation);

#pragma warning disable HAA0304
            // managedVisible means the TileClientApp location. channelShown means the location
            // maps to a channel-view control location. combinedAppVisible means the CombinedApp
            // location.
            bool managedVisible = associatedAppServerLocation.HasValue && associatedAppServerLocation.Value == ServerLocation.TileClientApp;
            bool channelShown = associatedAppServerLocation.HasValue && associatedAppServerLocation.Value.ToAssignerControlLocation(out AssignerControlLocation acl) && acl.IsAChannelViewLocation();
            bool combinedAppVisible = associatedAppServerLocation.HasValue && associatedAppServerLocation.Value == ServerLocation.CombinedApp;

            // managedVisible takes precedence and binds to the tile client's channel view page.
            // Otherwise a channel-view app binds to App.Visible at the app's own location.
            var channelViewActiveId = managedVisible
                ? new NetworkFunctionId("ScreenPageRootItem.ChannelView", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient)
                : channelShown
                    ? new NetworkFunctionId("App.Visible", AssignerRegularity.Location, location: functionLocation)
                    : noFunctionId;
            AssignerLib.Assigner.TheAssigner.AssignById(m_channelViewActiveControl, channelViewActiveId, channelViewActiveId.Location);

            // Follow-channel mode is bound for any associated location, including CombinedApp.
            var followChannelModeId = associatedAppServerLocation.HasValue
                ? new NetworkFunctionId("CombinedFollowChannel", AssignerRegularity.Tile, location: AssignerFunctionLocation.TileClient)
                : noFunctionId;
            AssignerLib.Assigner.TheAssigner.AssignById(m_followChannelModeControl, followChannelModeId, followChannelModeId.Location);
            //screen query view
            if (Options.Options.HasScreenQuery)
            {
                var screenQueryViewActiveId = managedVisible || channelShown
                    ? new NetworkFunctionId("ScreenPageRootItem.ScreenQuery", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient)
                    : noFunctionId;
                AssignerLib.Assigner.TheAssigner.AssignById(m_screenQueryViewActiveControl, screenQueryViewActiveId, screenQueryViewActiveId.Location);
            }
            //talkback view
            if (Options.Options.HasTalkbackGroups)
            {
                var talkbackGroupsViewActiveId = managedVisible || channelShown
                    ? new NetworkFunctionId("ScreenPageFullSetupItemTalkbackGroups", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient)
                    : noFunctionId;
                AssignerLib.Assigner.TheAssigner.AssignById(m_talkbackGroupsViewActiveControl, talkbackGroupsViewActiveId, talkbackGroupsViewActiveId.Location);
            }
            // A CombinedApp location shows the Fx rack but not the channel views; a plain
            // channel-view location does the reverse.
            var fxRackVisibleId = managedVisible || combinedAppVisible
                ? new NetworkFunctionId("App.Visible", AssignerRegularity.Location, location: functionLocation)
                : noFunctionId;
            AssignerLib.Assigner.TheAssigner.AssignById(m_fxRackVisibleControl, fxRackVisibleId, fxRackVisibleId.Location);

            if (Options.Options.HasMatrices)
            {
                var matrixVisibleId = managedVisible
                    ? new NetworkFunctionId("Matrix.Visible", AssignerRegularity.Tile, location: functionLocation)
                    : noFunctionId;
                AssignerLib.Assigner.TheAssigner.AssignById(m_matrixVisibleControl, matrixVisibleId, matrixVisibleId.Location);
            }

            var detailsInsertPageSelectedId = managedVisible || channelShown
                ? new NetworkFunctionId("Bay.SelectInsert", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient)
                : noFunctionId;
            AssignerLib.Assigner.TheAssigner.AssignById(m_detailsInsertPageSelectedControl, detailsInsertPageSelectedId, detailsInsertPageSelectedId.Location);

            var channelPopupVisibleId = managedVisible || channelShown
                ? new NetworkFunctionId(new FunctionId("ChannelDetails.Visible", AssignerRegularity.Location), functionLocation)
                : noFunctionId;
            AssignerLib.Assigner.TheAssigner.AssignById(m_channelPopupVisibleControl, channelPopupVisibleId, channelPopupVisibleId.Location);

            var selectedPathId = managedVisible || channelShown
                ? new NetworkFunctionId("MasterSelectedPath", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient)
                : noFunctionId;
            AssignerLib.Assigner.TheAssigner.AssignById(m_selectedPathControl, selectedPathId, selectedPathId.Location);

            if (Options.Options.HasMatrices)
            {
                bool managedVisibleBool = managedVisible;
                var matrixBankToScreenId = managedVisibleBool
                    ? new NetworkFunctionId("MatrixBankToScreen", AssignerRegularity.Location, location: functionLocation)
                    : noFunctionId;
                AssignerLib.Assigner.TheAssigner.AssignById(m_matrixBankToScreenControl, matrixBankToScreenId, matrixBankToScreenId.Location);

                // Every global regular needs a crosspoint control entry; a missing one raises an
                // assert and that regular is skipped.
                foreach (int regular in AssignerRegularity.GlobalRegulars.AllRegulars())
                {
                    if (m_matrixSelectedCrosspointControl.TryGetValue(regular, out EventAssignerControl matrixSelectedCrosspointControl))
                    {
                        var matrixSelectedCrosspointId = managedVisibleBool
                            ? new NetworkFunctionId("MatrixSelectedCrosspoint", AssignerRegularity.GlobalRegulars, regular, location: functionLocation)
                            : noFunctionId;
                        AssignerLib.Assigner.TheAssigner.AssignById(matrixSelectedCrosspointControl, matrixSelectedCrosspointId, matrixSelectedCrosspointId.Location);
                    }
                    else
                        PriroraAssert.Assert(false, $"{nameof(ConnectingFlipAndFollowGroupAssigner)} failed to find {nameof(m_matrixSelectedCrosspointControl)} entry for regular {regular}");
                }
            }
#pragma warning restore HAA0304
        }

        /// <summary>
        /// Virtual Function that gets called when the visibility (or visibilities) of the sets of Fx/Details change.
        /// Default implementation that higher-level classes can override
        /// </summary>
        /// <param name="fxRackVisible">Whether the app is showing the Fx at all - which pages (main/setup/route) is shown is stored elsewhere</param>
        /// <param name="insertDetailsVisible">Whether the Details Insert page is showing the Insert's Details (versus some other page)</param>
        protected override void OnFxDetailsVisibilityChanged(bool fxRackVisible, bool insertDetailsVisible)
        {
            base.OnFxDetailsVisibilityChanged(fxRackVisible, insertDetailsVisible);
            NetworkFunctionId fnId;
            // Rack visibility takes priority over insert details. When neither is visible the slot
            // control is unbound.
            if (fxRackVisible)
            {
                fnId = new NetworkFunctionId("FXSlots.SelectedRegular", AssignerRegularity.Location, location: AssignerFunctionLocation.TileClient);
            }
#pragma warning disable HAA0301 // String Concat - can't be helped in this case - computed at app change only
            else if (insertDetailsVisible)
            {
                // A location suffix is added only with separate channel views and an associated
                // location. For example, a location string "L1" gives
                // "BayInsertedRackSlotHelperL1.Fn"; otherwise the name is
                // "BayInsertedRackSlotHelper.Fn", always at bay regular 1.
                string locationStr = string.Empty;
                if (Options.Options.HasSeparateChannelViews && associatedAppServerLocation.HasValue)
                {
                    associatedAppServerLocation.Value.ToAssignerControlLocation(out AssignerControlLocation loc);
                    locationStr = loc.ToString();
                }
                fnId = new NetworkFunctionId("BayInsertedRackSlotHelper" + locationStr + ".Fn", AssignerRegularity.Bay, 1, location: AssignerFunctionLocation.TileClient);
            }
#pragma warning restore HAA0301
            else
            {
                fnId = new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.TileRuntime);
            }
            AssignerLib.Assigner.TheAssigner.AssignById(m_selectedFxSlotCtrl, fnId, fnId.Location);
        }
    }

    /// <summary>
    /// Flip-and-follow controller for a screen that's not really "appified"
    /// </summary>
    public class NonAppifiedFlipAndFollowGroupAssigner : ConnectingFlipAndFollowGroupAssigner
    {
        public NonAppifiedFlipAndFollowGroupAssigner(int tileId, int stripOffset, int bayRegular, IHandlesQueryEvents queryInterface, bool spillable = false)
            : base(tileId, stripOffset, bayRegular, queryInterface, spillable)
        {
            // The static event keeps the association current whenever the console's follow-detail
            // tile changes.
            ConsoleHardwareConfigStore.FollowDetailTileIdChanged += ConsoleHardwareConfigStore_FollowDetailTileIdChanged;
            UpdateAssociatedAppServerLocation();
        }

        private void UpdateAssociatedAppServerLocation()
        {
            int? followDetailTileId = ConsoleHardwareConfigStore.GetFollowDetailTileId();
            // Example: tile 4 with follow-detail tile 4 gives TileClientApp. A follow-detail tile
            // of 7 or null gives null, which unbinds the app controls.
            SetAssociatedAppServerLocation(m_tileId == followDetailTileId ? ServerLocation.TileClientApp : (ServerLocation?)null);
        }

        private void ConsoleHardwareConfigStore_FollowDetailTileIdChanged(object sender, ConsoleHardwareConfigStore.FollowDetailTileIdEventArgs e)
        {
            UpdateAssociatedAppServerLocation();
        }
    }
}
