namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Interface to classes that manages the emulation of a mouse on a host device
    /// </summary>
    public interface IManagesMouseEmulator
    {
        /// <summary>
        /// Send the mouse state to the connected device
        /// </summary>
        /// <param name="mouseState">Mouse state</param>
        void SendMouseStateToDevice(PriroraDeviceMouseState mouseState);
    }
}
