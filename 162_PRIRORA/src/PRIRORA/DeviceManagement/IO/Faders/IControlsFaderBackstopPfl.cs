/*
 * Contract for enabling a fader backstop PFL and setting its notch position.
 */
namespace PRIRORA.DeviceManagement.IO.Faders
{
    public interface IControlsFaderBackstopPfl
    {
        void SetFaderBackstopPflEnable(bool enable);
        void SetFaderBackstopPflNotchPosition(int position);
    }
}
