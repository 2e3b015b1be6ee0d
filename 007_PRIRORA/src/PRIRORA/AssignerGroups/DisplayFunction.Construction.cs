using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public partial class DisplayFunction
    {
        /// <summary>
        /// Shows the display string, followed by the alternative string when one is given; takes
        /// no input.
        /// </summary>
        public DisplayFunction(FunctionId functionId, string displayString, string altDisplayString = null, LedColourType baseColour = LedColourType.Red)
            : base(functionId, DisplayAs.ReadOnlyStringList, new StringListValueEventArgs(altDisplayString == null ? new List<string> { displayString } : new List<string> { displayString, altDisplayString }),
                   InputValidity.NoInput, OutputValidity.Valid, DisplayUnits.None, baseColour)
        {
            AddLegends(lastVariable);
        }
    }
}
