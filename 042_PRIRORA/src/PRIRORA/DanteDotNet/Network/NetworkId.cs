/*
 * Names the two networks, primary and secondary; Primary is the default value.
 */
namespace PRIRORA.DanteDotNet.Network
{
    public enum NetworkId
    {
        Primary,
        Secondary
    }
}
