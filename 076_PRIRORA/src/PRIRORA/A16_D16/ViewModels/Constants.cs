namespace PRIRORA.A16_D16.ViewModels
{
    /// <summary>The A16.D16's fixed layout, as its view model reads it.</summary>
    public static class Constants
    {
        /// <summary>
        /// The analogue inputs, numbered from 1, that have a mic amp: 9 to 12, as the A16.D16's driver (082) declares
        /// them in its device specification.
        /// </summary>
        public static readonly ushort[] AnalogueAudioChannelInputsWithMic = { 9, 10, 11, 12 };
    }
}
