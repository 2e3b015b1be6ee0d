/*
 * Wraps a GPI collection as generic input event data, so GPI states can travel through handlers
 * that only read Data.
 */
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.TalbeVik.InputActionLib;

namespace PRIRORA.GpiIO
{
    /// <summary>
    /// GPI input event data.
    /// </summary>
    public sealed class GpiInputEventArgs : InputDataEventArgs
    {
        private readonly GpiCollection _gpis;

        public GpiInputEventArgs(GpiCollection message)
        {
            _gpis = message;
        }

        public override IInputActionData Data
        {
            get
            {
                // The stored collection is returned as given to the constructor.
                return _gpis;
            }
        }
    }
}
