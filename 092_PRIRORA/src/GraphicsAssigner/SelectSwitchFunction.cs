/*
 * Assigner function for a select switch that forwards all input to its SelectSwitch. Its prepare
 * data can be overridden with a stored value, which is then re-applied through PrepareAgain.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace GraphicsAssigner
{
    internal class SelectSwitchFunction : AssignerFunction
    {
        private readonly SelectSwitch eventArgs;
        private PrepareEventArgs prepareEventArgs;

        public SelectSwitchFunction(FunctionId functionId, SelectSwitch eventArgs)
            : base(functionId, DisplayAs.SelectSwitch, null, InputValidity.Number, OutputValidity.Number, DisplayUnits.NoUnits)
        {
            this.eventArgs = eventArgs;
        }

        public void SetPrepareData(PrepareEventArgs args)
        {
            prepareEventArgs = args.Clone() as PrepareEventArgs;

            // this prepare will contain bad information
            // do prepare again to correct
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            // Until SetPrepareData has run, the base collation is used. A Clone result that is not
            // PrepareEventArgs also leaves null here and falls back the same way.
            if (prepareEventArgs == null)
            {
                
                base.CollatePrepareData();
            }
            else
            {
                PrepareData = prepareEventArgs;
            }
        }

        protected override void Input(ValueEventArgs eventArgs)
        {
            this.eventArgs.Input(eventArgs);
        }


    }
}
