namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Interface to classes that manages the emulation of a keyboard on a host device
    /// </summary>
    public interface IManagesKeyboardEmulation
    {
        /// <summary>
        /// Send the keyboard state to the connected device
        /// </summary>
        /// <param name="keyCombo">the keyboard state being sent to the device</param>
        /// <param name="tileId">the Id of the tile that is being sent to the device  - singleton tiles won't specify a tileId.  Used by a LFA0734 to uniquely identifies the device</param>
        void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo, int? tileId = null);
    }
}
