using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class GpiInputAction : InputAction
    {
        public int? OriginatingPortUid { get; set; }

        public GpiInputAction(int uid, GpioCollection gpiCollection, FireHandler fireHandler, bool enabled, bool oneShot)
            : base(uid, gpiCollection, fireHandler, enabled, oneShot)
        {

        }

        public override InputActionEventArgs Settings
        {
            get
            {
                return new GpioInputActionEventArgs(Data as GpioCollection, Armed, OneShot, HasFired);
            }
        }

        public override bool ShouldFire(IInputActionData inputData)
        {
            GpioCollection gpiCollection = inputData as GpioCollection;
            // Fires if any incoming GPI overlaps the configured set, not only on an exact match.
            return gpiCollection != null && ((GpioCollection)Data).ContainsAnyOfThese(gpiCollection);
        }
    }
}
