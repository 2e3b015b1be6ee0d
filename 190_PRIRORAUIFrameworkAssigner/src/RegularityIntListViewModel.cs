/*
 * Tracks the regularity of an int list as it is displayed. A prepare with Variable output forces
 * Variable; otherwise each regularity display sets it from the args. Plain int list display args
 * mark it Variable, and other args never reach the base handler.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using NetworkTypes;

    public class RegularityIntListViewModel : IntListViewModel
    {
        private AssignerRegularity m_intListRegularity;

        private PrepareEventArgs m_lastPrepareArgs;

        public AssignerRegularity IntListRegularity
        {
            get => this.m_intListRegularity;
            private set
            {
                // Change notification is raised only when the value really differs.
                if (this.m_intListRegularity != value)
                {
                    this.m_intListRegularity = value;
                    this.OnPropertyChanged();
                }
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // Kept so HandleDisplay can check OutputValid; HandleDisplay reads it, so a prepare
            // must come before the first regularity display.
            this.m_lastPrepareArgs = prepareEventArgs;

            if (prepareEventArgs.OutputValid == OutputValidity.Variable)
            {
                this.IntListRegularity = AssignerRegularity.Variable;
            }

            base.HandlePrepare(prepareEventArgs);
        }

        protected override void HandleDisplay(ValueEventArgs args)
        {
            if (args is RegularityIntListValueEventArgs regularityIntListValueEventArgs)
            {
                // While the last prepare said Variable, the reported regularity is ignored and
                // Variable stays.
                if (this.m_lastPrepareArgs.OutputValid != OutputValidity.Variable)
                {
                    this.IntListRegularity = regularityIntListValueEventArgs.RepresentedRegularityValue;
                }

                base.HandleDisplay(args);
            }
            else
            {
                if (args is IntListValueEventArgs)
                {
                    this.IntListRegularity = AssignerRegularity.Variable;
                    base.HandleDisplay(args);
                }
            }
        }
    }
}
