// The rest of ChanTileAssignment, written from its callers (TileAssignment.DoAssignment and the
// constructor's select switch ids).
namespace PRIRORA.Frontpanel.Broadcast
{
    using AssignerLib;
    using NetworkTypes;

    public partial class ChanTileAssignment
    {
        /// <summary>
        /// Pushes the tile's test mode to its bay, query and strip assigners.
        /// </summary>
        protected override void DoAssignment()
        {
            var testMode = InTestMode;
            this.tileBayControlGroupAssigner.SetTestMode(testMode);
            this.queryControlsGroupAssigner.SetTestMode(testMode);
            this.banksGroupAssigner.SetTestMode(testMode);
        }

        /// <summary>
        /// The select switch function behind a strip's select switch control: a function of the
        /// control's name, regularity, regular and index, to which the control is assigned (the
        /// assignment waits until the select switch manager creates the function).
        /// </summary>
        private static NetworkFunctionId HideServer(NetworkControlId controlId)
        {
            var functionId = new NetworkFunctionId(controlId.Name, controlId.Regularity, controlId.Regular, controlId.Index, AssignerFunctionLocation.Local);
            Assigner.TheAssigner.AssignById(controlId, controlId.Location, functionId, functionId.Location);
            return functionId;
        }
    }
}
