/*
 * Pairs a meter with an LED switch for a gate. Both are created and registered as children in the
 * constructor, then bound under the "GateMeter." extension of whatever scope LoadInScope receives.
 * StripMeterViewModel holds two of these, one per dynamics section.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.Meters
{
    public class GateViewModel : UIFramework.ViewModel, IDisableableMeterValue, ILoadsInAssignerScope
    {
        //------------------------------------------------------------
        //	Construction/Destruction

        public GateViewModel()
        {
            AddChildren(
                MeterValue = new MeterViewModel(),
                Enabled = new LedSwitchAssignerControlViewModel()
            );
        }


        //------------------------------------------------------------
        //	Properties

        public MeterViewModel MeterValue { get; private set; }
        public LedSwitchAssignerControlViewModel Enabled { get; private set; }


        //------------------------------------------------------------
        //	ILoadsInAssignerScope

        public void LoadInScope( AssignerScope assignerScope )
        {
            // Extend derives a scope from the given one with "GateMeter." added. The meter is
            // bound as "Status", not under its property name. When StripMeterViewModel passes in a
            // scope already extended with "Dynamics1.", these names are resolved beneath that
            // extension too.
            assignerScope.Extend( "GateMeter." ).BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        { MeterValue,	"Status" },
                        { Enabled,		"Enabled" }
                    }
                );
        }
    }
}
