/*
 * Creates one text display function for each regular of the FxSlot regularity. Each function shows
 * that slot's rack-element number as two digits, so element 3 reads "03". All the functions share
 * the name "FXSlots.RackElement" and differ only by regular. Nothing keeps a reference to the
 * created functions.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class RackElementLabelFunctions
    {
        private static bool initialised = false;
        readonly static AssignerRegularity _regularity = AssignerRegularity.FxSlot;
        public RackElementLabelFunctions()

        {
            initialised = true;
            string baseName = "FXSlots";

            CreateFunctions(baseName);
        }

        private void CreateFunctions(string baseName)
        {
            foreach (var regular in AssignerRegularityHelper.AllRegulars(_regularity))
            {
                int rack;
                int rackElement;
                // Converts the slot regular into a rack and an element within it. Only the element
                // number is shown on the display.
                EffectsRackMap.GetRackAndRackElement(regular, out rack, out rackElement);
                StringDisplayAssignerFunction fn = new StringDisplayAssignerFunction(baseName + ".RackElement", _regularity,
                    regular, 0, new TextValueEventArgs(string.Format("{0:00}", rackElement)), null);
            }
        }
    }
}
