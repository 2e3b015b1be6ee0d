/*
 * Refreshes a soft-key menu item's context display. Number-style items take the path label for
 * their regularity and regular. Text items look up the same pair in the supplied label dictionary.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes;

using PRIRORA.UtilsLib;

namespace GraphicsAssigner
{
    static class SoftKeyFunctionMenuItemExtensions
    {
        public static void UpdateContextDisplay(this SoftKeyFunctionMenuItem menuItem, Dictionary<Tuple<AssignerRegularity, int>, string> textLabels)
        {
            PriroraAssert.Assert(menuItem != null);
            PriroraAssert.Assert(textLabels != null);

            if (menuItem.IsDisplayNumber)
            {
                // rolling back text display type. re-use data to generate text
                menuItem.ContextDisplay = PathLabelsMonitor.GetPathLabel(menuItem.Regularity, menuItem.Regular);
            }
            else
            {
                // text type, look up the text
                var key = Tuple.Create(menuItem.Regularity, menuItem.Regular);

                // A pair with no entry sets the display to an empty string instead of throwing.
                menuItem.ContextDisplay = textLabels.ContainsKey(key)
                    ? textLabels[key]
                    : string.Empty;
            }
        }

    }
}
