/*
 * For tiles whose screen type is known, this assigner tracks which application is shown on that
 * tile's screen and passes that application's server location to its base class. The constructor
 * resolves the screen ID from the tile ID. On success it creates an invisible per-bay control and
 * routes that control's display changes to SearchDeployment. Otherwise the screen ID is Invalid
 * and no control is created, so the location is never updated from here. SearchDeployment scans
 * each application-select entry and keeps one that is shown on this screen and has an accepted
 * root item.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class AppifiedFlipAndFollowGroupAssigner : ConnectingFlipAndFollowGroupAssigner
    {
        /// <summary>
        /// Only these root items produce a server location; other applications shown on the same
        /// screen are skipped.
        /// </summary>
        private static readonly HashSet<ScreenViewMenuRootItem> InterestingRootItems = new HashSet<ScreenViewMenuRootItem>()
            { ScreenViewMenuRootItem.Graphics, ScreenViewMenuRootItem.ChannelApp, ScreenViewMenuRootItem.ChannelAppWithU9 };

        private readonly ScreenID _screenID;

        public AppifiedFlipAndFollowGroupAssigner(int tileId, int stripOffset, int bayRegular,
            IHandlesQueryEvents queryInterface, bool spillable = false)
            : base(tileId, stripOffset, bayRegular, queryInterface, spillable)
        {
            if (ConsoleHardwareConfigStore.GetScreenTypeForTileId(tileId, out var screenType))
            {
                _screenID = screenType.ToScreenId();
                // The control is created at Channel regularity for this bay but assigned at Extra
                // regularity, index 0, and kept invisible.
                var applicationViewSelectListControl = new EventAssignerControl("ApplicationViewSelectFunction", AssignerRegularity.Channel, bayRegular, 0);
                applicationViewSelectListControl.DisplayChanged += SearchDeployment;

                AssignerLib.Assigner.TheAssigner.AssignByName(applicationViewSelectListControl, "ApplicationViewSelectFunction", AssignerRegularity.Extra, 0, 0, AssignerFunctionLocation.Invisible);
            }
            else
            {
                _screenID = ScreenID.Invalid;
            }
        }

        private void SearchDeployment(object sender, ValueEventArgs validEventArgs)
        {
            if (!(validEventArgs is ApplicationViewSelectListValueEventArgs appListEvent))
            {
                // An unexpected event type raises an assertion and leaves the current location
                // unchanged.
                PriroraAssert.Assert(false, "AppifiedFlipAndFollowGroupAssigner.ApplicationViewSelectListControlOnDisplayChanged received unsupported value type " + validEventArgs.GetType());
                return;
            }
            // Stays null when no entry matches, and null is then passed on.
            ServerLocation? newAppLocation = null;
            // When several entries match, the last one in list order wins. For example, if
            // Graphics and then ChannelApp are both shown on this screen, ChannelApp's location is
            // used.
            foreach (ApplicationViewSelectValueEventArgs appSelectEvent in appListEvent.ApplicationViewSelectList)
            {
                if (appSelectEvent.ScreenId == _screenID && appSelectEvent.Show)
                {
                    ScreenViewMenuRootItem appName = appSelectEvent.ApplicationName;
                    if (InterestingRootItems.Contains(appName))
                    {
                        newAppLocation = appName.ToServerLocation();
                    }
                }
            }

            SetAssociatedAppServerLocation(newAppLocation);
        }
    }
}
