using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace ApplicationViewController
{
    /// <summary>
    /// Control to handle incoming registrations from System Deployer
    /// </summary>
    internal class ApplicationViewListAssignerFunction : AssignerFunction
    {
        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="index"></param>
        /// <param name="subIndex"></param>
        public ApplicationViewListAssignerFunction(string name, AssignerRegularity type, int index, int subIndex)
            : base(name, type, index, subIndex, DisplayAs.Complicated, null, InputValidity.NotValid, OutputValidity.Valid, DisplayUnits.Units, LedColourType.Red, true)
        {
        }
        #endregion

        #region function source handling and overrides
        /// <summary>
        /// Handle 'input' from an application controller.  Ignore it... this is a zero width control
        /// </summary>
        /// <param name="e"></param>
        protected override void Input(ValueEventArgs e)
        {
        }
        #endregion
    }
}
