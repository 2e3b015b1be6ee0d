namespace PRIRORA.TalbeVik.OutputActionLib
{
    using NetworkTypes.OutputActionLib;
    using NetworkTypes.GpioLib;

    // ActionBase for a NetworkTypes GPI Output Action

    public class GpiOutputAction : OutputAction
    {
        /// <summary>
        /// The enabled argument becomes the base class's armed state.
        /// </summary>
        public GpiOutputAction( int uid, GpoCollection data, bool enabled, bool oneShot )
            : base( uid, data, enabled, oneShot )
        {
            // Empty
        }

        // Returns an event containing all our current settings

        public override OutputActionEventArgs Settings
        {
            get
            {
                // Gives null for GpoCollection if the data passed in is some other type.
                return new GpioOutputActionEventArgs( Data as GpoCollection, Armed, OneShot, HasFired );
            }
        }

        // Then rest is in the ActionBase base class
    }

    // End of file
}
