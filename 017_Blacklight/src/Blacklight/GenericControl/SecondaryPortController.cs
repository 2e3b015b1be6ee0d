using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;

namespace Blacklight.GenericControl
{
    /// <summary>
    /// Secondary ports only complete driver init; they have no MADI or device type handling.
    /// </summary>
    internal class SecondaryPortController : BlacklightPortControllerBase
    {
        public SecondaryPortController(SecondaryBlacklightPortDriver blacklightPortDriver)
            : base(blacklightPortDriver)
        {
        }

        public override void InitControl()
        {
            base.InitControl();

            //This must be done last because classes that need to know when drivers are ready
            //have just hooked up their events.
            SaveAddin.HandleInitControlComplete();
        }
    }
}
