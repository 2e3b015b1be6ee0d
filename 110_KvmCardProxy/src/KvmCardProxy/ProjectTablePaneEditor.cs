using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace KvmCardProxy
{
    /// <summary>
    /// An Assigner function that displays KVM card proxy information as text.
    /// </summary>
    class ProjectTablePaneEditor : AssignerFunction
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ProjectTablePaneEditor"/>.
        /// </summary>
        public ProjectTablePaneEditor()
            : base("Kvm Card Proxy Information", AssignerRegularity.Max, AssignerRegularityHelper.Min(AssignerRegularity.Max), 
                0, DisplayAs.Text, null, InputValidity.Value, OutputValidity.Event,
                DisplayUnits.Number, LedColourType.DoubleLEDs, true)
        {
        }

        /// <summary>
        /// Called when a user attempts to change the value of this Assigner function.
        /// </summary>
        /// <param name="e"></param>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
