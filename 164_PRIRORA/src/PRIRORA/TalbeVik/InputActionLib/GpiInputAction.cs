/*
 * An input action keyed on a GPI collection: it fires when the stored collection's
 * ContainsAnyOfThese check accepts the incoming collection, and it reports its state as GPIO
 * arguments.
 */
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class GpiInputAction : InputAction
    {
        public int? OriginatingPortUid { get; set; }

        public GpiInputAction(int uid, GpiCollection gpiCollection, FireHandler fireHandler, bool enabled, bool oneShot)
            : base(uid, gpiCollection, fireHandler, enabled, oneShot)
        {

        }

        public override InputActionEventArgs Settings
        {
            get
            {
                return new GpioInputActionEventArgs(Data as GpiCollection, Armed, OneShot, HasFired);
            }
        }

        public override bool ShouldFire(IInputActionData inputData)
        {
            GpiCollection gpiCollection = inputData as GpiCollection;
            // Input that is not a GpiCollection becomes null through the as-cast and never fires.
            // Data can be cast directly because this constructor only passes a GpiCollection to
            // the base.
            return gpiCollection != null && ((GpiCollection)Data).ContainsAnyOfThese(gpiCollection);
        }
    }
}
