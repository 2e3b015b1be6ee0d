namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Interface implemented by all objects that emulate a mouse
    /// </summary>
    public interface IEmulatesHidMouse
    {
        /// <summary>
        /// Sends the state of a PC mouse to the device to emulate x/y motion and scroll wheel
        /// </summary>
        /// <param name="mouseState">The state of the monuse</param>
        void SendMouseStateToDevice(PriroraDeviceMouseState mouseState);
    }
}
