/*
 * Lists effect categories. Broad groups such as Delay, EQ and Reverb sit alongside specific kinds
 * such as Compressor and ParametricEQ.
 */
namespace PRIRORA.DisplayUtils
{
    public enum EffectCategory
    {
        Delay,
        Dynamics,
        EQ,
        Modulation,
        Reverb,
        Other,
        Tools,
        EchoDelay,
        MultiTapDelay,
        Compressor,
        DynamicEQ,
        GFlexEQ,
        ParametricEQ,
        Chorus,
        Flanger,
        ErReverb,
        GuitarAmp,
        BasicDelay
    }
}
