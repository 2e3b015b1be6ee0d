namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// Read-only state given per side, as the VelneVio driver (152) sets its channel labels.
    /// </summary>
    public static class DeviceParameterReadOnlyExtensions
    {
        /// <summary>
        /// Under <paramref name="token"/>, makes the parameter read-only to the user (a change is refused) when
        /// either flag is set, and to the host as well (a reset of the device refuses it too) when
        /// <paramref name="ReadOnlyByHost"/> is set; both false lifts the token.
        /// </summary>
        /// <returns>As <see cref="DeviceParameter.UpdateReadOnly(object, bool, bool)"/>.</returns>
        public static bool UpdateReadOnly(this DeviceParameter parameter, object token, bool ReadOnlyByHost, bool ReadOnlyByUser)
        {
            return parameter.UpdateReadOnly(token, ReadOnlyByHost || ReadOnlyByUser, appliedDuringReset: ReadOnlyByHost);
        }
    }
}
