/*
 * Holds fixed device counts: twelve GPI inputs, twelve GPI outputs and two power supplies.
 */
namespace PRIRORA.DanteHC
{
    using WelveZo;
    using WelveZo.Annotations;
    using IODevice;

    public static class Constants
    {
        public const int GpiInputCount = 12;
        public const int GpiOutputCount = 12;
        public const int PsuCount = 2;
    }
}
