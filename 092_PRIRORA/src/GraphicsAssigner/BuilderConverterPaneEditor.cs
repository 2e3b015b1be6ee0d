/*
 * Acts as the switch function of one bank switch: prepare data passed in through the owning switch
 * is cloned, stored and replayed by PrepareAgain, and any input is handed back to that switch.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner
{

    /// <summary>
    /// This class provides the switch function of a switch-bank
    /// assignment
    /// </summary>
    internal class BuilderConverterPaneEditor : AssignerFunction
    {
        private PrepareEventArgs preparedArgs;
        private readonly ActionLoaderPaneEditor owner;

        public BuilderConverterPaneEditor(FunctionId functionId, ActionLoaderPaneEditor owner)
            : base(functionId, DisplayAs.LedGridBitmap, null, InputValidity.Valid,
                    OutputValidity.Valid,
                    DisplayUnits.Off, LedColourType.Off, true)
        {
            this.owner = owner;
        }

        public void ListAddin(PrepareEventArgs args)
        {
            // Clone is reached through AssignerArgs; if the clone is not a PrepareEventArgs, the
            // field ends up null and the default prepare data is used instead.
            preparedArgs = ((AssignerArgs)args).Clone() as PrepareEventArgs;
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            if (null == preparedArgs)
            {
                base.CollatePrepareData();
            }
            else
            {
                PrepareData = preparedArgs;
            }
        }

        protected override void Input(ValueEventArgs e)
        {
            owner.ResolveDevice(e);
        }
    }
}
