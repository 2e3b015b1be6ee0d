/*
 * Declares what implementers must expose: a network connection number, a select switch manager, a
 * switch list and a regular-and-regularity list.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace GraphicsAssigner {
    internal interface OptionsOptionsPaneEditor {
        int ConnectNetwork { get; }

        PRIRORA.GraphicsAssignerLib.SelectSwitchManager.SelectSwitchManager Manager { get; }

        List<ActionLoaderPaneEditor> Switches { get; }

        List<RegularAndRegularity> OpenSolution();
    }
}
