/*
 * Shows a fixed display string and nothing else. The constructor packs the name, regularity,
 * regular number and index into a FunctionId and passes it on with the display string, an optional
 * alternate string and a base colour that defaults to red. The empty Input override means incoming
 * values never change what is shown.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Just to display the value, with no processing or returns.
    /// </summary>
    public partial class DisplayFunction : AssignerFunction
    {
        #region Construction

        public DisplayFunction(string name,
                                AssignerRegularity regularity,
                                int regular,
                                int index,
                                string displayString,
                                string altDisplayString = null,
                                LedColourType baseColour = LedColourType.Red)
            : this(new FunctionId(name, regularity, regular, index),
                    displayString,
                    altDisplayString,
                    baseColour)
        { }

        #endregion

        #region Event Handling & Input
        private static readonly string[] lastVariable = {"DispLgnd"};

        // Input is ignored; the value is only displayed.
        protected override void Input(ValueEventArgs e)
        {}

        #endregion
    }
}
