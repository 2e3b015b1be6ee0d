/*
 * A function holding a selected regularity/regular pair. It starts as None with regular 0 and
 * carries the legend "Sel". Any input of that pair type is forwarded unchanged to its displays,
 * without a repeat check. Every other input type is ignored.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class SelectedRegularityRegularFunction : AssignerFunction
    {
        public SelectedRegularityRegularFunction(string functionName, AssignerRegularity functionRegularity = AssignerRegularity.Global,
            int functionRegular = 0, int functionIndex = 0) : base(functionName,
                functionRegularity, functionRegular, functionIndex, DisplayAs.PathDisplay, _value, InputValidity.OnOff, OutputValidity.OnOff, DisplayUnits.None,
            LedColourType.NoDisplay, addFunction: true)
        {
            this.AddLegend("Sel");
        }

        /// <summary>
        /// Static, so every instance starts from the same None/0 default value.
        /// </summary>
        private static readonly RegularityRegularValueEventArgs _value = new RegularityRegularValueEventArgs(AssignerRegularity.None, 0);

        protected override void Input(ValueEventArgs e)
        {
            RegularityRegularValueEventArgs regVal = e as RegularityRegularValueEventArgs;
            if (regVal != null)
            {
                SendToDisplays(regVal);
            }
        }
    }
}
