/*
 * Builds Audinate clocking messages for a named device through AudinateMessage.Build: a query,
 * plus two on/off controls that send their flag as 1u or 0u.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Has no state; creating one does nothing.
    /// </summary>
    public class ClockingStatusControlMessageFactory
    {
        public ClockingStatusControlMessageFactory()
        { }

        public TxMessage BuildQueryMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.ClockingQuery, "clocking query");
        }

        public TxMessage BuildPreferredMasterControlMessage(string deviceName, bool preferredMaster)
        {
            // The description includes the bool's text; for example, true gives "preferred master
            // True".
            return AudinateMessage.Build(deviceName, AudinateMessage.ClockingPreferredMasterControl, "preferred master " + preferredMaster, preferredMaster ? 1u : 0u);
        }

        public TxMessage BuildSyncExternalControlMessage(string deviceName, bool syncExternal)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.ClockingSyncExternalControl, "sync external " + syncExternal, syncExternal ? 1u : 0u);
        }
    }
}
