/*
 * Copies the full legend list of another named assigner function onto this function's colour
 * display. A helper control is created and assigned to the original function at this function's
 * own regularity, regular number and index. Each PrepareChanged event sets the base colour and
 * sends the legends on. Input is ignored.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    // Pull legends from a named Assigner Function and draw as LCD Colour MsgDisp
    public class LegendFunction : AssignerFunction
    {
        #region Construction
        public LegendFunction(string name, AssignerRegularity regularity, int regular, int index, string originalFunctionName, AssignerFunctionLocation originalFunctionLocation)
            : this(new FunctionId(name, regularity, regular, index), originalFunctionName, originalFunctionLocation)
        { }

        /// <summary>
        /// Starts with an empty string list, and sentToDisplaysOnAssignment is true.
        /// </summary>
        public LegendFunction(FunctionId functionId, string originalFunctionName, AssignerFunctionLocation originalFunctionLocation)
            : base(functionId, DisplayAs.ColourFullWidth, new StringListValueEventArgs(), InputValidity.AlwaysValid, OutputValidity.Undefined, DisplayUnits.Words, LedColourType.Red, sentToDisplaysOnAssignment: true)
        {
            var helper = new AutoEventAssignerControl(functionId.Name + "_HelperCtrl");
            helper.PrepareChanged += OnPrepareChanged;
            AddLegends(legendNames);
            AssignerLib.Assigner.TheAssigner.AssignByName(helper, originalFunctionName, functionId.Regularity, functionId.Regular, functionId.Index, originalFunctionLocation);
        }
        #endregion

        #region Input Handling

        private static readonly string[] legendNames = { "Lgnd" };

        // Pass legends directly to the displays.
        private void OnPrepareChanged(object sender, PrepareEventArgs e)
        {
            SetBaseColour(e.BaseColour, true);
            // ToList builds a new list from the legends. A null Legends is shown as an empty list,
            // so the displays are cleared rather than left unchanged.
            SendToDisplays(e.Legends != null
                ? new StringListValueEventArgs(e.Legends.ToList())
                : new StringListValueEventArgs());
        }

        protected override void Input(ValueEventArgs e)
        {}

        #endregion
    }
}
