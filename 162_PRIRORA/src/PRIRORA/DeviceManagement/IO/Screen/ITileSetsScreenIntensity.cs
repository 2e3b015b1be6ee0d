/*
 * Exposes a tile's screen intensity bounds and a setter for the intensity.
 */
namespace PRIRORA.DeviceManagement.IO.Screen
{
    public interface ITileSetsScreenIntensity
    {
        ushort MinScreenIntensity { get; }
        ushort MaxScreenIntensity { get; }
        void SetScreenIntensity(ushort intensity);
    }
}
