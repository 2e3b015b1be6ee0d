namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum GeneratorFunction
    {
        Noise,
        PassThrough,
        Sine,
        Square,
        // The function generator plus graph's shapes (190).
        NonFunction,
        Wobble,
        SmoothPink,
        RealPink,
        Off,
        Silence,
        Tone,
        VariableTone,
    }
}
