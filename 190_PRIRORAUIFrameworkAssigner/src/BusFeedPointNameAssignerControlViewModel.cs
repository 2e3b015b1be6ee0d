/*
 * Shows and sets a bus feed point chosen by its description text. HandlePrepare caches the last
 * bus-feed prepare and builds the list of offered descriptions from its available feed points.
 * HandleDisplay turns an incoming feed value into the shown name. RequestSetValue sends a value
 * only once a prepare has been cached.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PRIRORA.UIFramework.Assigner
{
    public class BusFeedPointNameAssignerControlViewModel : EnumValueNameAssignerControlViewModel
    {
        #region privates
        // Cached in HandlePrepare; values are only sent once a prepare has been received
        BusFeedPrepareEventArgs lastEA;
        #endregion

        #region constructors
        public BusFeedPointNameAssignerControlViewModel()
        {

        }
        #endregion

        #region public methods
        public override void RequestSetValue(string enumValueName)
        {
            BusFeedPoint feedPoint;
            // A request is sent only when three things hold: a prepare has arrived, the text
            // parses to a BusFeedPoint, and that text is among the descriptions offered by the
            // last prepare. Any other request is silently dropped.
            if (this.lastEA != null && EnumExtensions.TryGetEnumValue(enumValueName, out feedPoint) && ValidValueNames.Contains(enumValueName))
            {
                this.EventAssignerControl.Send(new BusFeedValueEventArgs(feedPoint));
            }
        }
        #endregion

        #region event handling
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // An invalid output blanks the shown name. A prepare of another type still clears it,
            // but it leaves lastEA and the offered list as they were.
            if (e.OutputValid != OutputValidity.Valid)
            {
                ValueName = string.Empty;
            }

            BusFeedPrepareEventArgs prepareArgs = e as BusFeedPrepareEventArgs;
            if (prepareArgs != null)
            {
                lastEA = prepareArgs;
                
                ValidValueNames = new ReadOnlyObservableCollection<string> 
                (
                    new ObservableCollection<string>
                    (
                        prepareArgs.AvailableFeedPoints.Select(feedPoint => feedPoint.ToDescription())
                    )
                );
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            BusFeedValueEventArgs busFeedValueArgs = e as BusFeedValueEventArgs;

            if (busFeedValueArgs != null && OutputValid == OutputValidity.Valid)
            {
                string name = busFeedValueArgs.BusFeedValue.ToDescription();
                // For Automatic the name is "<description> (<effective description>)". This lets
                // the user see which feed point is actually in use.
                if (busFeedValueArgs.BusFeedValue == BusFeedPoint.Automatic)
                {
                    name += " (" + busFeedValueArgs.GetEffectiveFeedPoint().ToDescription() + ")";
                }

                ValueName = name;
            }
        }
        #endregion
    }
}
