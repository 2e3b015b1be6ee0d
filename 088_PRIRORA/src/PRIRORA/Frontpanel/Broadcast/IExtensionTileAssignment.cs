namespace PRIRORA.Frontpanel.Broadcast
{
    /// <summary>
    /// Implemented by tile assignment setups; the flag tells an implementation whether it runs in
    /// test mode.
    /// </summary>
    public interface IExtensionTileAssignment
    {
        /// <summary>
        /// Performs the extension tile assignment.
        /// </summary>
        void DoAssignment(bool inTestMode);
    }
}
