using PRIRORA.TalbeVik.IO;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Provides labels for AES audio channels/components.
    /// </summary>
    /// <seealso cref="ILabelsComponents" />
    public class AesComponentLabeller : ILabelsComponents
    {
        /// <summary>
        /// Gets the title of the component.
        /// </summary>
        /// <param name="component">The component.</param>
        public string GetTitle(int component)
        {
            // The component index is first mapped to an AES channel by its parity, so every
            // component sharing a parity gets the same title.
            return AesAudioHelpers.GetAesChannelLabel(AesAudioHelpers.GetAesChannelByParity(component));
        }

        /// <summary>
        /// Gets the shortened label of the component.
        /// </summary>
        /// <param name="component">The component.</param>
        public string GetShortLabel(int component)
        {
            // Uses the same parity mapping as the title, so the short label and the title always
            // refer to the same channel.
            return AesAudioHelpers.GetAesChannelShortLabel(AesAudioHelpers.GetAesChannelByParity(component));
        }
    }
}
