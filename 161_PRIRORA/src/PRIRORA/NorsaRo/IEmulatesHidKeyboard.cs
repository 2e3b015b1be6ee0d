namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Interface implemented by all objects that emulate a keyboard
    /// </summary>
    public interface IEmulatesHidKeyboard
    {
        /// <summary>
        /// Specify the keyboard state
        /// </summary>
        /// <param name="keyCombo">the keyboard state being sent to the device</param>
        void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo);
    }
}
