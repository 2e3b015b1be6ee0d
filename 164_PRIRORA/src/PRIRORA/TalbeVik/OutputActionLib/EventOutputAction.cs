namespace PRIRORA.TalbeVik.OutputActionLib
{
    using NetworkTypes.OutputActionLib;
    using NetworkTypes.EventLib;

    // ActionBase for a NetworkTypes Event Output Action

    public class EventOutputAction : OutputAction
    {
        /// <summary>
        /// Armed and oneShot go to the base class; this type only supplies the typed settings.
        /// </summary>
        public EventOutputAction( int uid, EventInfo data, bool armed, bool oneShot )
            : base( uid, data, armed, oneShot )
        {
            // Empty
        }

        // Returns an event containing all our current settings

        public override OutputActionEventArgs Settings
        {
            get
            {
                // Data stays as passed, so this cast gives null if it is not an EventInfo.
                return new EventOutputActionEventArgs( Data as EventInfo, Armed, OneShot, HasFired );
            }
        }

        // Then rest is in the ActionBase base class
    }

    // End of file
}
